// Stands in for the host's SDK, which no registry serves.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

public sealed record PanelActionResult(PanelResultKind Kind, PanelRefusalReason? Reason)
{
    public static PanelActionResult Done() => new(PanelResultKind.Done, null);

    public static PanelActionResult AlreadyDone() => new(PanelResultKind.AlreadyDone, null);

    public static PanelActionResult Pending() => new(PanelResultKind.Pending, null);

    public static PanelActionResult NotFound() => new(PanelResultKind.NotFound, null);

    public static PanelActionResult Refused(PanelRefusalReason reason) => new(PanelResultKind.Refused, reason);
}

public sealed record PanelCreateResult(
    PanelResultKind Kind,
    PanelRefusalReason? Reason,
    string? ProviderAccountRef,
    string? MainDomain,
    string? ControlPanelUrl)
{
    public static PanelCreateResult Pending(string providerAccountRef)
        => new(PanelResultKind.Pending, null, providerAccountRef, null, null);

    public static PanelCreateResult AlreadyExists(string providerAccountRef, string mainDomain, string controlPanelUrl)
        => new(PanelResultKind.AlreadyExists, null, providerAccountRef, mainDomain, controlPanelUrl);

    public static PanelCreateResult Refused(PanelRefusalReason reason)
        => new(PanelResultKind.Refused, reason, null, null, null);
}

public sealed record PanelConnectionTestResult(PanelConnectionOutcome Outcome, string? PanelVersion)
{
    public static PanelConnectionTestResult Connected(string? panelVersion)
        => new(PanelConnectionOutcome.Connected, panelVersion);

    public static PanelConnectionTestResult Failed(PanelConnectionOutcome outcome) => new(outcome, null);
}

public sealed record PanelSsoResult(PanelResultKind Kind)
{
    public static PanelSsoResult NotSupported() => new(PanelResultKind.NotSupported);
}

public sealed record PanelUsageResult(PanelResultKind Kind)
{
    public static PanelUsageResult NotSupported() => new(PanelResultKind.NotSupported);
}

public sealed record PanelAccountListResult(PanelResultKind Kind)
{
    public static PanelAccountListResult NotSupported() => new(PanelResultKind.NotSupported);
}

/// <summary>
/// What a customer signs in to the panel with.
/// </summary>
public sealed record PanelLoginDetails(string ControlPanelUrl, string Username, string MainDomain);

/// <summary>
/// One package of a panel, by its name.
/// </summary>
public sealed record PanelPackageDetails(string Name);
