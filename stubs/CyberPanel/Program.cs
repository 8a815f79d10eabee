// A stand-in CyberPanel server, in memory and on loopback only, for trying the plug-in by hand.
// Usage: <port> <admin user> <admin password> <package> [<package> ...]
using CyberPanel.StandIn;

if (args.Length < 4 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("usage: <port> <admin user> <admin password> <package> [<package> ...]");
    return 2;
}

var server = await CyberPanelStandInServer.StartAsync(
    panel: new CyberPanelStandIn(adminUser: args[1], adminPassword: args[2], packages: args[3..]),
    port: port);
Console.WriteLine($"CyberPanel stand-in listening on {server.Urls.Single()}");
await server.WaitForShutdownAsync();
return 0;
