/*
 * Defines the media sync error types. MediaSyncException adds an IsFatal flag and a short
 * FriendlyMessage for display. Each subclass overrides Message to build detail text from its own
 * properties instead of passing a message to the base constructor. TrackNotFoundException extends
 * AssetNotFoundException, reusing its asset and node fields while reporting itself as non-fatal.
 */
using System;
using Pelberia.Client.Media.Core.Utilities;
using Newtonsoft.Json;

namespace Pelberia.Client.Media.Exceptions
{
	public class AssetNotFoundException : MediaSyncException
	{
		public string?  NodeAddress { get; private set; }
		public string?  AssetId { get; private set; }
	    public override bool IsFatal => true;

	    public override string FriendlyMessage => "Media not found";

	    /// <summary>
	    /// Checks run in order: a missing AssetId overrides everything else, and then the node
	    /// address decides the wording. AssetId "a1" with node "n1" gives "Asset {a1} doesn`t exist
	    /// on Node n1".
	    /// </summary>
	    public override string Message
		{
			get
			{
				if (string.IsNullOrEmpty(AssetId))
					return "Asset Id is not specified";
				if (!string.IsNullOrEmpty(NodeAddress))
					return $"Asset {{{AssetId}}} doesn`t exist on Node {NodeAddress}";
				return $"Asset {{{AssetId}}} not found - Node address is not specified";
			}
		}

	    public AssetNotFoundException(string assetId, string nodeAddress)
        {
            AssetId = assetId;
            NodeAddress = nodeAddress;
        }
	}

	public class IncompleteSourceAssetException : MediaSyncException
	{
		public string? AssetId { get; private set; }

		public int DataPresence { get; private set; }

	    public override bool IsFatal => true;

	    public override string FriendlyMessage => "Media inconsistent";

	    /// <summary>
	    /// DataPresence is shown as a percentage, so 75 reads "incomplete with 75% data presence",
	    /// and a null AssetId prints as empty braces.
	    /// </summary>
	    public override string Message => $"Asset {{{AssetId}}} on Local Node is incomplete with {DataPresence}% data presence";

	    public IncompleteSourceAssetException(string assetId, int dataPresence)
        {
            AssetId = assetId;
            DataPresence = dataPresence;
        }
	}

	public abstract class MediaSyncException : Exception
	{
		public abstract bool IsFatal { get; }

		public abstract string FriendlyMessage { get; }

		protected MediaSyncException()
		{
		}

		protected MediaSyncException(string message) : base(message)
		{
		}

		protected MediaSyncException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class NodeNotAccessibleException : MediaSyncException
	{
		public string? NodeAddress { get; private set; }

		public override string FriendlyMessage => "No connection to cloud store";

		/// <summary>
		/// A null or empty NodeAddress gives the generic text instead of an address.
		/// </summary>
		public override string Message
		{
			get
			{
				if (!string.IsNullOrEmpty(NodeAddress))
					return $"Hyper Node at {NodeAddress} is not accessible.";

				return "Node address is not specified.";
			}
		}

	    /// <summary>
	    /// Non-fatal, like TrackNotFoundException; the other three types here report fatal.
	    /// </summary>
	    public override bool IsFatal => false;

	    public NodeNotAccessibleException(string nodeAddress)
        {
            NodeAddress = nodeAddress;
        }
	}

	public class OfflineMediaSyncException : MediaSyncException
	{
		public override bool IsFatal => true;

		public override string FriendlyMessage => "Video could not be retrieved.\nPlease verify connectivity.";

		public override string Message => "Unable to sync media while offline";
	}

	public class TrackNotFoundException : AssetNotFoundException
	{
		public string? TrackId { get; private set; }

		public string? TrackType { get; private set; }

	    public override bool IsFatal => false;

	    public override string FriendlyMessage => "Track not found";

	    /// <summary>
	    /// A missing TrackId takes precedence and names TrackType, as in "there are no audio
	    /// tracks". Otherwise AssetId selects the full text, and NodeAddress is inserted even when
	    /// it is empty.
	    /// </summary>
	    public override string Message
		{
			get
			{
				if (string.IsNullOrEmpty(TrackId))
					return "Track Id is not specified or there are no " + TrackType + " tracks";
				if (!string.IsNullOrEmpty(AssetId))
					return $"Track {{{TrackId}}} for Asset {{{AssetId}}} does not exist on Node {NodeAddress}";
				return "Track {" + TrackId + "} not found - Asset Id is not specified";
			}
		}

		public TrackNotFoundException(string trackId, string trackType, string assetId, string nodeAddress) : base(assetId, nodeAddress)
		{
			TrackId = trackId;
			TrackType = trackType;
		}
	}
}
