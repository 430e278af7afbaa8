/*
 * Launcher settings: where to install, where to check for updates, whether to check at start, and
 * extra host arguments.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class LauncherConfig
{
    public string ApplicationId { get; set; } = string.Empty;
    public string BasePath { get; set; } = string.Empty;
    public string UpdatesUrl { get; set; } = string.Empty;
    public bool CheckUpdatesOnStart { get; set; } = true;
    public string Channel { get; set; } = "stable";
    /// <summary>
    /// Null is treated as an empty string when LauncherService passes it to the host.
    /// </summary>
    public string? StartArgs { get; set; }
    public string? MinSupportedVersion { get; set; }
}
