using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;
using BelvoTo.UnityUtil;
using Newtonsoft.Json.Linq;
using Pelberia.Common;
using Pelberia.Common.UserManagement;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace Pelberia.UnityScripts.Tests
{
    /// <summary>
    /// A browser's list filled from the workspace's files on the backend stand-in, through the
    /// scripts that do it in the app: the prefetch of the space list, a space provider and the
    /// browser frame with its tiles.
    /// </summary>
    public class BrowserTests
    {
        /// <summary>
        /// The frame is laid out once before any listing, then again whenever the provider's
        /// entries change, and again after each sort change.
        /// </summary>
        [Fact]
        public async Task TheNewSpaceBrowserListsTheWorkspacesSpacesFromTheBackendSortsSearchesAndLaunchesOne()
        {
            // Both states are published before the version check and unpublished in the finally
            // block, so later tests see no leftover state.
            var backend = XrBackend.Start();
            var endpoints = new BackendEnvironmentSetup.EndpointsState();
            endpoints.Publish();
            var userState = new SynergyUserState();
            userState.Publish(true);
            // Every game object made here, including the singletons' objects, goes into this list
            // so the finally block can destroy them even after a failed assert.
            var roots = new List<GameObject>();
            try
            {
                // The check runs first with callbacks that drop the response and return false on
                // an error. The sign-in below reads the identity server address, client id and
                // secret from BackendEnvironmentSetup.
                await new VersionChecker(userState).VersionCheck(_ => { }, _ => false);
                var token = await SignIn("trainer@xr.example", "Trainer-2025");
                var contentSystem = ContentSystemManager.Instance;
                // The content system gets a delegate that hands back the same token on every call.
                contentSystem.InitReferences(_ => Task.FromResult(token));
                contentSystem.StorageManager.SetWorkspace("ws-assembly");
                var spaceManager = ContentSpaceManager.Instance;
                roots.Add(contentSystem.gameObject);
                roots.Add(spaceManager.gameObject);
                var prefetch = new GameObject("PrefetchManager").AddComponent<PrefetchManager>();
                roots.Add(prefetch.gameObject);
                prefetch.Init(spaceManager);
                // This is the state manager's single SpaceListState, the same instance the
                // prefetch fills and the provider reads.
                var spaceList = Synergy.StateManager.SynergyStateManager.GetSingleton<SpaceListState>();

                var frame = new GameObject("BrowserFrame", typeof(RectTransform)).AddComponent<GenericBrowserFrame>();
                roots.Add(frame.gameObject);
                frame.Init();
                NewSpaceDataEntry launched = null;
                // The tile prefab is built inactive with reflected fields. The launch callback
                // keeps the launched entry. Only files tagged ContentSpace are taken, and no tag
                // is excluded here.
                var provider = new NewSpaceProvider(TilePrefab(roots), spaceList, (entry, _) => launched = entry, null,
                    new List<string> { "ContentSpace" }, new List<string>());
                // The headline gets a fixed 400 by 40 size.
                var headline = new HeadlineProvider("New space", HeadlinePrefab(roots), new Vector2(400, 40));
                // Providers are added in order, headline first, so the headline's text is always
                // the first entry of Texts.
                void Layout()
                {
                    frame.BeginLayout();
                    frame.AddProvider(headline);
                    frame.AddProvider(provider);
                    frame.EndLayout();
                }
                provider.OnEntriesUpdated += Layout;
                // Name sort with true gives ascending order: "Pump hall" before "Training bay".
                frame.State.CallbackHandler.SetSortMode(ThumbnailSortMode.Name, true);
                Layout();
                // With no entries, the frame has no tiles at all, not even the headline.
                Assert.Empty(frame.Tiles);

                // Signed in with the workspace confirmed, the prefetch lists the workspace's spaces
                // (in a frame, as in the app, so its requests answer on the player loop).
                frame.StartCoroutine(InFrame(() => userState.UserLoginState.Set(SynergyUserState.LoginState.LoggedInAndConfirmedWorkspace)));
                // The player loop is run until the list turns Valid, for at most 20 seconds.
                Assert.True(PlayerLoop.Run(() => spaceList.RoomAvailable.Value == Availability.Valid, 20f));
                Assert.Equal(new[] { "New space", "Pump hall", "Training bay" }, Texts(frame));

                // The same sort mode toggles to descending: "Training bay" now comes before "Pump
                // hall".
                frame.State.CallbackHandler.SetOrToggleSortMode(ThumbnailSortMode.Name, true);
                Layout();
                Assert.Equal(new[] { "New space", "Training bay", "Pump hall" }, Texts(frame));

                // A search keeps the matching tiles; with none left the headline goes too.
                frame.State.CallbackHandler.SetSearchString("Bay");
                // The search matches "bay" regardless of case. The matched part is wrapped in a
                // yellow mark tag and keeps its lowercase spelling.
                Assert.Equal(new[] { "New space", "Training <mark=#ffff00ff>bay</mark>" }, Texts(frame));
                frame.State.CallbackHandler.SetSearchString("turbine");
                // Once nothing matches, the headline's tile is gone as well.
                Assert.Empty(frame.Tiles);

                frame.State.CallbackHandler.SetSearchString("");
                // One frame is run after the search is cleared so the tiles are rebuilt before a
                // button is pressed.
                PlayerLoop.RunFrame();
                // Tiles[0] is the headline. In descending order, Tiles[1] is "Training bay", whose
                // file id is checked next.
                frame.Tiles[1].GetComponentInChildren<Button>().onClick.Invoke();
                Assert.Equal("f-space-training-bay", launched.FileInfo.id);
                // The provider is disposed before its tile objects are destroyed in the finally
                // block.
                provider.Dispose();
            }
            finally
            {
                foreach (var root in roots)
                {
                    UnityEngine.Object.DestroyImmediate(root);
                }
                userState.UnPublish();
                endpoints.UnPublish();
            }
        }

        /// <summary>
        /// No backend is used here: the test sets the availability and the list itself.
        /// </summary>
        [Fact]
        public void AFailedListingShowsItsErrorUntilTheNextListingWhoseFilesWithAnExcludedTagStayOut()
        {
            var roots = new List<GameObject>();
            try
            {
                var frame = new GameObject("BrowserFrame", typeof(RectTransform)).AddComponent<GenericBrowserFrame>();
                roots.Add(frame.gameObject);
                var message = Child<TextMeshProUGUI>(frame.gameObject, "NoContent");
                var loading = new GameObject("Loading");
                roots.Add(loading);
                // Both private fields are set by reflection before Init.
                Set(frame, "_noContentText", message);
                Set(frame, "_loadingIndicator", loading);
                frame.Init();
                var spaceList = new SpaceListState();
                // TrainingSpace is excluded, so a file carrying both tags stays out.
                var provider = new NewSpaceProvider(TilePrefab(roots), spaceList, (_, _) => { }, null,
                    new List<string> { "ContentSpace" }, new List<string> { "TrainingSpace" });
                provider.OnEntriesUpdated += () =>
                {
                    frame.BeginLayout();
                    frame.AddProvider(provider);
                    frame.EndLayout();
                };

                // While the list is busy, the loading indicator shows and the message is hidden.
                spaceList.RoomAvailable.Set(Availability.Busy);
                Assert.True(loading.activeSelf);
                Assert.False(message.gameObject.activeSelf);

                // An error hides the loading indicator and shows the fixed failure text.
                spaceList.RoomAvailable.Set(Availability.Error);
                Assert.False(loading.activeSelf);
                Assert.Equal("Failed to get room List", message.text);
                Assert.True(message.gameObject.activeSelf);

                // The list is set before availability turns Valid. s2 carries the excluded tag, so
                // only "Pump hall" remains.
                spaceList.RoomList.Set(new List<BackendFileInfo>
                {
                    new BackendFileInfo { id = "s1", fileName = "Pump hall", tags = new List<string> { "ContentSpace" } },
                    new BackendFileInfo { id = "s2", fileName = "Training bay", tags = new List<string> { "ContentSpace", "TrainingSpace" } },
                });
                spaceList.RoomAvailable.Set(Availability.Valid);
                Assert.Equal(new[] { "Pump hall" }, Texts(frame));
                // The Valid listing hides the earlier error message again.
                Assert.False(message.gameObject.activeSelf);
                provider.Dispose();
            }
            finally
            {
                foreach (var root in roots)
                {
                    UnityEngine.Object.DestroyImmediate(root);
                }
            }
        }

        [Fact]
        public void InTrainingModeTheLiveSessionsListLeavesOutASessionWithoutLobbyProperties()
        {
            var roots = new List<GameObject>();
            var userState = new SynergyUserState();
            userState.Publish(true);
            // The static reference is saved here and restored in the finally block, so other tests
            // keep their setup.
            var staticReference = typeof(Pelberia.Common.Setup.CommonSetupScript).GetProperty("StaticReference");
            var previous = staticReference.GetValue(null);
            try
            {
                // The session list takes the live sessions from the setup's match maker.
                var setupObject = new GameObject("Setup");
                roots.Add(setupObject);
                // The object is inactive when the setup component is added, so Unity does not call
                // that component's Awake.
                setupObject.SetActive(false);
                var setup = setupObject.AddComponent<Pelberia.Common.Setup.PcSetupScript>();
                var matchMaker = new RoomListMatchMaker();
                // The MatchMaker property is set through reflection.
                typeof(Pelberia.Common.Setup.CommonSetupScript).GetProperty("MatchMaker").SetValue(setup, matchMaker);
                staticReference.SetValue(null, setup);
                var sessionPrefab = new GameObject("SessionEntry", typeof(RectTransform));
                roots.Add(sessionPrefab);
                // Training mode is switched on before the provider is made.
                userState.InTrainingMode.Set(true);
                var provider = new SessionProvider((RectTransform)sessionPrefab.transform, new List<NewSpaceProvider>(), new List<ExistingSpaceProvider>(), null, null, null);

                // Of the two sessions, only "Pump drill" has the TrainingSpace lobby property, so
                // the count is 1.
                matchMaker.List(
                    new RoomEntry { Name = "Ann's session", LobbyProperties = new Dictionary<string, string>() },
                    new RoomEntry { Name = "Pump drill", LobbyProperties = new Dictionary<string, string> { { "TrainingSpace", "1" } } });

                Assert.Equal(1, provider.LiveSessionCount);
                provider.Dispose();
            }
            finally
            {
                staticReference.SetValue(null, previous);
                userState.UnPublish();
                foreach (var root in roots)
                {
                    UnityEngine.Object.DestroyImmediate(root);
                }
            }
        }

        /// <summary>A match maker whose list of live sessions the test gives.</summary>
        private class RoomListMatchMaker : BelvoTo.Multiplayer.IMatchMaker
        {
            /// <summary>
            /// These three events have empty accessors, so their subscribers are never called.
            /// </summary>
            public event Action<SynergyUserState.NetworkState, SynergyUserState.NetworkState> ConnectionStateChanged { add { } remove { } }
            public event Action EventJoinRoomSucceeded { add { } remove { } }
            public event Action EventLeftRoom { add { } remove { } }
            /// <summary>
            /// Only this event is ever raised, by List.
            /// </summary>
            public event Action<RoomEntry[]> EventRoomListUpdated;
            /// <summary>
            /// The list starts as an empty array, so GetLatestRoomList never returns null.
            /// </summary>
            private RoomEntry[] _rooms = new RoomEntry[0];
            public SynergyUserState.NetworkState State => SynergyUserState.NetworkState.LoggedInAndSynched;
            public bool DidUpdateSessions => true;
            public string UserDisplayName => "Trainer";
            public IEnumerable<RoomEntry> GetLatestRoomList() => _rooms;

            /// <summary>
            /// The stored list is replaced before the event is raised, so a handler that calls
            /// GetLatestRoomList gets the same rooms.
            /// </summary>
            public void List(params RoomEntry[] rooms)
            {
                _rooms = rooms;
                EventRoomListUpdated?.Invoke(rooms);
            }
        }

        [Fact]
        public async Task TheSingleSignOnPageGivesTheCodeTheProviderSendsBackAndRefusesAUserOfTheIdentityServer()
        {
            XrBackend.Start();
            var endpoints = new BackendEnvironmentSetup.EndpointsState();
            endpoints.Publish();
            var userState = new SynergyUserState();
            userState.Publish(true);
            // The controller singleton's object is destroyed in the finally block.
            var sso = SsoController.Instance;
            try
            {
                await new VersionChecker(userState).VersionCheck(_ => { }, _ => false);
                var results = new List<(SsoController.SsoLoginResultType Event, SsoController.SsoLoginRecord Record)>();
                // Each result event adds its type and record, so the index gives the attempt: 0
                // for the first, 1 for the second.
                sso.OnResult += results.Add;

                sso.StartCoroutine(InFrame(() => sso.ShowBrowser(SsoController.SsoProviderType.Entra, "inspector@xr.example")));
                // The loop is polled until the web view has a URL, for at most 5 seconds.
                Assert.True(PlayerLoop.Run(() => sso.WebView?.Url != null, 5f));
                // The URL must be the authorize address followed by a query string.
                Assert.StartsWith(BackendEnvironmentSetup.GetEntraIdAuthorizeUrl() + "?", sso.WebView.Url);
                await FollowRedirect(sso.WebView);
                // Exactly one result is expected after the first redirect.
                var (result, record) = Assert.Single(results);
                Assert.Equal(SsoController.SsoLoginResultType.Success, result);
                Assert.Null(sso.WebView);

                // The code and the verifier of the challenge it was asked with give the user's tokens.
                var tokenBrowser = new GameObject("SsoAuthBrowser").AddComponent<Synergy.Shared.Helpers.SsoAuthBrowser>();
                // The code and the second item of the record's challenge go out as the verifier.
                // The token address is sent as redirect_uri.
                var tokens = await tokenBrowser.PostAsync("token", new Dictionary<string, string>
                {
                    ["grant_type"] = "authorization_code",
                    ["code"] = record.Code,
                    ["code_verifier"] = record.OathChallenge.Item2,
                    ["redirect_uri"] = BackendEnvironmentSetup.GetEntraIdTokenUrl(),
                }, default);
                // The helper object is destroyed before the assert, so a failure does not leave it
                // behind.
                UnityEngine.Object.DestroyImmediate(tokenBrowser.gameObject);
                // On failure, the response's Result text becomes the assert message.
                Assert.True(tokens.Success, tokens.Result);

                // A user who signs in with a password is sent back without a code.
                sso.StartCoroutine(InFrame(() => sso.ShowBrowser(SsoController.SsoProviderType.Entra, "trainer@xr.example")));
                Assert.True(PlayerLoop.Run(() => sso.WebView?.Url != null, 5f));
                await FollowRedirect(sso.WebView);
                Assert.Equal(SsoController.SsoLoginResultType.Error, results[1].Event);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(sso.gameObject);
                userState.UnPublish();
                endpoints.UnPublish();
            }
        }

        /// <summary>What the browser does with the sign-in page: goes where the provider sends it.</summary>
        private static async Task FollowRedirect(IWebView webView)
        {
            // Automatic redirects are off, so the response's Location header can be read instead
            // of followed.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            var response = await http.GetAsync(webView.Url);
            // Loading the redirect target into the web view is how the controller sees what the
            // provider sent back.
            webView.LoadUrl(response.Headers.Location.ToString());
        }

        /// <summary>The user's token from the identity server, as the app's password sign-in gets it.</summary>
        private static async Task<string> SignIn(string user, string password)
        {
            using var http = new HttpClient();
            var response = await http.PostAsync(BackendEnvironmentSetup.GetIdentityServerUrl().TrimEnd('/') + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Username"] = user,
                ["Password"] = password,
                ["grant_type"] = "password",
                ["scope"] = "openid offline_access",
                ["client_id"] = BackendEnvironmentSetup.GetClientId(),
                ["client_secret"] = BackendEnvironmentSetup.GetClientSecret(),
            }));
            return (string)JObject.Parse(await response.Content.ReadAsStringAsync())["access_token"];
        }

        /// <summary>
        /// Yielding null puts the action off by one frame.
        /// </summary>
        private static IEnumerator InFrame(Action action)
        {
            yield return null;
            action();
        }

        /// <summary>
        /// Each tile's first TMP_Text is read, the headline's title included.
        /// </summary>
        private static string[] Texts(GenericBrowserFrame frame) =>
            frame.Tiles.Select(tile => tile.GetComponentInChildren<TMP_Text>().text).ToArray();

        private static RectTransform TilePrefab(List<GameObject> roots)
        {
            var tile = new GameObject("NewSpaceEntry", typeof(RectTransform));
            roots.Add(tile);
            // The prefab is kept inactive, and its private fields are wired by reflection to new
            // child objects.
            tile.SetActive(false);
            var ui = tile.AddComponent<NewSpaceEntryUI>();
            Set(ui, "_spaceName", Child<TextMeshProUGUI>(tile, "Name"));
            Set(ui, "_description", Child<TextMeshProUGUI>(tile, "Description"));
            Set(ui, "_launchBtn", Child<Button>(tile, "Launch"));
            return (RectTransform)tile.transform;
        }

        private static RectTransform HeadlinePrefab(List<GameObject> roots)
        {
            var headline = new GameObject("Headline", typeof(RectTransform));
            roots.Add(headline);
            headline.SetActive(false);
            // The headline prefab has only a Title text child.
            Child<TextMeshProUGUI>(headline, "Title");
            return (RectTransform)headline.transform;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name, typeof(RectTransform));
            // The child keeps its local position because worldPositionStays is false.
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        private static void Set(object target, string field, object value)
        {
            // Only instance fields that are not public and are declared on the target's own
            // runtime type are found.
            var info = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            info.SetValue(target, value);
        }
    }
}
