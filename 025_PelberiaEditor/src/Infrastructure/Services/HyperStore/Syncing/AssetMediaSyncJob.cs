/*
 * A media sync job that also carries a slide id and an image type.
 */
using System;
using Pelberia.Client.Media;

namespace Pelberia.Editor.Infrastructure.Services.HyperStore.Syncing;

public class AssetMediaSyncJob : OnlineMediaSyncJob
{
	public Guid SlideId { get; set; }
	public string ImageType { get; set; }

	public AssetMediaSyncJob(Guid? id = null) : base(id)
	{
	}
}
