namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// The characters that no name or label may bring onto the wire, whatever the
/// panel would do with them.
/// </summary>
internal static class CyberPanelInputRules
{
    private const char NonCharacterFffe = '\uFFFE';
    private const char NonCharacterFfff = '\uFFFF';

    /// <summary>
    /// Whether the value is one that may be sent to the panel as a whole.
    /// </summary>
    /// <remarks>
    /// Empty, and every value the wire refuses outright:
    /// <list type="bullet">
    ///   <item><description>control characters;</description></item>
    ///   <item><description>the non-characters U+FFFE and U+FFFF;</description></item>
    ///   <item><description>a surrogate that is not part of a valid
    ///   pair.</description></item>
    /// </list>
    /// </remarks>
    public static bool IsSendable([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        for (int index = 0; index < value.Length; index++)
        {
            char character = value[index];
            // char.IsControl covers U+0000 to U+001F and U+007F to U+009F, so tabs and line breaks
            // are refused too.
            if (char.IsControl(character) || character == NonCharacterFffe || character == NonCharacterFfff)
            {
                return false;
            }

            if (char.IsHighSurrogate(character))
            {
                if (index + 1 >= value.Length || !char.IsLowSurrogate(value[index + 1]))
                {
                    return false;
                }

                // Skips the low half of a valid pair, so the lone low-surrogate check below never
                // sees it.
                index++;
                continue;
            }

            // A low surrogate reached here has no high surrogate before it.
            if (char.IsLowSurrogate(character))
            {
                return false;
            }
        }

        return true;
    }
}
