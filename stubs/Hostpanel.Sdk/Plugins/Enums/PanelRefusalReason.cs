// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>
/// Why a panel, or a plug-in for it, refused an order.
/// </summary>
public enum PanelRefusalReason
{
    DestinationRejected,
    InvalidUsername,
    WeakPassword,
    InvalidDomain,
    PackageNotFound,
    Unauthorized,
    BookingLimitRefused,
    PlanUnknown,
    NameRefused,
    UsernameRefused,
}
