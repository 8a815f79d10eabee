namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;

using System.Text.Json;
using Domain.Exceptions;
using Dtos;

/// <summary>
///     Turns an answer's text into the form the service reads. CyberPanel answers with a single object for
///     most commands and a bare list for listing websites. An answer that is neither is malformed.
/// </summary>
internal static class CyberPanelReplyReader
{
  private const string NotJson = "the answer is not JSON";

  /// <summary>The object's scalar fields and its list of names, whichever shape the panel used.</summary>
  public static CyberPanelReplyWire Read(string command, int httpStatus, string body)
  {
    using JsonDocument document = Parse(command, httpStatus, body);
    // An object gives fields with Names null, and a list gives names with empty fields. A bare
    // string, number, true, false or null root is malformed.
    return document.RootElement.ValueKind switch
    {
      JsonValueKind.Object => new CyberPanelReplyWire(httpStatus, ReadFields(document.RootElement), null),
      JsonValueKind.Array =>
        new CyberPanelReplyWire(httpStatus, new Dictionary<string, string>(), ReadNames(document.RootElement)),
      _ => throw new CyberPanelApiException(
        command,
        Domain.Enums.CyberPanelFailureKind.MalformedAnswer,
        httpStatus,
        "the answer is neither an object nor a list"
      ),
    };
  }

  /// <summary>A bare list of websites, the shape CyberPanel uses for the whole list and an empty one.</summary>
  public static IReadOnlyList<CyberPanelWebsiteWire> ReadWebsites(string command, int httpStatus, string text)
  {
    List<CyberPanelWebsiteWire?>? sites;
    try
    {
      // The text "null" deserializes to a null list rather than throwing, which the check below
      // rejects.
      sites = JsonSerializer.Deserialize<List<CyberPanelWebsiteWire?>>(text);
    }
    catch (JsonException)
    {
      throw NotAWebsiteList(command, httpStatus);
    }

    // OfType drops null entries, so any null entry makes the counts differ and rejects the whole
    // list. For example, [{…}, null] gives 1 against 2. An empty list [] passes and is returned
    // empty.
    var websites = sites?.OfType<CyberPanelWebsiteWire>().ToList();
    if (websites is null || websites.Count != sites?.Count)
      throw NotAWebsiteList(command, httpStatus);

    return websites;
  }

  private static CyberPanelApiException NotAWebsiteList(string command, int httpStatus) =>
    new(command,
      Domain.Enums.CyberPanelFailureKind.MalformedAnswer,
      httpStatus,
      "the website list is not a JSON list of websites"
    );

  private static JsonDocument Parse(string command, int httpStatus, string body)
  {
    try
    {
      // Empty or truncated text also throws JsonException here and reads as not JSON.
      return JsonDocument.Parse(body);
    }
    catch (JsonException)
    {
      throw new CyberPanelApiException(
        command, Domain.Enums.CyberPanelFailureKind.MalformedAnswer, httpStatus, NotJson);
    }
  }

  /// <summary>Scalar properties, read case-sensitively, kept as what the panel wrote.</summary>
  private static Dictionary<string, string> ReadFields(JsonElement root)
  {
    // A repeated property name keeps its last value. Null, object and array values are dropped, so
    // a property set to null reads the same as one that is absent.
    var fields = new Dictionary<string, string>(StringComparer.Ordinal);
    foreach (JsonProperty property in root.EnumerateObject())
    {
      string? value = ScalarText(property.Value);
      if (value is not null)
        fields[property.Name] = value;
    }

    return fields;
  }

  private static List<string> ReadNames(JsonElement array)
  {
    var names = new List<string>();
    foreach (JsonElement element in array.EnumerateArray())
    {
      // Objects inside the list are skipped, so a list of website objects gives an empty Names.
      string? text = ScalarText(element);
      if (text is not null)
        names.Add(text);
    }

    return names;
  }

  /// <summary>
  ///     A property viewed as text: a string as its value, a number as how it was written, and a settled
  ///     true or false as those words. Anything else reads as nothing.
  /// </summary>
  private static string? ScalarText(JsonElement value) =>
    value.ValueKind switch
    {
      JsonValueKind.String => value.GetString(),
      JsonValueKind.Number => value.GetRawText(),
      JsonValueKind.True => bool.TrueString.ToLowerInvariant(),
      JsonValueKind.False => bool.FalseString.ToLowerInvariant(),
      _ => null,
    };
}
