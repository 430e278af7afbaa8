/*
 * Reads and records which version is installed under a base path.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface ICurrentVersionStore
{
    string? GetCurrentVersion(string basePath);
    void SetCurrentVersion(string basePath, string version);
}
