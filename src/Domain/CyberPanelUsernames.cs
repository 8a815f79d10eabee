namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// The shape of a name the panel accepts as a user's.
/// </summary>
internal static class CyberPanelUsernames
{
    /// <summary>
    /// The longest name accepted.
    /// </summary>
    public const int MaxLength = 32;

    /// <summary>
    /// Whether the value has the shape of a panel user: only lower-case latin
    /// letters and digits, starting with a letter.
    /// </summary>
    public static bool IsValid(string? username)
    {
        if (string.IsNullOrEmpty(username) || username.Length > MaxLength)
        {
            return false;
        }

        // A leading digit is refused. "1user" fails here, while "user1" passes.
        if (username[0] is < 'a' or > 'z')
        {
            return false;
        }

        foreach (char c in username)
        {
            // Only ASCII ranges pass, so upper case, underscores and non-latin letters are
            // refused, and "User" fails.
            bool allowed = c is >= 'a' and <= 'z' or >= '0' and <= '9';
            if (!allowed)
            {
                return false;
            }
        }

        return true;
    }
}
