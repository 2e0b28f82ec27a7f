/*
 * Checks the configured update source for a newer release, but only when the app runs as an
 * installed package. It raises UpdateAvailable with the version text, downloads the release, and
 * keeps the manager and update info so ApplyPendingUpdate can install it and restart. Any
 * exception during the check is logged as a warning and not rethrown.
 */
using Microsoft.Extensions.Logging;
using Velopack;
using Velopack.Sources;

namespace ValmeDex.ProcesadorJson.App.Services;

public class UpdateService
{
    // Empty string when no update URL is configured — updates are skipped.
    private static readonly string UpdateUrl = BuildConstants.UpdateUrl ?? string.Empty;

    private readonly ILogger<UpdateService> _logger;
    /// <summary>
    /// Raised before the download starts, so a listener may hear of an update whose download later
    /// fails.
    /// </summary>
    public event Action<string>? UpdateAvailable;
    private (UpdateManager Mgr, UpdateInfo Update)? _pendingUpdate;

    public UpdateService(ILogger<UpdateService> logger) => _logger = logger;

    public async Task CheckAndNotifyAsync()
    {
        if (string.IsNullOrEmpty(UpdateUrl))
        {
            _logger.LogDebug("UpdateUrl not configured — skipping update check.");
            return;
        }

        try
        {
            var mgr = new UpdateManager(UpdateUrl);

            // IsInstalled is false when running unpackaged.
            if (!mgr.IsInstalled)
            {
                _logger.LogDebug("App not running as installed package — skipping update check.");
                return;
            }

            var newVersion = await mgr.CheckForUpdatesAsync();
            if (newVersion == null)
            {
                _logger.LogInformation("No updates available.");
                return;
            }

            _logger.LogInformation("Update available: {Version}", newVersion.TargetFullRelease.Version);
            UpdateAvailable?.Invoke(newVersion.TargetFullRelease.Version.ToString());

            await mgr.DownloadUpdatesAsync(newVersion);
            // Stored only after a successful download, so ApplyPendingUpdate does nothing until
            // then.
            _pendingUpdate = (mgr, newVersion);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Update check failed — continuing normally.");
        }
    }

    public void ApplyPendingUpdate()
    {
        // The positional pattern fails on a null tuple, so nothing is applied when no update is
        // pending.
        if (_pendingUpdate is var (mgr, update))
            mgr.ApplyUpdatesAndRestart(update);
    }
}
