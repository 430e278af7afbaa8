/*
 * Supplies the launcher settings used to build LauncherService.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface ILauncherConfigProvider
{
    LauncherConfig LoadConfig();
}
