// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>
/// The kind of account an order asks for.
/// </summary>
public enum PanelAccountLevel
{
    Customer,
    Reseller,
}
