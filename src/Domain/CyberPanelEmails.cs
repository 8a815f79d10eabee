namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// The shape of an e-mail address the panel accepts as a contact: one local
/// part and one domain, separated by a single @.
/// </summary>
internal static class CyberPanelEmails
{
    /// <summary>
    /// The longest address accepted (RFC 5321).
    /// </summary>
    public const int MaxLength = 254;

    private const char AtSign = '@';
    private const string LocalPartSymbols = "._%+-";
    private const string DoubleHyphen = "--";

    /// <summary>
    /// Whether the value has the shape of an e-mail address. The local part
    /// may hold ASCII letters, digits and the symbols ._%+-; the domain is
    /// checked like a domain; empty carries no shape at all.
    /// </summary>
    /// <remarks>
    /// An address containing a double hyphen anywhere is refused.
    /// </remarks>
    public static bool IsValid([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] string? email)
    {
        // Checked on the whole address, so a double hyphen in the domain is refused here as well
        // as one in the local part.
        if (string.IsNullOrEmpty(email) || email.Length > MaxLength || email.Contains(DoubleHyphen, StringComparison.Ordinal))
        {
            return false;
        }

        string[] parts = email.Split(AtSign);
        // Any count of @ but one gives other than two parts: "a@b@c" splits into three. An empty
        // domain is left to the domain check.
        if (parts.Length != 2 || parts[0].Length == 0)
        {
            return false;
        }

        foreach (char character in parts[0])
        {
            // Non-ASCII letters fail here, since only ASCII letters and digits pass.
            if (!char.IsAsciiLetterOrDigit(character) && !LocalPartSymbols.Contains(character))
            {
                return false;
            }
        }

        return CyberPanelDomains.IsValid(parts[1]);
    }
}
