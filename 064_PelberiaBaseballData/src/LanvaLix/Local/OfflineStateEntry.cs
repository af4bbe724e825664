using System;
using Humanizer;
using Pelberia.Baseball.Model.Games;
using Pelberia.Data.Entities;

namespace LanvaLix.Local
{
    /// <summary>
	/// An entry in the offline state data table denoting game offline state for a user.
	/// </summary>
    [Serializable]
    public sealed class OfflineStateEntry : BaseDataEntity
    {
        private EntityOnlineState _onlineState;

        /// <summary>
        /// Gets the unique id of this offline state entry.
        /// </summary>
        public string? EntityId { get; set; }

        /// <summary>
        /// Gets the unique id of this offline state entry.
        /// </summary>
        [Obsolete("Legacy DB only.", true)]
        public string? GameId
        {
            // Legacy records only had GameId. Reading it gives a value only for game entries, and
            // writing it marks the entry as a game.
            get => EntityType == OfflineStateEntityType.Game ? EntityId : null;
            set
            {
                EntityId = value;
                EntityType = OfflineStateEntityType.Game;
            }
        }

        /// <summary>
        /// Gets the current offline status.
        /// </summary>
        public EntityOfflineState OfflineState { get; set; }

        /// <summary>
        /// Gets the current online status as last reported by the server(nice way of saying we are offline).
        /// </summary>
        public EntityOnlineState OnlineState
        {
            get => _onlineState;
            // Older databases may hold an "OfflineOnly" value that is no longer meaningful; it
            // maps to ReadyForSync on load (the state the enum names for it), so every later read sees a current state.
            set
            {
                // Legacy states cleanup
                if (value.ToString() == "OfflineOnly")
                {
                    _onlineState = EntityOnlineState.ReadyForSync;
                }
                else
                {
                    _onlineState = value;
                }
            }
        }

        /// <summary>
        /// Defines the type of offline state entity.
        /// </summary>
        public OfflineStateEntityType EntityType { get; set; }

        /// <summary>
        /// Callable only by LiteDB when it materialises stored rows.
        /// </summary>
        [Obsolete("LiteDB only.", true)]
        public OfflineStateEntry()
        {
        }

        /// <summary>
        /// Setting through OnlineState applies the legacy mapping to passed values too.
        /// </summary>
        public OfflineStateEntry(OfflineStateEntityType entityType, string? entityId, EntityOfflineState offlineState, EntityOnlineState onlineState)
        {
            EntityId = entityId;
            OfflineState = offlineState;
            OnlineState = onlineState;
            EntityType = entityType;
        }

        /// <summary>
        /// Example: a practice entry reads "practice 42 downloaded, online", with the type text
        /// from the Humanize extension.
        /// </summary>
        public override string ToString() =>
            $"{EntityType.Humanize(LetterCasing.LowerCase)} {EntityId} {OfflineState.ToString().ToLower()}, {OnlineState.ToString().ToLower()}";

        /// <summary>
        /// The key is the entity id alone, so a game and a practice with the same id would collide.
        /// </summary>
        public override string? Id => EntityId;

        public override string GetDescriptor() => ToString();
    }
}
