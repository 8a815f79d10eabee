/*
 * Gathers compile-time constants for the CyberPanel plugin, namely JSON keys, two state values,
 * two integer codes and one message text, so every caller uses the same spelling.
 */
namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;

/// <summary>
/// JSON property names used in CyberPanel API requests and responses.
/// </summary>
internal static class CyberPanelFields
{
    // Request payload keys (outbound)
    public const string AdminUser = "adminUser";
    public const string AdminPassword = "adminPass";
    /// <summary>
    /// LoginUser and Username both resolve to UsernameMember, so changing that one private constant
    /// changes both keys together.
    /// </summary>
    public const string LoginUser = UsernameMember;
    public const string LoginPassword = "password";
    public const string Username = UsernameMember;
    public const string DomainName = "domainName";
    public const string OwnerEmail = "ownerEmail";
    public const string PackageName = "packageName";
    public const string WebsiteOwner = "websiteOwner";
    public const string OwnerPassword = "ownerPassword";
    public const string WebsiteName = "websiteName";
    public const string State = "state";
    public const string AccountUsername = "accountUsername";
    /// <summary>
    /// StateSuspend and StateActivate are values sent under the State key, not keys themselves.
    /// </summary>
    public const string StateSuspend = "Suspend";
    public const string StateActivate = "Un-Suspend";

    public const string ErrorMessage = "error_message";

    public const string VerifyConnectionStatus = "verifyConn";
    public const string VersionStatus = "getVersion";
    public const string CurrentVersion = "currentVersion";
    public const string Build = "build";
    public const string ListWebsitesStatus = "fetchStatus";
    public const string Data = "data";
    public const string Status = "status";
    public const string CreateWebsiteStatus = "createWebSiteStatus";
    public const string WebsiteStatus = "websiteStatus";
    public const string WebsiteDeleteStatus = "websiteDeleteStatus";
    public const string UserDeleteStatus = "deleteStatus";
    public const string ChangePackageStatus = "changePackage";
    public const string ChangePasswordStatus = "changeStatus";
    public const string AdminStatus = "adminStatus";

    /// <summary>
    /// Done and Pending are the only integer constants here, so they cannot be compared against
    /// string fields without conversion.
    /// </summary>
    public const int Done = 1;
    public const int Pending = 2;
    /// <summary>
    /// The text is kept exactly as written, so changing its wording changes the string any matching
    /// code sees.
    /// </summary>
    public const string UserMissing = "User does not exists.";

    /// <summary>
    /// Kept private so callers go through LoginUser or Username.
    /// </summary>
    private const string UsernameMember = "username";
}
