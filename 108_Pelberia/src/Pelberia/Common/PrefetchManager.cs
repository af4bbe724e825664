/*
 * Keeps a published SpaceListState filled with the current user's space and room lists, fetched
 * through ContentSpaceManager, and serves as that state's callback handler for delete, rename,
 * feature and duplicate actions. Init must run first: it publishes the state and subscribes to the
 * login state once the SynergyUserState singleton exists. Login changes clear the lists on logout
 * and reload them when the user reaches a confirmed workspace. Each request captures a workspace
 * generation and a per-list request number. A reply only changes state when it belongs to the
 * latest request, and it clears the list instead if the workspace changed meanwhile.
 */
using System;
using System.Collections.Generic;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.InternalBackend;
using BelvoTo.ContentSystem;

namespace Pelberia.Common
{
    public class PrefetchManager : MonoBehaviour, SpaceListState.ICallbackHandler
    {
        private SpaceListState _spaceListState;
        /// <summary>
        /// Only set inside the WaitForSingleton callback, so space list requests that read it must
        /// not arrive before that.
        /// </summary>
        private SynergyUserState _userState;

        /// <summary>
        /// Workspace generation: bumped each time the user drops out of the confirmed-workspace
        /// state, so replies started before a logout can be recognised.
        /// </summary>
        private int _numberOfWorkSpaces;

        /// <summary>
        /// Incremented for each request; a reply whose captured number no longer matches comes from
        /// a superseded request.
        /// </summary>
        private int _spaceRequestCounter;
        private int _roomRequestCounter;

        /// <summary>
        /// Tracks the last login edge handled, so repeated notifications in the same state do no
        /// further work.
        /// </summary>
        private bool _currentlyValid;

        private ContentSpaceManager _contentSpaceManager;

        public void Init(ContentSpaceManager contentSpaceManager)
        {
            _contentSpaceManager = contentSpaceManager;
            _spaceListState = new SpaceListState();
            _spaceListState.CallbackHandler = this;
            _spaceListState.Publish(true);
            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
                SynergyStateManager.Subscribe(this, OnUserStateChanged, _userState.UserLoginState);
            });
        }

        private void OnUserStateChanged()
        {
            // Below LoggedInAndConfirmedWorkspace only the lists that are currently Valid are
            // reset. A Busy list is left to its in-flight reply, which then meets a changed
            // generation and clears itself.
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.LoggedInAndConfirmedWorkspace)
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    if (_spaceListState.SpaceAvailable.Value == Availability.Valid)
                    {
                        _spaceListState.SpaceAvailable.Set(Availability.NotAvailable, false);
                        _spaceListState.SpaceList.Set(new List<BackendFileInfo>(), false);
                    }
                    if (_spaceListState.RoomAvailable == Availability.Valid)
                    {
                        _spaceListState.RoomAvailable.Set(Availability.NotAvailable, false);
                        _spaceListState.RoomList.Set(new List<BackendFileInfo>(), false);
                    }
                });
                // The generation only advances on the first logout after a valid state; e.g.
                // generation 2 becomes 3, and a reply captured at 2 then clears its list instead
                // of applying it.
                if (!_currentlyValid)
                    return;
                _currentlyValid = false;
                _numberOfWorkSpaces++;
            }
            else
            {
                // On the edge into a confirmed workspace, lists that are NotAvailable are reloaded
                // with forced set; lists in Error wait for a later request.
                if (_currentlyValid)
                    return;
                _currentlyValid = true;
                if (_spaceListState.SpaceAvailable.Value == Availability.NotAvailable)
                    RequestReloadOfSpaceList(true);
                if (_spaceListState.RoomAvailable == Availability.NotAvailable)
                    RequestReloadOfRoomList(true);
            }
        }

        /// <summary>
        /// Unpublishes the state created in Init and drops every subscription registered for this
        /// object.
        /// </summary>
        private void OnDestroy()
        {
            if (_spaceListState != null)
            {
                _spaceListState.UnPublish();
            }
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        public void UserRequestReloadOfRoomList()
        {
            RequestReloadOfRoomList(true);
        }

        private void RequestReloadOfRoomList(bool forced)
        {
            // Unforced requests only run when the room list is NotAvailable or in Error. Unlike
            // the space list, no login check is made and no Busy state is set before fetching.
            if ((_spaceListState.RoomAvailable == Availability.NotAvailable ||
                 _spaceListState.RoomAvailable == Availability.Error) || forced)
            {
                int wsCounter = _numberOfWorkSpaces;
                int roomCounter = ++_roomRequestCounter;
                _contentSpaceManager.ListAllContentOfType(ContentType.Room, (List<BackendFileInfo> newList) =>
                {
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        // Example: a request is numbered 5 at generation 2. If both still match,
                        // the list is applied. If a logout moved the generation to 3 but 5 is
                        // still the latest request, the list is cleared to NotAvailable. If
                        // request 6 has started, the reply is only logged.
                        if (wsCounter == _numberOfWorkSpaces && roomCounter == _roomRequestCounter)
                        {
                            _spaceListState.RoomList.Set(newList);
                            _spaceListState.RoomAvailable.Set(Availability.Valid);
                        }
                        else if (roomCounter == _roomRequestCounter)
                        {
                            Debug.Log("[PrefetchManager] Room list request made for another user or workspace; clearing state.");
                            _spaceListState.RoomList.Set(new List<BackendFileInfo>());
                            _spaceListState.RoomAvailable.Set(Availability.NotAvailable);
                        }
                        else
                        {
                            Debug.Log("[PrefetchManager] Ignoring room list result since a new request has been made");
                        }
                    });
                }, new List<string>(), (errorMsg) =>
                {
                    Debug.Log("[PrefetchManager] Room list request error: " + errorMsg);
                    // Only the latest request records an error; the generation is not checked on
                    // this path.
                    if (roomCounter == _roomRequestCounter)
                    {
                        SynergyStateManager.CallbackAsOne(() =>
                        {
                            _spaceListState.RoomList.Set(new List<BackendFileInfo>());
                            _spaceListState.RoomAvailable.Set(Availability.Error);
                        });
                    }
                });
            }

        }

        public void UserRequestReloadOfSpaceList()
        {
            RequestReloadOfSpaceList(true);
        }

        /// <summary>
        /// Unforced, so it only fetches when no list exists or the last fetch failed.
        /// </summary>
        public void LazyRequestOfSpaceList()
        {
            RequestReloadOfSpaceList(false);
        }

        /// <summary>
        /// Additive request for space list – only updates state if differences are found.
        /// </summary>
        public void AdditiveRequestOfSpaceList()
        {
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.LoggedInAndConfirmedWorkspace)
            {
                // User is not logged in; ignore additive request.
                return;
            }

            // If we don't have a valid list yet fall back to a normal reload so that the state is populated
            if (_spaceListState.SpaceAvailable.Value != Availability.Valid)
            {
                // If the list is already Busy this unforced reload does nothing, so no second
                // fetch is started.
                RequestReloadOfSpaceList(false);
                return;
            }

            int wsCounter = _numberOfWorkSpaces;
            // Taking a new request number means that any earlier space list reply still in flight
            // is ignored when it arrives.
            int spaceCounter = ++_spaceRequestCounter;

            _contentSpaceManager.ListAllContentSpaces((List<BackendFileInfo> newList) =>
            {
                SynergyStateManager.CallbackAsOne(() =>
                {
                    // Only apply results that are still valid
                    if (spaceCounter != _spaceRequestCounter)
                        return;

                    if (wsCounter != _numberOfWorkSpaces)
                    {
                        // Workspace changed while request was in flight – clear to be safe
                        _spaceListState.SpaceList.Set(new List<BackendFileInfo>());
                        _spaceListState.SpaceAvailable.Set(Availability.NotAvailable);
                        return;
                    }

                    // When nothing differs, the existing list object and the Valid state stay
                    // untouched, so subscribers see no change.
                    var existingList = _spaceListState.SpaceList.Value;
                    if (!SpaceListHasChanged(existingList, newList))
                    {
                        // No changes detected – nothing to do
                        return;
                    }

                    Debug.Log("[PrefetchManager] Additive reload detected changes, updating list. Old count: " + existingList.Count + " New count: " + newList.Count);

                    // Passing through Busy before setting the new list and Valid again gives
                    // subscribers the same state sequence as a full reload.
                    _spaceListState.SpaceAvailable.Set(Availability.Busy);
                    _spaceListState.SpaceList.Set(newList);
                    _spaceListState.SpaceAvailable.Set(Availability.Valid);
                });
            }, additive: true, errorCall: (errorMsg) =>
            {
                Debug.LogError("[PrefetchManager] Additive space list request error: " + errorMsg);
                // We intentionally do not modify availability on errors during additive reload
            });
        }

        /// <summary>
        /// Compares by id and lastModified only, ignoring order. With existing [a@1, b@2], a new
        /// [b@2, a@1] is unchanged, while a new [a@1, c@5] is changed because c has no entry. Null
        /// lists, a different count, a null id in the new list or a differing timestamp all count
        /// as changes.
        /// </summary>
        private static bool SpaceListHasChanged(List<BackendFileInfo> existingList, List<BackendFileInfo> newList)
        {
            if (existingList == null || newList == null)
            {
                return true; // Can't compare, assume changed
            }

            if (existingList.Count != newList.Count)
            {
                return true;
            }

            // Build a dictionary for quick lookup of timestamps from the existing list
            var existingMap = new Dictionary<string, string>(existingList.Count);
            foreach (var item in existingList)
            {
                // Existing items without an id are left out of the map, so they can never be
                // matched.
                if (item.id != null)
                {
                    existingMap[item.id] = item.lastModified;
                }
            }

            foreach (var newItem in newList)
            {
                if (newItem.id == null || !existingMap.TryGetValue(newItem.id, out var oldTimestamp))
                {
                    return true; // Item removed or added
                }

                if (newItem.lastModified != oldTimestamp)
                {
                    return true; // Item modified
                }
            }

            return false; // No changes detected
        }

        private void RequestReloadOfSpaceList(bool forced)
        {
            Debug.Log("RequestReloadOfSpaceList. Forced: " + forced);
            // Returns before changing anything while logged out, so neither the request number nor
            // the availability moves.
            if (_userState.UserLoginState.Value < SynergyUserState.LoginState.LoggedInAndConfirmedWorkspace)
            {
                Debug.Log("Cannot reload space list while logged out!");
                return;
            }
            if ((_spaceListState.SpaceAvailable == Availability.NotAvailable ||
                _spaceListState.SpaceAvailable == Availability.Error) || forced)
            {
                int wsCounter = _numberOfWorkSpaces;
                int spaceCounter = ++_spaceRequestCounter;
                // Busy is set before fetching, so a lazy or additive fallback request made
                // meanwhile will not start a second fetch.
                _spaceListState.SpaceAvailable.Set(Availability.Busy);
                _contentSpaceManager.ListAllContentSpaces((List<BackendFileInfo> newList) =>
                {
                    SynergyStateManager.CallbackAsOne(() =>
                    {
                        Debug.Log("Got new spacelist " + newList.Count + " wsC " + wsCounter + " " + _numberOfWorkSpaces + " , "+ spaceCounter + " " + _spaceRequestCounter);
                        if (wsCounter == _numberOfWorkSpaces && spaceCounter == _spaceRequestCounter)
                        {
                            _spaceListState.SpaceList.Set(newList);
                            _spaceListState.SpaceAvailable.Set(Availability.Valid);
                        }
                        else if (spaceCounter == _spaceRequestCounter)
                        {
                            Debug.Log("[PrefetchManager] Space list request made for another user or workspace; clearing state.");
                            _spaceListState.SpaceList.Set(new List<BackendFileInfo>());
                            _spaceListState.SpaceAvailable.Set(Availability.NotAvailable);
                        }
                        else
                        {
                            Debug.Log("[PrefetchManager] Ignoring space list result since a new request has been made");
                        }
                    });
                }, true, (errorMsg) =>
                {
                    Debug.Log("[PrefetchManager] Space list request error: " + errorMsg);
                    // Errors follow the same rule as rooms: only the latest request sets Error
                    // with an empty list.
                    if (spaceCounter == _spaceRequestCounter)
                    {
                        SynergyStateManager.CallbackAsOne(() =>
                        {
                            _spaceListState.SpaceList.Set(new List<BackendFileInfo>());
                            _spaceListState.SpaceAvailable.Set(Availability.Error);
                        });
                    }
                });
            }
        }

        #region space list requests for file basied spaces

        /// <summary>
        /// A successful deletion reloads the space list through the state's callback handler, which
        /// Init set to this object; a failure sets DeletionError on LatestSpaceListError.
        /// </summary>
        void SpaceListState.ICallbackHandler.DeleteSpaceEntry(BackendFileInfo indexFile)
        {
            _contentSpaceManager.DeleteContentSpace(indexFile, () =>
            {
                // Reload space list after successful changes
                _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
            },
            (SynergyHttpError error) =>
            {
                _spaceListState.LatestSpaceListError.Set(SpaceListState.SpaceListError.DeletionError, true);
            });
        }

        void SpaceListState.ICallbackHandler.RenameSpaceEntry(BackendFileInfo indexFile, string newSpaceName)
        {
            // Rename triggers no reload or error reporting from here.
            _contentSpaceManager.RenameContentSpaceFile(indexFile, newSpaceName);
        }

        void SpaceListState.ICallbackHandler.SetFeaturedSpaceEntry(BackendFileInfo indexFile, bool favorite, Action<bool> onDone)
        {
            // onDone reports true after the analytics event and reload request, and false after
            // the featuring error is recorded; it may be null.
            _contentSpaceManager.SetSpaceAsFavorite(indexFile, favorite, () =>
            {
                new BelvoTo.InternalBackend.Analytics.CustomAnalyticsEvent(favorite ? "AddedFeaturedSpace" : "RemovedFeaturedSpace", new Dictionary<string, object>()
                    {
                        { "Space", indexFile.GetDisplayTitle() },
                    });
                _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
                onDone?.Invoke(true);
            },
            (SynergyHttpError error) =>
            {
                _spaceListState.LatestSpaceListError.Set(SpaceListState.SpaceListError.FeaturingError, true);
                onDone?.Invoke(false);
            });
        }

        void SpaceListState.ICallbackHandler.DuplicateSpaceEntry(BackendFileInfo indexFile, string newCopyName)
        {
            // The copied space's info is not used. Success only triggers a forced reload, and
            // failure logs the error and sets DuplicateError.
            ContentSpaceManager.Instance.CopyContentSpaceFile(indexFile, newCopyName,
                (BackendFileInfo copiedSpaceInfo) =>
                {
                    _spaceListState.CallbackHandler.UserRequestReloadOfSpaceList();
                },
                (SynergyHttpError error) =>
                {
                    Debug.LogError(error);
                    _spaceListState.LatestSpaceListError.Set(SpaceListState.SpaceListError.DuplicateError, true);
                });
        }
        #endregion
    }
}
