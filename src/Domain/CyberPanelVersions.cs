namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// Reads the panel's own answer to its version.
/// </summary>
internal static class CyberPanelVersions
{
    /// <summary>
    /// Makes one line of what the panel reported about itself: its release and
    /// its build, or null where the panel has not reported a release at all.
    /// </summary>
    public static string? Format(string? release, string? build)
    {
        if (string.IsNullOrWhiteSpace(release))
        {
            return null;
        }

        // A release of " 2.3 " with a build of "4" gives "2.3.4". A blank build gives "2.3" alone.
        return string.IsNullOrWhiteSpace(build) ? release.Trim() : release.Trim() + "." + build.Trim();
    }
}
