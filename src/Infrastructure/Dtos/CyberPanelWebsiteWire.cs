namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Dtos;

using System.Text.Json.Serialization;

/// <summary>One entry of the websites list CyberPanel returns, read for its two names.</summary>
internal sealed record CyberPanelWebsiteWire(
  [property: JsonPropertyName("website")]
  string? Website,
  [property: JsonPropertyName("package")]
  string? Package
);
