/*
 * Loads LauncherConfig from a JSON file, falling back to built-in defaults when the file is
 * absent.
 */
using System.Text.Json;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class JsonLauncherConfigProvider : ILauncherConfigProvider
{
    private readonly string _configFilePath;

    public JsonLauncherConfigProvider(string? configFilePath = null)
    {
        // Without a path, the provider reads launcher.config.json from the application's base
        // directory.
        _configFilePath = string.IsNullOrWhiteSpace(configFilePath)
            ? Path.Combine(AppContext.BaseDirectory, "launcher.config.json")
            : configFilePath;
    }

    public LauncherConfig LoadConfig()
    {
        // A missing file is not an error. The defaults use the %LOCALAPPDATA% token, which
        // EnvironmentPaths.ResolveBasePath expands later.
        if (!File.Exists(_configFilePath))
        {
            return new LauncherConfig
            {
                ApplicationId = "CondominiosNET.Tools",
                BasePath = "%LOCALAPPDATA%/CondominiosNET.Tools",
                UpdatesUrl = "https://updates.example/tools/CondominiosNET.Tools/updates.json",
                CheckUpdatesOnStart = true,
                Channel = "stable",
                StartArgs = string.Empty,
                MinSupportedVersion = "1.0.0"
            };
        }

        var raw = File.ReadAllText(_configFilePath);
        // Properties absent from the JSON keep LauncherConfig's initializer values, such as
        // CheckUpdatesOnStart true and Channel stable. Invalid JSON throws.
        var config = JsonSerializer.Deserialize<LauncherConfig>(raw, new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        });

        // Deserialize returns null only for a literal JSON null, which is reported as a parse
        // failure.
        return config ?? throw new InvalidOperationException("Unable to parse launcher.config.json");
    }
}
