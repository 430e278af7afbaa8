/*
 * Decides from a manifest whether the local version needs replacing.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IUpdateDecider
{
    bool IsUpdateRequired(string? localVersion, UpdateManifest manifest);
    bool IsUpdateMandatory(UpdateManifest manifest);
}
