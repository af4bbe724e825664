using System;
using System.Reflection;
using Pelberia.Data.Entities;

namespace LanvaLix.Local
{
    /// <summary>
	/// An entry in the offline state data table that describes game offline state for a user.
	/// </summary>
    [Serializable]
    public sealed class AppOfflineStateEntry : BaseDataEntity
    {
		/// <summary>
		/// Gets the unique id of this app offline state entry.
		/// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// The last time an update was applied to the data store.
        /// Used to compare against updates timestamps received from
        /// sources such as the Pelberia API whether to accept the new
        /// value or not.  This is to prevent old update messages from
        /// clobbering newer information due to delivery order problems.
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Records the pelberia app and assembly (code) versions in which any 
        /// offline support (client data or content storage) data was stored into 
        /// the user's database on the local device.
        /// </summary>
        public string? LastOfflineSyncAppVersion { get; set; }

        /// <summary>
        /// The parameterless constructor is a compile error to call from code and is kept only so
        /// deserializers can create the entry before setting properties.
        /// </summary>
        [Obsolete("Reflection only.", true)]
        public AppOfflineStateEntry()
        {
        }

		public AppOfflineStateEntry(string userId, DateTime lastUpdated)
		{
            UserId = userId;
            LastUpdated = lastUpdated;
            // Stamps the running app version at creation; this throws if there is no entry
            // assembly or it has no version.
            LastOfflineSyncAppVersion = Assembly.GetEntryAssembly()!.GetName().Version!.ToString();
		}

        /// <summary>
        /// One entry per user, so the user id doubles as the record key.
        /// </summary>
        public override string Id => UserId;

        public override string GetDescriptor() => $"UserId:'{UserId}' LastUpdated:'{LastUpdated}'";
    }
}
