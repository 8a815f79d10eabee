// A stand-in CyberPanel server: serves CyberPanelStandIn's commands over HTTP, on loopback only.
using System.Net;

namespace CyberPanel.StandIn;

/// <summary>
/// Serves each command as a JSON POST to api/&lt;command&gt;, as the panel's API takes it.
/// </summary>
public static class CyberPanelStandInServer
{
    /// <summary>
    /// Starts listening on the loopback address at the port given; port 0 takes a free one, which Urls
    /// then names.
    /// </summary>
    public static async Task<WebApplication> StartAsync(CyberPanelStandIn panel, int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, port));

        var app = builder.Build();
        app.MapPost("/api/{command}", (string command, Dictionary<string, string> body) =>
            panel.Handle(command: command, body: body) is { } reply
                ? Results.Text(reply.ToJsonString(), "application/json")
                : Results.NotFound());
        await app.StartAsync();
        return app;
    }
}
