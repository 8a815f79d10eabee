// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>
/// What a plug-in answered to one job.
/// </summary>
public enum PanelResultKind
{
    Done,
    AlreadyDone,
    Pending,
    AlreadyExists,
    NotFound,
    Refused,
    NotSupported,
}
