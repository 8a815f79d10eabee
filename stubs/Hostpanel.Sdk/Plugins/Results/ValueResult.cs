// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Results;

/// <summary>
/// A read that gives a value, or says why it gives none.
/// </summary>
public sealed record ValueResult<TValue, TReason>(PanelResultKind Kind, TValue? Value, TReason? Reason)
    where TReason : struct
{
    public static ValueResult<TValue, TReason> Done(TValue value) => new(PanelResultKind.Done, value, null);

    public static ValueResult<TValue, TReason> NotFound() => new(PanelResultKind.NotFound, default, null);

    public static ValueResult<TValue, TReason> Refused(TReason reason) => new(PanelResultKind.Refused, default, reason);
}
