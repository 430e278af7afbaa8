/*
 * Level-based message sink used across the launcher components.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface ILogger
{
    void Info(string message);
    void Warn(string message);
    void Error(string message, Exception? ex = null);
}
