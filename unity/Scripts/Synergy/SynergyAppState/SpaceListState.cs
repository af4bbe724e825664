/*
 * Holds the workspace's spaces and rooms as two matching pairs, each an availability value and a
 * list of backend file entries, plus the error of the last failed change. Reloads and changes to
 * single entries go through the handler. Both lists start empty rather than null, so readers can
 * iterate them before anything is loaded.
 */
using System;
using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Synergy.StateManager;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The spaces and rooms of the selected workspace, loaded by PrefetchManager (its
    /// CallbackHandler) once the user is signed in.
    /// </summary>
    public class SpaceListState : StateHolder<SpaceListState>
    {
        public interface ICallbackHandler
        {
            void UserRequestReloadOfSpaceList();
            void UserRequestReloadOfRoomList();
            void LazyRequestOfSpaceList();
            void AdditiveRequestOfSpaceList();
            void DeleteSpaceEntry(BackendFileInfo indexFile);
            void RenameSpaceEntry(BackendFileInfo indexFile, string newSpaceName);
            /// <summary>
            /// Unlike the other entry changes, which return nothing, this one reports through
            /// onDone whether setting the featured flag worked.
            /// </summary>
            void SetFeaturedSpaceEntry(BackendFileInfo indexFile, bool favorite, Action<bool> onDone);
            void DuplicateSpaceEntry(BackendFileInfo indexFile, string newCopyName);
        }

        /// <summary>
        /// The last failed change to a space (the older names are the same values).
        /// </summary>
        public enum SpaceListError
        {
            None,
            DeletionError,
            FeaturingError,
            DuplicateError,
            /// <summary>
            /// An alias has the same value as the member it names, so DeleteFailed and
            /// DeletionError compare equal.
            /// </summary>
            DeleteFailed = DeletionError,
            SetStateFailed = FeaturingError,
            CloneFailed = DuplicateError,
        }

        public ICallbackHandler CallbackHandler;

        public StateField<Availability> SpaceAvailable = new StateField<Availability>(Availability.NotAvailable, nameof(SpaceAvailable));
        public StateField<List<BackendFileInfo>> SpaceList = new StateField<List<BackendFileInfo>>(new List<BackendFileInfo>());
        public StateField<Availability> RoomAvailable = new StateField<Availability>(Availability.NotAvailable, nameof(RoomAvailable));
        public StateField<List<BackendFileInfo>> RoomList = new StateField<List<BackendFileInfo>>(new List<BackendFileInfo>());
        /// <summary>
        /// Starts at None, the value that stands for no failure.
        /// </summary>
        public StateField<SpaceListError> LatestSpaceListError = new StateField<SpaceListError>(SpaceListError.None);
    }
}
