// Stands in for the host's SDK, which no registry serves.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Hostpanel.Sdk.Base;

/// <summary>
/// What every provisioning plug-in is built on: its identifier, its configuration and its logger.
/// </summary>
public abstract class ProvisioningProviderBase
{
    protected ProvisioningProviderBase(string pluginId, IConfiguration configuration, ILogger logger)
    {
        Logger = logger;
    }

    /// <summary>
    /// The logger the host handed in.
    /// </summary>
    protected ILogger Logger { get; }
}
