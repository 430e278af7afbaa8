/*
 * Writes each log message to standard output, prefixed with its level tag.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class ConsoleLogger : ILogger
{
    public void Info(string message) => Console.WriteLine($"[INFO] {message}");

    public void Warn(string message) => Console.WriteLine($"[WARN] {message}");

    public void Error(string message, Exception? ex = null)
    {
        Console.WriteLine($"[ERROR] {message}");
        // With an exception, its full ToString text, including the stack trace, follows the error
        // line.
        if (ex != null)
        {
            Console.WriteLine(ex.ToString());
        }
    }
}
