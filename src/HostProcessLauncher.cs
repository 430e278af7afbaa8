/*
 * Starts the installed host executable for a given version and returns whether a start was
 * attempted, without waiting for the host to exit.
 */
using System.Diagnostics;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class HostProcessLauncher : IHostProcessLauncher
{
    public Task<bool> LaunchAsync(string basePath, string version, string startArgs, CancellationToken cancellationToken = default)
    {
        var versionsRootFull = Path.GetFullPath(Path.Combine(basePath, "versions")).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var hostFolder = Path.Combine(basePath, "versions", $"v{version}");
        // The version folder's parent must be the versions root itself. A version such as "1/2"
        // resolves to versions/v1/2, whose parent is versions/v1, so it is refused.
        if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(hostFolder)), versionsRootFull, StringComparison.OrdinalIgnoreCase))
        {
            return Task.FromResult(false);
        }

        var hostExePath = Path.Combine(hostFolder, "CondominiosNET.Tools.Host.exe");

        if (!File.Exists(hostExePath))
        {
            return Task.FromResult(false);
        }

        var psi = new ProcessStartInfo
        {
            FileName = hostExePath,
            WorkingDirectory = hostFolder,
            Arguments = BuildArguments(basePath, version, startArgs ?? string.Empty),
            UseShellExecute = false
        };

        // Dispose releases only the process handle; the host keeps running. true is returned even
        // if Start yields no process object.
        Process.Start(psi)?.Dispose();
        return Task.FromResult(true);
    }

    /// <summary>
    /// Example: basePath C:\x and version 1.2 give --basePath="C:\x" --appVersion="1.2", followed
    /// by startArgs verbatim when it is not blank.
    /// </summary>
    private static string BuildArguments(string basePath, string version, string startArgs)
    {
        var args = new List<string>
        {
            $"--basePath=\"{basePath}\"",
            $"--appVersion=\"{version}\""
        };

        if (!string.IsNullOrWhiteSpace(startArgs))
        {
            args.Add(startArgs);
        }

        return string.Join(' ', args);
    }
}
