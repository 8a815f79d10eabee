// A stand-in CyberPanel server's state and commands, written from the plug-in's calls: users and websites
// in memory, each reply made from them.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CyberPanel.StandIn;

/// <summary>
/// Keeps the panel's users and websites and answers each command from them. Prints one line for each
/// command it handles, never a password.
/// </summary>
public sealed class CyberPanelStandIn
{
    /// <summary>
    /// This version and build never change, whereas a real CyberPanel server reports the release it
    /// has installed.
    /// </summary>
    private const string Version = "2.4";
    private const string Build = "1";

    private const string NotAuthorized = "Could not authorize access to API";
    private const string UserMissing = "User does not exists.";
    private const string PackageMissing = "Package matching query does not exist";
    private const string WebsiteMissing = "Website does not exist.";

    /// <summary>
    /// Each command's sign-in field names and the field its status is sent in.
    /// </summary>
    private static readonly Dictionary<string, (string User, string Password, string Status)> Commands = new()
    {
        ["verifyConn"] = ("adminUser", "adminPass", "verifyConn"),
        ["cyberPanelVersion"] = ("username", "password", "getVersion"),
        ["fetchAccountsFromRemoteServer"] = ("username", "password", "fetchStatus"),
        ["listPackage"] = ("adminUser", "adminPass", "status"),
        ["getUserInfo"] = ("adminUser", "adminPass", "status"),
        ["createWebsite"] = ("adminUser", "adminPass", "createWebSiteStatus"),
        ["submitWebsiteStatus"] = ("adminUser", "adminPass", "websiteStatus"),
        ["deleteWebsite"] = ("adminUser", "adminPass", "websiteDeleteStatus"),
        ["submitUserDeletion"] = ("adminUser", "adminPass", "deleteStatus"),
        ["changePackageAPI"] = ("adminUser", "adminPass", "changePackage"),
        ["changeUserPassAPI"] = ("adminUser", "adminPass", "changeStatus"),
    };

    private readonly string _adminUser;
    private readonly string _adminPassword;
    private readonly HashSet<string> _packages;
    /// <summary>
    /// Users and websites are kept only in these dictionaries and are lost with the object, whereas
    /// a real CyberPanel server keeps them in its database.
    /// </summary>
    private readonly Dictionary<string, User> _users = new(StringComparer.Ordinal);
    private readonly Dictionary<string, Website> _websites = new(StringComparer.OrdinalIgnoreCase);
    private readonly Lock _lock = new();

    public CyberPanelStandIn(string adminUser, string adminPassword, IEnumerable<string> packages)
    {
        _adminUser = adminUser;
        _adminPassword = adminPassword;
        _packages = new HashSet<string>(packages, StringComparer.Ordinal);
        _users[adminUser] = new User(Email: string.Empty, Password: adminPassword, IsAdministrator: true);
    }

    /// <summary>
    /// The reply to one command, or null where there is no such command.
    /// </summary>
    public JsonNode? Handle(string command, IReadOnlyDictionary<string, string> body)
    {
        if (!Commands.TryGetValue(command, out var fields))
        {
            return null;
        }

        string Field(string name) => body.TryGetValue(name, out var value) ? value : string.Empty;

        (JsonNode Reply, string Said) answer;
        lock (_lock)
        {
            answer = Field(fields.User) == _adminUser && Field(fields.Password) == _adminPassword
                ? Run(command: command, status: fields.Status, field: Field)
                : Refuse(status: fields.Status, message: NotAuthorized);
        }

        Console.WriteLine($"{command}: {answer.Said}");
        return answer.Reply;
    }

    /// <summary>
    /// The website kept at the domain, or null where there is none.
    /// </summary>
    public Website? FindWebsite(string domain)
    {
        lock (_lock)
        {
            return _websites.GetValueOrDefault(domain);
        }
    }

    /// <summary>
    /// The user kept under the name, or null where there is none.
    /// </summary>
    public User? FindUser(string username)
    {
        lock (_lock)
        {
            return _users.GetValueOrDefault(username);
        }
    }

    private (JsonNode Reply, string Said) Run(string command, string status, Func<string, string> field)
    {
        switch (command)
        {
            case "verifyConn":
                return Accept(status: status, said: "connected");
            case "cyberPanelVersion":
                return (new JsonObject { [status] = 1, ["currentVersion"] = Version, ["build"] = Build },
                    $"version {Version}.{Build}");
            case "fetchAccountsFromRemoteServer":
                var list = _websites.Select(site => new { website = site.Key, package = site.Value.Package });
                return (new JsonObject { [status] = 1, ["data"] = JsonSerializer.Serialize(list) },
                    $"{_websites.Count} websites");
            case "listPackage":
                return (new JsonArray(_packages.Select(name => (JsonNode?)JsonValue.Create(name)).ToArray()),
                    $"{_packages.Count} packages");
            case "getUserInfo":
                return _users.TryGetValue(field("username"), out var user)
                    ? (new JsonObject { [status] = 1, ["adminStatus"] = user.IsAdministrator ? 1 : 0 },
                        $"user {field("username")}")
                    : Refuse(status: status, message: UserMissing);
            case "createWebsite":
                return CreateWebsite(status: status, domain: field("domainName"), package: field("packageName"),
                    owner: field("websiteOwner"), email: field("ownerEmail"), password: field("ownerPassword"));
            case "submitWebsiteStatus":
                return SetSuspended(status: status, domain: field("websiteName"), state: field("state"));
            case "deleteWebsite":
                return _websites.Remove(field("domainName"))
                    ? Accept(status: status, said: $"deleted {field("domainName")}")
                    : Refuse(status: status, message: WebsiteMissing);
            case "submitUserDeletion":
                return _users.Remove(field("accountUsername"))
                    ? Accept(status: status, said: $"deleted user {field("accountUsername")}")
                    : Refuse(status: status, message: UserMissing);
            case "changePackageAPI":
                return ChangePackage(status: status, domain: field("websiteName"), package: field("packageName"));
            default:
                return ChangePassword(status: status, username: field("websiteOwner"), password: field("ownerPassword"));
        }
    }

    private (JsonNode Reply, string Said) CreateWebsite(string status, string domain, string package, string owner,
        string email, string password)
    {
        if (!_packages.Contains(package))
        {
            return Refuse(status: status, message: PackageMissing);
        }

        if (_websites.ContainsKey(domain))
        {
            return Refuse(status: status, message: "Website already exists.");
        }

        // The owner is made where missing; an existing one keeps its e-mail and password.
        _users.TryAdd(owner, new User(Email: email, Password: password, IsAdministrator: false));
        // Only the record is made here, whereas a real CyberPanel server also sets the site up on
        // its host.
        _websites[domain] = new Website(Package: package, Owner: owner, Suspended: false);
        return Accept(status: status, said: $"created {domain} for {owner} on {package}");
    }

    private (JsonNode Reply, string Said) SetSuspended(string status, string domain, string state)
    {
        bool? suspended = state switch { "Suspend" => true, "Un-Suspend" => false, _ => null };
        if (!_websites.TryGetValue(domain, out var website) || suspended is null)
        {
            return Refuse(status: status, message: suspended is null ? "Invalid state." : WebsiteMissing);
        }

        _websites[domain] = website with { Suspended = suspended.Value };
        return Accept(status: status, said: $"{domain} {(suspended.Value ? "suspended" : "active")}");
    }

    private (JsonNode Reply, string Said) ChangePackage(string status, string domain, string package)
    {
        if (!_websites.TryGetValue(domain, out var website))
        {
            return Refuse(status: status, message: WebsiteMissing);
        }

        if (!_packages.Contains(package))
        {
            return Refuse(status: status, message: PackageMissing);
        }

        _websites[domain] = website with { Package = package };
        return Accept(status: status, said: $"{domain} on {package}");
    }

    private (JsonNode Reply, string Said) ChangePassword(string status, string username, string password)
    {
        if (!_users.TryGetValue(username, out var user))
        {
            return Refuse(status: status, message: UserMissing);
        }

        _users[username] = user with { Password = password };
        return Accept(status: status, said: $"password of {username} changed");
    }

    private static (JsonNode Reply, string Said) Accept(string status, string said)
        => (new JsonObject { [status] = 1 }, said);

    private static (JsonNode Reply, string Said) Refuse(string status, string message)
        => (new JsonObject { [status] = 0, ["error_message"] = message }, $"refused ({message})");

    public sealed record User(string Email, string Password, bool IsAdministrator);

    public sealed record Website(string Package, string Owner, bool Suspended);
}
