/*
 * Holds read-only metadata for one media asset; only Unresolved can change after construction.
 * Equality and hashing depend on AssetID alone, so an instance matches any IAssetLookup with the
 * same ID, whatever its other fields hold.
 */
using System;
using Pelberia.Client.Media;
namespace Pelberia.Editor.ViewModel.Panels;
public sealed class AssetInfo : IAssetInfo, IAssetLookup, IEquatable<IAssetLookup>
{
	public string AssetID { get; }

	public string Name { get; }

	public DateTime LastModifiedDate { get; }

	public bool IsLive { get; }

	public double Duration { get; }

	public bool Unresolved { get; set; }

	public long SizeOnDisk { get; }

	public AssetInfo(string assetId, string name, DateTime lastModifiedDate, bool isLive, double duration, bool unresolved, long sizeOnDisk)
	{
		AssetID = assetId;
		Name = name;
		LastModifiedDate = lastModifiedDate;
		IsLive = isLive;
		Duration = duration;
		Unresolved = unresolved;
		SizeOnDisk = sizeOnDisk;
	}

	public override bool Equals(object? obj)
	{
		if (obj == null)
		{
			return false;
		}
		if (this == obj)
		{
			return true;
		}
		if (obj is IAssetLookup other)
		{
			return Equals(other);
		}
		return false;
	}

	/// <summary>
	/// Compares AssetID only, by string equality, so two records that differ in name, size or date
	/// still count as equal.
	/// </summary>
	public bool Equals(IAssetLookup? other)
	{
		if (other == null)
		{
			return false;
		}
		return AssetID == other.AssetID;
	}

	public override int GetHashCode()
	{
		if (AssetID == null)
		{
			return 0;
		}
		return AssetID.GetHashCode();
	}
}
