// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// An exchange with a panel that gave no usable answer, with the way it went wrong.
/// </summary>
public sealed class PluginHttpException(PluginHttpFault fault, Exception? inner = null)
    : Exception($"The panel exchange failed ({fault}).", inner)
{
    public PluginHttpFault Fault { get; } = fault;
}
