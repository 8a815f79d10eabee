/*
 * Describes one panel command: its arguments, reply status field, credential field names and
 * whether it reports running jobs.
 */
namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;

internal sealed record CyberPanelCall(
    string Command, string StatusField, IReadOnlyList<KeyValuePair<string, string>> Arguments,
    IReadOnlyList<string> CallerInputs, string UserField = "adminUser", string PasswordField = "adminPass",
    bool ReportsRunningJob = false);
