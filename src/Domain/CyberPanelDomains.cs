namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
///     Reads whether a domain name is acceptable as an account identifier, so it is held to a hostname
///     before anything is sent rather than letting the panel say so.
/// </summary>
internal static class CyberPanelDomains
{
  /// <summary>The most a domain name may be in presentation form, trailing dot excluded.</summary>
  public const int MaxLength = 253;

  /// <summary>The most any one label of a domain name may be.</summary>
  public const int MaxLabelLength = 63;

  /// <summary>The shortest a top-level label may be, so a single letter cannot stand alone as one.</summary>
  public const int MinTopLevelLength = 2;

  private const char LabelSeparator = '.';

  /// <summary>
  ///     Whether the text is a non-empty multi-label hostname whose every label is 1-63 ASCII letters,
  ///     digits or hyphen and never starts or ends with a hyphen, with a top-level label of at least two
  ///     characters that ends in an ASCII letter. Internationalised names must be given as their punycode form.
  /// </summary>
  public static bool IsValid(string? domain)
  {
    // The length check runs before splitting. Requiring a dot forces at least two labels, and a
    // trailing dot leaves an empty last label, so "example.com." is rejected.
    if (string.IsNullOrEmpty(domain) || domain.Length > MaxLength || !domain.Contains(LabelSeparator))
      return false;

    string[] labels = domain.Split(LabelSeparator);
    foreach (string label in labels)
      if (!IsValidLabel(label))
        return false;

    string topLevel = labels[^1];
    // "x.io" passes. "a.b" fails the length rule and "host.123" fails the letter rule, so an
    // all-digit address is never taken as a domain.
    return topLevel.Length >= MinTopLevelLength && char.IsAsciiLetter(topLevel[^1]);
  }

  private static bool IsValidLabel(string label)
  {
    // An empty label comes from "..", a leading dot or a trailing dot.
    if (label.Length is > MaxLabelLength or 0)
      return false;
    if (label[0] == '-' || label[^1] == '-')
      return false;
    foreach (char character in label)
      if (!char.IsAsciiLetterOrDigit(character) && character != '-')
        return false;

    return true;
  }
}
