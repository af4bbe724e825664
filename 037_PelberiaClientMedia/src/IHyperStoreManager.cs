using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Pelberia.Client.Media.Core.Utilities;
using Pelberia.Client.Media.Exceptions;
using Pelberia.Client.Media.Primitives;
using Pelberia.Asset.DownloadClient;
using Pelberia.Client.Data.Composition;
using Pelberia.Threading.Extensions;
using Polly;
using Polly.Retry;
using Polly.Timeout;
using Serilog;

namespace Pelberia.Client.Media
{
	/// <summary>
	/// Carries the connection name, store URI and IP address for one hyper store; every field may
	/// be null.
	/// </summary>
	public class HyperStoreInfoArgs : EventArgs
	{
		public string? IPAddress { get; set; }

		public string? ConnectionName { get; set; }

		/// <summary>
		/// The hyper store uri.
		/// </summary>
		public Uri? Uri { get; set; }

		/// <summary>
		/// Hyper store info args.
		/// </summary>
		/// <param name='connName'>
		/// Connection name.
		/// </param>
		/// <param name='uri'>
		/// URI input parameter.
		/// </param>
		/// <param name='ipAddress'>
		/// IP address.
		/// </param>
		public HyperStoreInfoArgs(string? connName, Uri? uri, string? ipAddress)
		{
			Uri = uri;
			ConnectionName = connName;
			IPAddress = ipAddress;
		}
	}

	/// <summary>
	/// Asset server.
	/// </summary>
	public class AssetServerSettings
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string? Name { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this
		/// <see cref="Synergy.Client.Media.AssetServerSettings"/> is local.
		/// </summary>
		/// <value><c>true</c> if local; otherwise, <c>false</c>.</value>
		public bool SystemReserved { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this
		/// <see cref="Synergy.Client.Media.AssetServerSettings"/> can be used to send messages.
		/// </summary>
		/// <value><c>true</c> if allow messaging; otherwise, <c>false</c>.</value>
		public bool AllowMessaging { get; set; }

		/// <summary>
		/// Gets or sets the IP addresses.
		/// </summary>
		/// <value>The IP addresses.</value>
		public IEnumerable<string>? IPAddresses { get; set; }

		/// <summary>
		/// Gets or sets the hyper store id.
		/// </summary>
		public string? HyperStoreId { get; set; }
	}

	/// <summary>
	/// Fixed settings for the store on this machine.
	/// </summary>
	public static class SystemStoreSettings
	{
		/// <summary>
		/// A new Guid is generated each time the process starts, so this id is not stable across
		/// runs and should not be persisted.
		/// </summary>
		public static readonly string Id = Guid.NewGuid().ToString();
		public static readonly string Name = "My Computer";
		/// <summary>
		/// Loopback in IPv4 form, so the local store is reached only from this machine.
		/// </summary>
		public static readonly string Address = System.Net.IPAddress.Loopback.ToString();
		public static readonly uint HttpPort = 8080;
	}

}
