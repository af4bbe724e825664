/*
 * Tracks where one asset is available: local cache, local permanent store and remote. Each
 * location is held in a BehaviorSubject, so callers can read the current item or subscribe and
 * receive the latest one immediately. SetLocal routes an item by its Permanent flag, SetRemote
 * updates the remote slot, and both ignore null. HyperAssetLookup identifies a lookup by AssetID
 * alone.
 */
using System;
using System.Reactive.Subjects;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Threading.Extensions;
using System.Net.Sockets;
using Pelberia.Client.Media.Core.Utilities.VideoInfo;
using Pelberia.Client.Media.Core.Utilities;

namespace Pelberia.Client.Media.Primitives
{
	public class HyperAssetMap
	{
		private readonly BehaviorSubject<IHyperAssetMapItem> _localCache;
		private readonly BehaviorSubject<IHyperAssetMapItem> _localPermanent;
		private readonly BehaviorSubject<IHyperAssetMapItem> _remote;

		public string AssetId { get; private set; }

		public IHyperAssetMapItem LocalCacheValue => _localCache.Value;

		public IHyperAssetMapItem LocalPermanentValue => _localPermanent.Value;

		public IHyperAssetMapItem RemoteValue => _remote.Value;

		public IObservable<IHyperAssetMapItem> LocalCache => _localCache;

		public IObservable<IHyperAssetMapItem> LocalPermanent => _localPermanent;

		public IObservable<IHyperAssetMapItem> Remote => _remote;

		public HyperAssetMap(string assetId,
			IHyperAssetMapItem localCache,
			IHyperAssetMapItem localPermanent,
			IHyperAssetMapItem remote)
		{
			AssetId = assetId;
			_localCache = new BehaviorSubject<IHyperAssetMapItem>(localCache);
			_localPermanent = new BehaviorSubject<IHyperAssetMapItem>(localPermanent);
			_remote = new BehaviorSubject<IHyperAssetMapItem>(remote);
		}

		public override string ToString()
		{
			return $"{AssetId} Local Cache: {_localCache.Value}, Local Permanent: {_localPermanent.Value}, Remote:{_remote.Value}";
		}

		public void SetLocal(IHyperAssetMapItem mapItem)
		{
			if (mapItem == null)
			{
				return;
			}

			SetLocalInternal(mapItem, mapItem.Permanent ? _localPermanent : _localCache);
		}

		private void SetLocalInternal(IHyperAssetMapItem mapItem, BehaviorSubject<IHyperAssetMapItem> target)
		{
			// When the incoming item equals the stored one, only its LastUpdated is copied onto
			// the stored instance and subscribers get no new notification; otherwise the new item
			// is published.
			if (mapItem.Equals(target.Value))
			{
				target.Value.LastUpdated = mapItem.LastUpdated;
			}
			else
			{
				target.OnNext(mapItem);
			}
		}

		public void SetRemote(IHyperAssetMapItem mapItem)
		{
			if (mapItem == null)
			{
				return;
			}

			if (mapItem.Equals(_remote.Value))
			{
				_remote.Value.LastUpdated = mapItem.LastUpdated;
			}
			else
			{
				// Remote Length never drops: if the stored item has Length 500 and the new one
				// 300, the new item is changed to 500 before publishing, which mutates the
				// caller's object.
				if (_remote.Value.Length > mapItem.Length)
				{
					mapItem.Length = _remote.Value.Length;
				}

				_remote.OnNext(mapItem);
			}
		}
	}

	public sealed class HyperAssetLookup : IAssetLookup, IEquatable<IAssetLookup>
	{
		public string?  AssetID { get; init; }

		public bool Equals(IAssetLookup? other)
		{
			if (other == null)
			{
				return false;
			}

			// The comparison is ordinal and case-sensitive: two null AssetIDs compare equal, while
			// a null and a non-null do not.
			return string.CompareOrdinal(this.AssetID, other.AssetID) == 0;
		}
	}
}
