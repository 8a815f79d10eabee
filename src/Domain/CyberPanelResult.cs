using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// What came back from the panel for the action that was ordered: accepted,
/// refused with a reason, or still running.
/// </summary>
internal sealed class CyberPanelResult
{
    private readonly PanelRefusalReason? _refusal;

    /// <summary>
    /// Only the factories call this, so a reason is set exactly when the outcome is Refused.
    /// </summary>
    private CyberPanelResult(CyberPanelOutcome outcome, PanelRefusalReason? refusal)
    {
        Outcome = outcome;
        _refusal = refusal;
    }

    public CyberPanelOutcome Outcome { get; }

    /// <summary>The named reason; only on a refused answer.</summary>
    public PanelRefusalReason Refusal
        => _refusal ?? throw new InvalidOperationException("An answer that is not refused has no reason.");

    public static CyberPanelResult Accept() => new(CyberPanelOutcome.Accepted, null);

    public static CyberPanelResult Refuse(PanelRefusalReason reason) => new(CyberPanelOutcome.Refused, reason);

    /// <summary>
    /// A running answer has no reason, so Refusal throws on it.
    /// </summary>
    public static CyberPanelResult Run() => new(CyberPanelOutcome.Running, null);
}

/// <summary>
/// The same, for a read that also returns a value.
/// </summary>
internal sealed class CyberPanelResult<T> where T : class
{
    private readonly T? _value;
    private readonly PanelRefusalReason? _refusal;

    /// <summary>
    /// The factories keep the pairing: a value only with Accepted, a reason only with Refused.
    /// </summary>
    private CyberPanelResult(CyberPanelOutcome outcome, T? value, PanelRefusalReason? refusal)
    {
        Outcome = outcome;
        _value = value;
        _refusal = refusal;
    }

    public CyberPanelOutcome Outcome { get; }

    /// <summary>The reason; only on a refused answer.</summary>
    public PanelRefusalReason Refusal
        => _refusal ?? throw new InvalidOperationException("An answer that is not refused has no reason.");

    /// <summary>The value; only on an accepted answer.</summary>
    public T Value
        => _value ?? throw new InvalidOperationException("An answer that is not accepted has no value.");

    public static CyberPanelResult<T> Ok(T value) => new(CyberPanelOutcome.Accepted, value, null);

    public static CyberPanelResult<T> Refuse(PanelRefusalReason reason) => new(CyberPanelOutcome.Refused, null, reason);

    /// <summary>
    /// A running answer has neither a reason nor a value. Both Refusal and Value throw on it.
    /// </summary>
    public static CyberPanelResult<T> Run() => new(CyberPanelOutcome.Running, null, null);
}
