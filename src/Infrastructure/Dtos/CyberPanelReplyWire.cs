namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Dtos;

using System.Globalization;
using System.Text;

/// <summary>
///     One answer from CyberPanel, as its shape chose it: every scalar property of an object under its own
///     name, or the scalar items of a bare list kept apart as names.
///     CyberPanel's keys are case-sensitive, so the property names are kept exactly as written.
/// </summary>
internal sealed record CyberPanelReplyWire(
  int HttpStatus,
  IReadOnlyDictionary<string, string> Fields,
  IReadOnlyList<string>? Names
)
{
  /// <summary>The property's text, when CyberPanel wrote one under that exact name.</summary>
  public string? Field(string name) => Fields.TryGetValue(name, out string? value) ? value : null;

  /// <summary>The property as its integer, when it is one the panel meant as a count or an id.</summary>
  public int? Number(string name) =>
    int.TryParse(Field(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
      ? value
      : null;

  /// <summary>Prints only how many fields and names there are, never their text.</summary>
  private bool PrintMembers(StringBuilder builder)
  {
    // The record's generated ToString calls this, so logging a reply shows counts only. Number
    // reads only plain integers in int range: "1.0", "1e3" or an overflowing value gives null.
    builder.Append("HttpStatus = ").Append(HttpStatus);
    builder.Append(", Fields = ").Append(Fields.Count);
    builder.Append(", Names = ").Append(Names?.Count ?? 0);
    return true;
  }
}
