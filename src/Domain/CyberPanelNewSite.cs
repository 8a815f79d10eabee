using System.Text;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// What the panel needs to create a new site: the account that owns it, its
/// contact address, its domain and its package.
/// </summary>
/// <remarks>
/// The password is never written out when the record is printed.
/// </remarks>
internal sealed record CyberPanelNewSite(
    string Username,
    string Password,
    string Email,
    string Domain,
    string PackageName)
{
    /// <summary>
    /// Records print through PrintMembers, so the password is masked here. A property added to the
    /// record is not printed until it is added here too.
    /// </summary>
    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Username = ").Append(Username);
        builder.Append(", Password = ").Append("***");
        builder.Append(", Email = ").Append(Email);
        builder.Append(", Domain = ").Append(Domain);
        builder.Append(", PackageName = ").Append(PackageName);
        return true;
    }
}
