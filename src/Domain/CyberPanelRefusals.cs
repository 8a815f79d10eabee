using Hostpanel.Sdk.Plugins.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// Tells by the wording of a refusal which of the few causes behind it is
/// meant. The panel's refusals come with nothing but text to be read from.
/// Kept apart from the client that reads it, so what a given sentence means
/// is one reading in one place.
/// </summary>
internal static class CyberPanelRefusals
{
    /// <summary>
    /// The shortest a caller's input may be for it to be taken out of a
    /// sentence before the sentence is read (see Mask).
    /// </summary>
    public const int MinMaskedLength = 4;

    /// <summary>
    /// Whether the text is one of the panel's answers to wrong saved
    /// credentials.
    /// </summary>
    public static bool IsCredentialRejection(string? text, IEnumerable<string> callerInputs)
        => Contains(Mask(text, callerInputs), CredentialMarkers);

    /// <summary>
    /// The reason the text is taken for, or null where the text is not one of
    /// the panel's known refusals.
    /// </summary>
    public static PanelRefusalReason? Classify(string? text, IEnumerable<string> callerInputs)
    {
        // Masked before reading, so a domain or name the panel echoes back cannot make a rule
        // match.
        string sentence = Mask(text, callerInputs);

        // The first rule whose markers the sentence holds decides the reason.
        foreach ((PanelRefusalReason reason, string[] markers) in Rules)
        {
            // Any single marker of a rule is enough. Unauthorized comes first and wins over a
            // sentence that also holds a later marker.
            if (Contains(sentence, markers))
            {
                return reason;
            }
        }

        return null;
    }

    /// <summary>
    /// Takes out of a sentence every input the caller sent, so that a value
    /// echoed back by the panel is never read as one of its markers.
    /// </summary>
    /// <remarks>
    /// Only inputs of four characters or more are taken out.
    /// </remarks>
    private static string Mask(string? sentence, IEnumerable<string> callerInputs)
    {
        // A null sentence reads as empty, so no marker matches and Classify gives null.
        string masked = sentence ?? string.Empty;
        // Shorter values stay in the sentence. Taking out a two-letter input such as "in" would
        // cut "invalid domain" apart, so that marker would no longer match.
        foreach (string value in callerInputs.Where(value => value.Length >= MinMaskedLength))
        {
            // Replaced by a space, not removed, so the words on either side cannot join into a
            // marker. Matching ignores case, like the marker check.
            masked = masked.Replace(value, " ", StringComparison.OrdinalIgnoreCase);
        }

        return masked;
    }

    private static bool Contains(string sentence, IEnumerable<string> markers)
        => markers.Any(marker => sentence.Contains(marker, StringComparison.OrdinalIgnoreCase));

    // Checked in this order; the first match decides.
    private static readonly (PanelRefusalReason Reason, string[] Markers)[] Rules =
    [
        (PanelRefusalReason.Unauthorized, [
            "not authorized to access this resource",
            "not authorized to modify this account",
            "not enough privileges",
            "do not have permission"]),
        (PanelRefusalReason.BookingLimitRefused, ["maximum websites limit"]),
        (PanelRefusalReason.PlanUnknown, ["package matching query does not exist"]),
        (PanelRefusalReason.NameRefused, ["invalid domain", "blacklisted domain"]),
        (PanelRefusalReason.UsernameRefused, ["invalid email"])
    ];

    /// <summary>
    /// Not among Rules. Classify gives null for these unless the sentence also holds a rule's
    /// marker.
    /// </summary>
    private static readonly string[] CredentialMarkers = [
        "could not authorize access to api",
        "missing api username",
        "two-factor authentication required"];
}
