/*
 * Backs a dialog that lists the plugins held in PluginState and offers registry entries that are
 * either not installed or newer than the installed copy. On initialization it subscribes to
 * PluginState.StateChanged and fetches the registry, and every later change recomputes the
 * available list and the tab captions together. Installing downloads an entry's URI into its own
 * folder, either extracting a ZIP or saving one DLL, then loads that folder with PluginLoader and
 * registers each result with PluginState. Toggle and delete go straight to PluginState. Dispose
 * removes the event subscription.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Aldania.Framework.Infrastructure.Environment;
using MudBlazor;

namespace Aldania.Framework.Infrastructure.Plugins.Components;

/// <summary>
/// Dialog for managing installed plugins and browsing available plugins from the registry.
/// </summary>
public partial class PluginManagementDialog : ComponentBase, IDisposable
{
    [Inject] private IRuntimeEnvironment RuntimeEnvironment { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IServiceProvider ServiceProvider { get; set; } = default!;
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private PluginLoader PluginLoader { get; set; } = default!;
    [Inject] private PluginState PluginState { get; set; } = default!;
    [Inject] private IPluginRegistryService RegistryService { get; set; } = default!;

    /// <summary>
    /// Supplied by the enclosing MudBlazor dialog. It stays null when the component is rendered
    /// elsewhere, which Close tolerates.
    /// </summary>
    [CascadingParameter]
    private IMudDialogInstance? MudDialog { get; set; }

    /// <summary>
    /// Starts true so the first render shows the loading state before the registry fetch has begun.
    /// </summary>
    private bool _isLoadingRegistry = true;
    private PluginRegistry? _registry;
    private List<RegistryPluginEntry>? _availablePlugins;
    private bool _isInstalling;
    private string? _errorMessage;
    /// <summary>
    /// Captions are cached in fields and rebuilt by UpdateTabNames whenever the installed or
    /// available counts can change.
    /// </summary>
    private string _installedTabName = "Installed (0)";
    private string _availableTabName = "Available (0)";
    private bool _showPreviewPlugins;
    /// <summary>
    /// Row menus are keyed by plugin manifest id so HandleDeletePlugin can close the open menu
    /// before showing its confirmation box.
    /// </summary>
    private readonly Dictionary<string, MudMenu> _rowMenus = new();

    protected override async Task OnInitializedAsync()
    {
        // Subscribed before the fetch, so state changes during the fetch already refresh the
        // lists; Dispose removes this handler.
        PluginState.StateChanged += OnStateChanged;
        UpdateTabNames();
        await LoadRegistryAsync();
    }

    private void OnStateChanged(object? sender, EventArgs e)
    {
        // The event can be raised from any thread, so the refresh is marshalled onto the
        // component's dispatcher. The returned task is not awaited, so the continuation is the
        // only place its faults are seen; they are written to the error stream.
        InvokeAsync(() =>
        {
            UpdateAvailablePlugins();
            UpdateTabNames();
            StateHasChanged();
        }).ContinueWith(t =>
        {
            if (t.IsFaulted && t.Exception != null)
            {
                Console.Error.WriteLine($"Error in OnStateChanged: {t.Exception}");
            }
        }, TaskScheduler.Default);
    }

    private async Task LoadRegistryAsync()
    {
        _isLoadingRegistry = true;
        _errorMessage = null;
        // Renders the loading state before awaiting the fetch. The finally block clears it whether
        // the fetch succeeds, returns null or throws.
        StateHasChanged();

        try
        {
            _registry = await RegistryService.FetchRegistryAsync();
            if (_registry == null)
            {
                // A null registry is treated as a failed fetch. The available list and captions
                // keep whatever values they had before.
                _errorMessage = "Failed to load plugin registry. Please check your connection and try again.";
            }
            else
            {
                UpdateAvailablePlugins();
                UpdateTabNames();
            }
        }
        catch (Exception ex)
        {
            _errorMessage = $"Error loading registry: {ex.Message}";
        }
        finally
        {
            _isLoadingRegistry = false;
            StateHasChanged();
        }
    }

    private void UpdateTabNames()
    {
        _installedTabName = $"Installed ({PluginState.Plugins.Count})";
        _availableTabName = $"Available ({_availablePlugins?.Count ?? 0})";
    }

    private void OnShowPreviewChanged(bool value)
    {
        _showPreviewPlugins = value;
        UpdateAvailablePlugins();
        UpdateTabNames();
    }

    /// <summary>
    /// Filters in order: dev plugins are hidden in production, preview plugins are hidden unless
    /// the switch is on, uninstalled plugins are always offered, and installed ones are offered
    /// only when the registry version parses and is newer. Example: installed 1.0 with registry 1.2
    /// is offered, assuming IsOlderThan compares versions; a registry version that does not parse
    /// hides an installed plugin.
    /// </summary>
    private void UpdateAvailablePlugins()
    {
        if (_registry == null)
        {
            // With no registry there is nothing to offer, so the list is emptied rather than left
            // null.
            _availablePlugins = [];
            return;
        }

        _availablePlugins = _registry.Plugins
            .Where(registryPlugin =>
            {
                if (registryPlugin.IsDevPlugin && RuntimeEnvironment.IsProduction())
                {
                    return false;
                }

                if (registryPlugin.IsPreview && !_showPreviewPlugins)
                {
                    return false;
                }

                var installed = PluginState.GetPlugin(registryPlugin.Id);
                var availableVersion = PluginInfo.ParseVersion(registryPlugin.Version);

                if (installed == null)
                {
                    return true;
                }

                if (availableVersion == null)
                {
                    return false;
                }

                return installed.IsOlderThan(availableVersion);
            })
            .ToList();
    }

    /// <summary>
    /// Only the state change is requested here; the list and caption refresh arrives through the
    /// StateChanged handler.
    /// </summary>
    private async Task HandleTogglePlugin(PluginInfo plugin)
    {
        if (plugin.IsEnabled)
        {
            await PluginState.DisablePluginAsync(plugin.Manifest.Id);
        }
        else
        {
            await PluginState.EnablePluginAsync(plugin.Manifest.Id);
        }
    }

    private async Task HandleDeletePlugin(PluginInfo plugin)
    {
        if (_rowMenus.TryGetValue(plugin.Manifest.Id, out var menu))
        {
            await menu.CloseMenuAsync();
        }

        var confirmed = await DialogService.ShowMessageBoxAsync(
            "Delete Plugin",
            $"Are you sure you want to delete '{plugin.Manifest.Name}'? This action cannot be undone.",
            yesText: "Delete",
            cancelText: "Cancel");

        if (confirmed == true)
        {
            await PluginState.RemovePluginAsync(plugin.Manifest.Id);
            // Removing a plugin can make its registry entry installable again, so the lists are
            // rebuilt right away without waiting for the event.
            UpdateAvailablePlugins();
            UpdateTabNames();
            StateHasChanged();
        }
    }

    private async Task HandleInstallPlugin(RegistryPluginEntry registryPlugin)
    {
        // Ignores a second install request while one is running. The return inside the try below
        // still reaches the finally block, which clears the flag.
        if (_isInstalling) return;

        _isInstalling = true;
        StateHasChanged();

        try
        {
            var pluginsDirectory = GetPluginsDirectory();

            var pluginFolderName = SanitizeFolderName(registryPlugin.Name);
            var targetDir = Path.Combine(pluginsDirectory, pluginFolderName);

            var httpClient = GetHttpClient();
            if (httpClient == null)
            {
                Snackbar.Add("HttpClient not configured. Register IHttpClientFactory or HttpClient in DI.", Severity.Error);
                return;
            }

            var response = await httpClient.GetAsync(registryPlugin.Uri);
            // A non-success status throws HttpRequestException, which is reported as a download
            // failure before the disk is touched.
            response.EnsureSuccessStatusCode();

            // An installed version's folder is replaced only once the download has succeeded.
            if (Directory.Exists(targetDir))
            {
                Directory.Delete(targetDir, recursive: true);
            }
            Directory.CreateDirectory(targetDir);

            var contentType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
            var fileName = GetFileNameFromUrl(registryPlugin.Uri);

            // The extension or the content type decides first. A payload that claims neither is
            // then sniffed by IsZipStreamAsync.
            bool isZip = fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ||
                         contentType.Contains("zip", StringComparison.OrdinalIgnoreCase);

            await using var stream = await response.Content.ReadAsStreamAsync();

            if (isZip || await IsZipStreamAsync(stream))
            {
                stream.Position = 0;
                using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
                ExtractZipFlattened(archive, targetDir);
            }
            else
            {
                stream.Position = 0;
                // Example: a URI ending in "/download?id=5" gives the file name "download", so the
                // content is saved as the entry's Name plus ".dll".
                var dllFileName = fileName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                    ? fileName
                    : $"{registryPlugin.Name}.dll";
                var dllPath = Path.Combine(targetDir, dllFileName);

                await using var fileStream = File.Create(dllPath);
                await stream.CopyToAsync(fileStream);
            }

            var loadedPlugins = PluginLoader.LoadPluginsFromDirectory(targetDir);

            // An empty load result removes the newly written folder so no unusable files stay in
            // the plugins directory.
            if (loadedPlugins.Count == 0)
            {
                Directory.Delete(targetDir, recursive: true);
                Snackbar.Add("No valid plugins found in the downloaded content.", Severity.Error);
            }
            else
            {
                foreach (var plugin in loadedPlugins)
                {
                    try
                    {
                        // Registration throwing InvalidOperationException is taken to mean the id
                        // is already present, and the upgrade path is tried instead.
                        await PluginState.RegisterPluginAsync(plugin);
                    }
                    catch (InvalidOperationException)
                    {
                        await PluginState.RegisterOrUpgradePluginAsync(plugin);
                    }
                }

                Snackbar.Add($"Successfully installed {loadedPlugins.Count} plugin(s)", Severity.Success);
                // The installed plugin usually drops out of the available list, so the list and
                // captions are rebuilt.
                UpdateAvailablePlugins();
                UpdateTabNames();
            }
        }
        catch (HttpRequestException ex)
        {
            Snackbar.Add($"Failed to download: {ex.Message}", Severity.Error);
        }
        catch (InvalidDataException)
        {
            Snackbar.Add("The downloaded file is not a valid ZIP archive or DLL.", Severity.Error);
        }
        catch (Exception ex)
        {
            Snackbar.Add($"Error: {ex.Message}", Severity.Error);
        }
        finally
        {
            _isInstalling = false;
            StateHasChanged();
        }
    }

    private string GetPluginsDirectory()
    {
        // PluginState's configured directory wins; otherwise a "plugins" folder under the
        // application base directory is used.
        if (!string.IsNullOrEmpty(PluginState.PluginDirectory))
        {
            return PluginState.PluginDirectory;
        }

        return Path.Combine(AppContext.BaseDirectory, "plugins");
    }

    private HttpClient? GetHttpClient()
    {
        // A registered IHttpClientFactory is preferred and supplies its default client. A plain
        // HttpClient from DI is the fallback, and null when neither is registered.
        var httpClientFactory = ServiceProvider.GetService<IHttpClientFactory>();
        if (httpClientFactory != null)
        {
            return httpClientFactory.CreateClient();
        }
        return ServiceProvider.GetService<HttpClient>();
    }

    private static string SanitizeFolderName(string name)
    {
        var invalidChars = Path.GetInvalidFileNameChars();
        // Invalid characters are removed, not replaced, so the folder name is the display name
        // with those characters dropped.
        return new string(name.Where(c => !invalidChars.Contains(c)).ToArray());
    }

    private static string GetFileNameFromUrl(string url)
    {
        // Only absolute URLs yield a name; for relative ones the empty result matches neither
        // ".zip" nor ".dll".
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return Path.GetFileName(uri.LocalPath);
        }
        return string.Empty;
    }

    private static async Task<bool> IsZipStreamAsync(Stream stream)
    {
        // Without seeking the stream could not be rewound after peeking, so non-seekable streams
        // are reported as not ZIP.
        if (!stream.CanSeek)
        {
            return false;
        }

        var buffer = new byte[4];
        var originalPosition = stream.Position;
        var bytesRead = await stream.ReadAsync(buffer.AsMemory(0, 4));
        stream.Position = originalPosition;

        if (bytesRead < 4)
        {
            return false;
        }

        // Compares the first four bytes against a fixed signature. Fewer than four bytes already
        // returned false above.
        return buffer[0] == 0x50 && buffer[1] == 0x4B && buffer[2] == 0x03 && buffer[3] == 0x04;
    }

    /// <summary>
    /// Only a single shared top folder is stripped; deeper subfolders keep their layout inside the
    /// target directory.
    /// </summary>
    private static void ExtractZipFlattened(ZipArchive archive, string targetDir)
    {
        var rootFolderPrefix = string.Empty;

        var detectedRootFolder = GetSingleRootFolder(archive);
        if (detectedRootFolder != null)
        {
            rootFolderPrefix = detectedRootFolder + "/";
        }

        foreach (var entry in archive.Entries)
        {
            // Entries with an empty Name are directory records and create nothing themselves.
            if (string.IsNullOrEmpty(entry.Name))
            {
                continue;
            }

            var entryPath = entry.FullName;
            if (!string.IsNullOrEmpty(rootFolderPrefix) &&
                entryPath.StartsWith(rootFolderPrefix, StringComparison.OrdinalIgnoreCase))
            {
                entryPath = entryPath.Substring(rootFolderPrefix.Length);
            }

            if (string.IsNullOrEmpty(entryPath))
            {
                continue;
            }

            // Resolving to a full path folds any ".." segments, so the containment check below
            // compares real locations.
            var destinationPath = Path.GetFullPath(Path.Combine(targetDir, entryPath));

            // Guard against zip-slip: ensure the destination is still inside the target directory.
            if (!destinationPath.StartsWith(Path.GetFullPath(targetDir) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new InvalidOperationException(
                    $"Zip entry '{entry.FullName}' would extract outside the target directory.");
            }

            var destinationDir = Path.GetDirectoryName(destinationPath);
            if (!string.IsNullOrEmpty(destinationDir))
            {
                Directory.CreateDirectory(destinationDir);
            }

            // Overwrite is allowed because two entries can map to the same path after the root
            // prefix is stripped.
            entry.ExtractToFile(destinationPath, overwrite: true);
        }
    }

    /// <summary>
    /// Returns the common first path segment only when every entry shares it and no file sits at
    /// the archive root. Example: "P/", "P/a.dll" and "P/lib/b.dll" give "P"; "a.dll" with "b.dll"
    /// gives null at the second entry; a lone "a.dll" gives null through the root-file check.
    /// </summary>
    private static string? GetSingleRootFolder(ZipArchive archive)
    {
        string? rootFolder = null;

        foreach (var entry in archive.Entries)
        {
            var parts = entry.FullName.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }

            var firstPart = parts[0];

            if (rootFolder == null)
            {
                rootFolder = firstPart;
            }
            else if (!rootFolder.Equals(firstPart, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
        }

        if (rootFolder == null)
        {
            return null;
        }

        // The loop alone would treat a single root-level file as a root folder, so any file
        // without a slash cancels the result.
        var hasFilesAtRoot = archive.Entries.Any(e =>
            !string.IsNullOrEmpty(e.Name) &&
            !e.FullName.Contains('/'));

        if (hasFilesAtRoot)
        {
            return null;
        }

        return rootFolder;
    }

    private string GetPlatformNotSupportedMessage(RegistryPluginEntry plugin)
    {
        var platforms = plugin.ParsedPlatforms;
        // An empty or missing platform list falls back to a generic message.
        if (platforms == null || platforms.Length == 0)
        {
            return "This plugin is not available for your platform.";
        }

        // Example: two platforms X and Y produce "This plugin only supports X or Y."
        var platformNames = string.Join(" or ", platforms.Select(p => p.ToString()));
        return $"This plugin only supports {platformNames}.";
    }

    private void Close()
    {
        MudDialog?.Close();
    }

    public void Dispose()
    {
        // Unsubscribing stops the event source from keeping this dialog referenced and from
        // calling StateHasChanged on it after disposal.
        PluginState.StateChanged -= OnStateChanged;
    }
}
