/*
 * Sweeps every linked asset directory and deletes its hls subfolder, but only when the asset's
 * original video still exists and its link record reads version 2 or higher. Skipped assets are
 * logged with the reason. Any exception that escapes TryDelete or the provider is logged once and
 * ends the whole sweep.
 */
using System;
using System.IO;
using Serilog;
using Pelberia.Client.Media.Core.Contracts;

namespace Pelberia.Editor.Services;

public class InvalidConversionsCleanupService : BaseCleanupService, IInvalidConversionsCleanupService
{
	private readonly IOriginalVideoLinkProvider _originalVideoLinkProvider;

	public InvalidConversionsCleanupService(IOriginalVideoLinkProvider originalVideoLinkProvider) =>
		_originalVideoLinkProvider = originalVideoLinkProvider;

	public void Cleanup()
	{
		try
		{
			var linksDirs = _originalVideoLinkProvider.GetAllLinkedAssets();
			Log.Information("Cleaning up invalid conversions found {VideoLinksCount} items",
				linksDirs.Length);
			foreach (string linkDir in linksDirs)
			{
				var d = new DirectoryInfo(Path.Combine(linkDir, "hls"));
				if (d.Exists)
				{
					// The asset id is the last path segment of the link directory, so a directory
					// ending in abc123 gives abc123.
					var assetId = Path.GetFileName(linkDir);
					if (!_originalVideoLinkProvider.LinkVideoExists(assetId))
					{
						Log.Information(
							"Cleaning up failed for asset {AssetId} because original file does not exist", assetId);
						continue;
					}

					var link = _originalVideoLinkProvider.ReadLink(assetId);
					// A null link makes the lifted comparison false, so a missing link is skipped
					// just like version 1 or lower.
					if (!(link?.Version >= 2))
					{
						Log.Information(
							"Cleaning up failed for asset {AssetId} because link was an older version", assetId);
						continue;
					}

					Log.Information("Cleaning up invalid asset {AssetId}", assetId);
					TryDelete(d);
				}
			}
		}
		catch (Exception ex)
		{
			Log.Error(ex, "Cleaning up failed");
		}
	}
}
