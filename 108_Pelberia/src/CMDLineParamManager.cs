/*
 * Turns launch URLs into launch arguments and drives the app into the requested workspace and
 * space. There are three URL forms. An LMS prefix carries an AES-encrypted, tab-separated payload.
 * An auto-test prefix carries pipe-separated fields. A deep link has query parameters that a
 * backend lookup may replace. LaunchCommandLineFlow and LaunchDeepLinkFlow first decode the URL,
 * then call LaunchIntoWorkspace and then LaunchIntoSpace, stopping at the first false. Each step
 * waits on values of the shared user, session and LMS state singletons before it moves on.
 * Failures go through AbortLauncher or BadURL, which keep one error popup open, reset the
 * autolaunch state and log the user out.
 */
using Pelberia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.TestRunner;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.Networking;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.PermissionSystem;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Multiplayer;
using BelvoTo.Synergy.Shared.DeepLink;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

public class CMDLineParamManager : MonoBehaviour
{
    /// <summary>
    /// Minimum number of tab-separated fields the decrypted payload must have: username, password,
    /// workspace id and space id at indexes 0 to 3. Any further fields are ignored.
    /// </summary>
    private static int _fixedIndexLenght = 4;
    private static int _usernameIndex = 0;
    private static int _passwordIndex = 1;
    private static int _workspaceIndex = 2;
    private static int _spaceIndex = 3;
    /// <summary>
    /// Separates the fields of the decrypted LMS payload.
    /// </summary>
    private static char _urlParameterSplitChar = '\t';
    /// <summary>
    /// Base64 text of the AES key bytes, decoded again on every call to DecodeCommandLineArgs.
    /// </summary>
    private static string _key = "BASE64_AES_KEY_PLACEHOLDER";
    /// <summary>
    /// Deep links whose lowercased "type" key has exactly this value are treated as generic codes
    /// and do not launch. The value comparison is case-sensitive.
    /// </summary>
    private static string _markerType = "Marker";
    /// <summary>
    /// Auto-test URLs are split on this character. Index 0 is skipped and holds whatever precedes
    /// the first pipe, so "x|user|pass|ws|test|out" fills the five indexes below.
    /// </summary>
    private static char _autoTestSplitChar = '|';
    private static int _atUsernameIndex = 1;
    private static int _atPasswordIndex = 2;
    private static int _atWorkspaceIndex = 3;
    private static int _atTestIdIndex = 4;
    private static int _atOutputFolderIndex = 5;

    /// <summary>
    /// Written by DecodeAutoTestArgs and read only at the end of AutoTestLauncher.
    /// </summary>
    private string _autotestId;
    private string _autoTestOutputFolder;

    /// <summary>
    /// Compared against the incoming prefix in LaunchCommandLineFlow. Both stay empty until
    /// SetPrefix is called, so it must run before a command-line launch.
    /// </summary>
    private string _lmsPrefix = "";
    private string _autoTestPrefix = "";

    /// <summary>
    /// Re-fetched at the start of each flow and in LaunchIntoWorkspace and LaunchIntoSpace, because
    /// those public methods can also be called on their own.
    /// </summary>
    private SynergyUserState _userState;
    private SynergySessionState _sessionState;
    private LmsStateHolder _lmsState;

    /// <summary>
    /// _url is reported in the failure analytics events. _prefix is inserted as-is into the regex
    /// built by ExtractPayload, so any regex metacharacters in it keep their regex meaning.
    /// </summary>
    private string _url;
    private string _prefix;

    /// <summary>
    /// Assigned in the Unity inspector and used only by the auto-test path.
    /// </summary>
    [SerializeField] private AutoTestUIManager _autoTestManager;

    /// <summary>
    /// Kept so that each new error popup closes the previous one before it opens.
    /// </summary>
    private SynergyPopup _errorPopup;

    public void SetPrefix(string lms, string auto)
    {
        _lmsPrefix = lms;
        _autoTestPrefix = auto;
    }

    /// <summary>
    /// The two prefix checks are independent, so if both stored prefixes are equal (for example
    /// both empty), both branches run for the same URL. The LMS branch stops at the first failed
    /// step. The auto-test branch starts AutoTestLauncher, which is async void and is not awaited,
    /// so this Task completes before the test sequence does.
    /// </summary>
    public async Task LaunchCommandLineFlow(string url, string prefix)
    {
        _url = url;
        _prefix = prefix;
        // The states are fetched before decoding because BadURL, and a Decrypt call that hits a
        // bad length, use _userState.
        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);
        if (prefix == _lmsPrefix)
        {
            new CustomAnalyticsEvent("ScormAutoStart-Launched", new Dictionary<string, object>());
            LaunchArguments arguments = DecodeCommandLineArgs(url);
            if (arguments == null)
            {
                BadURL();
                return;
            }

            if (!await LaunchIntoWorkspace(arguments))
            {
                return;
            }

            if (!await LaunchIntoSpace(arguments))
            {
                return;
            }
        }

        if (prefix == _autoTestPrefix)
        {
            LaunchArguments arguments = DecodeAutoTestArgs(url);
            AutoTestLauncher(arguments);
        }
    }

    /// <summary>
    /// Sets the prefix to empty, so ExtractPayload's regex becomes just the character class. It
    /// then matches the first run of base64url characters in the payload value.
    /// </summary>
    public async Task LaunchDeepLinkFlow(string url)
    {
        _url = url;
        _prefix = "";
        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);
        new CustomAnalyticsEvent("QrCode-Launched", new Dictionary<string, object>());
        // Passing true makes the backend lookup wait for a valid app version and show the
        // loading-from-LMS flow state.
        LaunchArguments arguments = await DecodeDeepLinkArgs(url, true);
        if (arguments == null)
        {
            BadURL();
            return;
        }

        // Marker links stop here after a successful decode, without touching workspace or space.
        if (arguments.GenericCode) return;
        if (!await LaunchIntoWorkspace(arguments)) return;
        if (!await LaunchIntoSpace(arguments)) return;
        Debug.Log("[Training Launcher] DeepLink flow launched");
    }

    /// <summary>
    /// Extracts the text after the prefix, decrypts it and splits it on tabs. Two optional base64
    /// sections are then read from the whole cmd string. Returns null on no payload match, on fewer
    /// than four fields, or on a malformed optional section. A failed decryption yields four zero
    /// bytes, which decode to one field and so also return null here.
    /// </summary>
    public LaunchArguments DecodeCommandLineArgs(string cmd)
    {
        string inputPayload = ExtractPayload(cmd);
        string decryptedStringPayload = Decrypt(Convert.FromBase64String(_key), inputPayload);
        if (decryptedStringPayload == null) return null;
        string[] args = decryptedStringPayload.Split(_urlParameterSplitChar);
        if (args.Length < _fixedIndexLenght) return null;
        LaunchArguments arguments = new LaunchArguments()
        {
            Username = args[_usernameIndex],
            Password = args[_passwordIndex],
            WorkspaceId = args[_workspaceIndex],
            SpaceId = args[_spaceIndex]
        };

        // These read key=value parts of the raw cmd string, not the decrypted payload, so
        // scormPackage= and trainingInfo= sit in clear text beside the encrypted part.
        if (!DecodeScormPackageInfo(cmd, out arguments.ScormPackageInfo)) return null;
        if (!DecodeTrainingInfo(cmd, out arguments.TrainingInfo)) return null;
        return arguments;
    }

    /// <summary>
    /// Needs at least six pipe-separated fields; with fewer, the indexing throws. SpaceId is left
    /// unset, and the test id and output folder go into fields instead of the returned arguments.
    /// </summary>
    private LaunchArguments DecodeAutoTestArgs(string cmd)
    {
        var inputString = cmd.Split(_autoTestSplitChar);
        LaunchArguments arguments = new LaunchArguments();
        arguments.Username = inputString[_atUsernameIndex];
        arguments.Password = inputString[_atPasswordIndex];
        arguments.WorkspaceId = inputString[_atWorkspaceIndex];
        _autotestId = inputString[_atTestIdIndex];
        _autoTestOutputFolder = inputString[_atOutputFolderIndex];
        return arguments;
    }

    public async Task<LaunchArguments> DecodeDeepLinkArgs(string link, bool isAutoLaunch = false)
    {
        Uri uri;
        try
        {
            // Relative or malformed links make the Uri constructor throw. That is logged and
            // turned into a null result, which the caller reports as a bad URL.
            uri = new Uri(link);
        }
        catch (Exception e)
        {
            Debug.LogError("[Training Launcher] Could not parse URL: " + link);
            Debug.LogException(e);
            return null;
        }

        // parse the URL parameters
        string query = uri.Query.TrimStart('?');
        // Keys come back lowercased, so "Id" or "WorkspaceId" in the link match the lowercase
        // lookups below.
        Dictionary<string, string> paramsDict = ParseStringArguments(query);

        // check for id parameter and invoke fetchLaunchArgumentsFromBackend if it exists
        if (paramsDict.TryGetValue("id", out string id))
        {
            // The lookup returns null on any failure, and then the link's own query parameters are
            // used unchanged.
            var fetchedArgs = await FetchLaunchArgumentsFromBackend(id, isAutoLaunch);
            // replace the paramsDict with the fetched parameters if they're not null (if null, use the current paramsDict)
            paramsDict = fetchedArgs ?? paramsDict;
        }

        // decode the payload and add it to the launch arguments
        var arguments = new LaunchArguments();
        if (paramsDict.TryGetValue("payload", out string payload))
        {
            // The payload is decoded with the current _prefix. If decoding returns null, the empty
            // arguments object is kept so plain query parameters can still fill it.
            arguments = DecodeCommandLineArgs(payload) ?? arguments;
        }

        // add the other parameters to the launch arguments
        if (paramsDict.TryGetValue("workspaceid", out string workspaceId)) arguments.WorkspaceId = workspaceId;
        // Explicit workspaceid, spaceid and sid parameters override whatever the decrypted payload
        // supplied.
        if (paramsDict.TryGetValue("spaceid", out string spaceId)) arguments.SpaceId = spaceId;
        if (paramsDict.TryGetValue("sid", out string sid)) arguments.DeepLinkMultiuserSessionId = sid;

        // Type=Marker
        paramsDict.TryGetValue("type", out string type);
        // This check comes before the required-id check, so a Marker link succeeds even without
        // workspace and space ids.
        if (type == _markerType)
        {
            arguments.GenericCode = true;
            return arguments;
        }

        // check if required parameters are present in the URL
        if (string.IsNullOrEmpty(arguments.SpaceId) || string.IsNullOrEmpty(arguments.WorkspaceId))
        {
            Debug.LogError("[Training Launcher] WorkspaceId or SpaceId is not present in the URL");
            return null;
        }

        return arguments;
    }

    /// <summary>
    /// Returns the backend's stored parameters as a lowercase-keyed dictionary, or null on timeout,
    /// HTTP or parse failure. During auto-launch it also sets the flow state, and the finally block
    /// puts it back to Idle on every exit path.
    /// </summary>
    private async Task<Dictionary<string, string>> FetchLaunchArgumentsFromBackend(string backendId, bool isAutoLaunch)
    {
        try
        {
            Debug.Log("[Training Launcher] Fetching launch arguments from backend");

            if (isAutoLaunch)
            {
                if (_userState == null)
                {
                    _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
                }

                // Marks the UI as loading a training from an LMS while the version check and
                // request run.
                _userState.UserFlowState.Set(SynergyUserState.FlowState.LoadingTrainingFromLms);

                // This method will only return once the app has gotten the updated settings from the backend
                await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value >= SynergyUserState.LoginState.HasValidVersion);

                // close the app if there is no connection to the backend
                if (_userState.UserLoginState.Value < SynergyUserState.LoginState.HasValidVersion)
                {
                    Debug.LogWarning("[Training Launcher] Timed out waiting for good app version");
                    return null;
                }
            }

            using HttpClient client = SXRHTTP.NewHttpClientWithTimeout();
            // Requests the parameters stored under the link's id. The JSON body must be a string
            // map with an "urlParameters" entry in query-string form.
            HttpResponseMessage response = await client.GetAsync(BackendEnvironmentSetup.GetStorageUrl($"/api/v3/settings/qr-launch-parameters/{backendId}"));
            Dictionary<string, string> responseDict = JsonHelper.FromJson<Dictionary<string, string>>(await USBackendTools.UnpackResponseString(response));
            if (!responseDict.TryGetValue("urlParameters", out string urlParameters))
            {
                // Thrown into this method's own catch, which logs it and returns null.
                throw new Exception("Missing 'urlParameters' in response");
            }

            Debug.Log("[Training Launcher] Got URL parameters from backend: " + urlParameters);
            return ParseStringArguments(urlParameters);
        }
        catch (Exception e)
        {
            Debug.LogError("[Training Launcher] Could not fetch launch arguments from backend: " + e.Message);
            Debug.LogException(e);
            return null;
        }
        finally
        {
            if (isAutoLaunch)
            {
                _userState.UserFlowState.Set(SynergyUserState.FlowState.Idle);
            }
        }
    }

    /// <summary>
    /// A missing or empty scormPackage section is not an error: the method returns true and leaves
    /// the info at its default. The section is standard base64 of UTF-8 text holding
    /// &amp;-separated key=value pairs. For example, "spaceVersion=3&amp;packageId=abc" gives
    /// SpaceVersion "3", PackageId "abc" and null for the rest.
    /// </summary>
    private bool DecodeScormPackageInfo(string cmd, out ScormPackageInfo scormPackageInfo)
    {
        scormPackageInfo = default;
        string input = ExtractString("scormPackage", cmd);
        if (string.IsNullOrEmpty(input))
        {
            return true;
        }

        // A trailing '/' is not a base64 character and would make FromBase64String throw.
        input = input.TrimEnd('/');

        try
        {
            var scormPackageJson = Encoding.UTF8.GetString(Convert.FromBase64String(input));
            scormPackageInfo.SpaceVersion = ExtractString("spaceVersion", scormPackageJson);
            scormPackageInfo.PackageId = ExtractString("packageId", scormPackageJson);
            scormPackageInfo.PackageVersion = ExtractString("packageVersion", scormPackageJson);
            scormPackageInfo.LmsHost = ExtractString("lmsHost", scormPackageJson);
            scormPackageInfo.LearnerId = ExtractString("learnerId", scormPackageJson);
            scormPackageInfo.LearnerName = ExtractString("learnerName", scormPackageJson);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Could not decode scorm package from base64 string: " + input);
            return false;
        }
    }

    /// <summary>
    /// Leaves trainingInfo null when the section is absent. When present, it is decoded like the
    /// SCORM section. ShowCompletedPopup falls back to true when its key is missing or is not a
    /// valid boolean.
    /// </summary>
    private bool DecodeTrainingInfo(string cmd, out TrainingInfo trainingInfo)
    {
        trainingInfo = null;

        string input = ExtractString("trainingInfo", cmd);
        if (string.IsNullOrEmpty(input))
        {
            return true;
        }

        input = input.TrimEnd('/');

        try
        {
            var trainingInfoJson = Encoding.UTF8.GetString(Convert.FromBase64String(input));
            trainingInfo = new TrainingInfo
            {
                TargetSpaceId = ExtractString("targetSpaceId", trainingInfoJson),
                ShowCompletedPopup = ExtractBool("showCompletedPopup", trainingInfoJson, true),
                MultiuserTrainingId = ExtractString("multiuserTrainingId", trainingInfoJson)
            };
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogError("Could not decode training info from base64 string: " + input);
            return false;
        }

    }

    /// <summary>
    /// Returns the first run of base64url characters (letters, digits, '_' and '-') that follows
    /// the prefix. With prefix "run:", the input "run:Ab_-9x&amp;k=v" gives "Ab_-9x". No match
    /// returns null, and Decrypt then passes the null on.
    /// </summary>
    private string ExtractPayload(string input)
    {
        var payloadMatch = Regex.Match(input, _prefix + "([A-Za-z0-9_-]+)");
        if (!payloadMatch.Success) return null;
        return payloadMatch.Groups[1].Value;
    }

    /// <summary>
    /// Captures everything after "key=" up to the next '&amp;' or the end, from the first match.
    /// "key=" with nothing after it gives an empty string. The pattern is not anchored, so a longer
    /// name ending in key also matches.
    /// </summary>
    private string ExtractString(string key, string input, string defaultValue = null)
    {
        var payloadMatch = Regex.Match(input, key + "=([^&]*)");
        if (!payloadMatch.Success) return defaultValue;
        return payloadMatch.Groups[1].Value;
    }

    /// <summary>
    /// bool.Parse accepts "true" and "false" in any case. Anything else throws and falls back to
    /// defaultValue, the same as a missing key.
    /// </summary>
    private bool ExtractBool(string key, string input, bool defaultValue)
    {
        try
        {
            var payloadMatch = Regex.Match(input, key + "=([^&]*)");
            return payloadMatch.Success ? bool.Parse(payloadMatch.Groups[1].Value) : defaultValue;
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Splits on '&amp;' and then on '='. Only pieces with exactly one '=' are kept, so a value
    /// with an unescaped '=' is dropped. Keys are unescaped and lowercased, and a repeated key
    /// keeps its last value. An empty string yields an empty dictionary.
    /// </summary>
    private Dictionary<string, string> ParseStringArguments(string urlParameters)
    {
        var parameters = new Dictionary<string, string>();

        // parse the url parameters and add to the dictionary
        foreach (string param in urlParameters.Split('&').ToList())
        {
            var keyValue = param.Split('=');
            if (keyValue.Length == 2)
            {
                string key = UnityWebRequest.UnEscapeURL(keyValue[0]).ToLowerInvariant();
                string value = UnityWebRequest.UnEscapeURL(keyValue[1]);
                parameters[key] = value;
            }
        }

        return parameters;
    }

    /// <summary>
    /// Leaves any live session, logs in if needed and selects the requested workspace. It waits at
    /// each step for the user state to reach the next stage. While it runs, changes to the latest
    /// login error go to CheckIfBadUser, which may abort the launch. Returns false for null
    /// arguments, offline mode or a missing workspace, and true once the app is synced in that
    /// workspace.
    /// </summary>
    public async Task<bool> LaunchIntoWorkspace(LaunchArguments arguments, bool changeAutolaunchState = true)
    {
        Debug.Log("[Training Launcher] Launching into workspace");

        // do not launch if not arguments
        if (arguments == null)
        {
            return false;
        }

        // if in offline mode, do not launch
        if (MonoSingleton<SpecialStateEntryPoint>.Instance.IsOfflineMode())
        {
            return false;
        }

        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);

        // Captures changeAutolaunchState so a login error aborts with the same setting. The same
        // local function is passed to Unsubscribe in the finally block.
        void OnLoginErrorChanged() => CheckIfBadUser(changeAutolaunchState);

        SynergyStateManager.Subscribe(this, OnLoginErrorChanged, _userState.LatestLoginError);

        try
        {
            // if the _userState doesn't have callback handler we are probably not in a state that can be controlled
            // by launch parameters - e.g. offline mode, private mode
            await TaskUtil.WaitForCondition(() => _userState.CallbackHandler != null && _sessionState?.CallbackHandler != null);

            await TaskUtil.WaitForCondition(() => _userState.VersionResponse?.Value != null);

            // An active session is left first, and the wait continues until the connection state
            // actually drops out of InSession.
            if (_userState.ConnectionState?.Value == SynergyUserState.NetworkState.InSession)
            {
                Debug.Log("[Training Launcher] Leaving current session");
                _sessionState.CallbackHandler.LeaveCurrentSpace();
                await TaskUtil.WaitForCondition(() => _userState.ConnectionState.Value != SynergyUserState.NetworkState.InSession);
            }

            // The autolaunch state records whether this launch uses the supplied credentials or
            // the current login.
            if (changeAutolaunchState)
            {
                _userState.AutolaunchState.Set(arguments.HasUsernamePassword ? 
                    SynergyUserState.EAutolaunchState.AutoLaunchingUsingLogin : 
                    SynergyUserState.EAutolaunchState.AutoLaunchingAnonymously);
            }

            // login
            if (arguments.HasUsernamePassword && !arguments.IsLoggedInWithCorrectUser(_userState))
            {
                // Reached only when credentials were given and the current login is not already
                // that user. Anonymous launches rely on the existing login reaching the next
                // stage.
                _userState.UserLoginState.Set(SynergyUserState.LoginState.UserLoginInProgress);
                Debug.Log("[Training Launcher] Logging In");
                _userState.CallbackHandler.IdentityServerLogin(
                    new SynergyUserState.UsernamePasswordLoginInfo
                    {
                        Username = arguments.Username,
                        Password = arguments.Password,
                        StayLoggedIn = false,
                        IsEditLocked = true,
                    });
            }

            // Login states are compared by order, so ApplyingAppSettings or any later state lets
            // this wait finish.
            await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value >= SynergyUserState.LoginState.ApplyingAppSettings);
            Debug.Log("[Training Launcher] Logged in");

            if (changeAutolaunchState)
            {
                _userState.AutolaunchState.Set(SynergyUserState.EAutolaunchState.AutoLaunchingWaitingForConnection);
            }

            // wait for connection
            await TaskUtil.WaitForCondition(() => _userState.ConnectionState.Value == SynergyUserState.NetworkState.LoggedInAndSynched);
            Debug.Log("[Training Launcher] Connected");

            // select workspace
            if (!await CheckIfAlreadyInCorrectWorkspace(arguments))
            {
                // Null means no organization the user belongs to lists this workspace id.
                WorkspaceAccess workspace = GetWorkspaceDetails(arguments);

                if (workspace == null)
                {
                    AbortLauncher("This user does not have the required workspace '" + arguments.WorkspaceId + "'", "You do not have access to the workspace", changeAutolaunchState);
                    return false;
                }

                _userState.CallbackHandler.UserSelectWorkSpace(workspace);
                Debug.Log("[Training Launcher] Workspace selected - " + workspace.WorkspaceDisplayName);
            }

            // Waits for exactly HasAppSettings after the workspace step, then checks the synced
            // connection again before reporting success.
            await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value == SynergyUserState.LoginState.HasAppSettings);

            // wait for connection
            await TaskUtil.WaitForCondition(() => _userState.ConnectionState.Value == SynergyUserState.NetworkState.LoggedInAndSynched);
            Debug.Log("[Training Launcher] Launched into workspace: " + arguments.WorkspaceId);

            return true;
        }
        finally
        {
            // Runs on every exit, including early returns and exceptions, so later login errors no
            // longer trigger aborts from this launch.
            SynergyStateManager.Unsubscribe(this, OnLoginErrorChanged);
        }
    }

    /// <summary>
    /// Joins a live multiuser session whose lobby properties match the LMS or deep-link session id.
    /// Otherwise it looks up the space and starts a new session tagged with those ids. Both paths
    /// report through callbacks, and the method returns once the loading box reaches LoadingFile or
    /// a callback flags failure.
    /// </summary>
    public async Task<bool> LaunchIntoSpace(LaunchArguments arguments, bool changeAutolaunchState = true)
    {
        Debug.Log("[Training Launcher] Launching into space");

        // do not launch if not arguments
        if (arguments == null)
        {
            return false;
        }

        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
        _lmsState = await SynergyStateManager.GetSingletonAsync<LmsStateHolder>(this);

        // if in offline mode, do not launch
        if (MonoSingleton<SpecialStateEntryPoint>.Instance.IsOfflineMode())
        {
            return false;
        }

        // Set from the join and listing callbacks so the final wait can end on failure as well as
        // on loading.
        bool didFailLoadingSpace = false;

        // --------------------------------------
        // MULTIPLAYER JOIN AND HANDLE MULTIUSER
        // --------------------------------------

        bool didJoinSession = false;
        // Either id, when non-empty, triggers a search for a live session to join.
        string lmsMultiuserSessionId = arguments.TrainingInfo?.MultiuserTrainingId;
        string deepLinkMultiuserSessionId = arguments.DeepLinkMultiuserSessionId;

        if (!string.IsNullOrEmpty(lmsMultiuserSessionId) || !string.IsNullOrEmpty(deepLinkMultiuserSessionId))
        {
            Debug.Log("[Training Launcher] Multiuser training - searching for existing session");
            var matchMaker = CommonSetupScript.StaticReference.MatchMaker;

            // Waits until the matchmaker has received a room list, so the search below sees
            // current sessions.
            await TaskUtil.WaitForCondition(() => matchMaker.DidUpdateSessions);
            RoomEntry? session =
                GetMultiuserTrainingSession(matchMaker.GetLatestRoomList().ToList(), lmsMultiuserSessionId, deepLinkMultiuserSessionId);

            // join existing multiplayer session
            if (session.HasValue)
            {
                Debug.Log("[Training Launcher] Multiuser training - found live session to join");
                didJoinSession = true;
                _lmsState.ScormPackageInfo.Set(arguments.ScormPackageInfo, false);
                _lmsState.TrainingInfo.Set(arguments.TrainingInfo, false);
                RoomEntry found = session.Value;

                // An empty string stands in for a missing LMS id. The failure callback flags the
                // launch as failed and aborts it.
                _sessionState.CallbackHandler.JoinLiveContentSpaceSession(found.Name, found.MaxPlayers,
                    found.CurrentPlayers, found.Refreshed, lmsMultiuserSessionId ?? "",
                    found.LobbyProperties, () =>
                    {
                        didFailLoadingSpace = true;
                        AbortLauncher("Failed to join training session", "Failed to join training - please try again later", changeAutolaunchState);
                        return;
                    });
            }

            // With no match, control falls through to the creation path below.
            if (!didJoinSession)
            {
                Debug.Log("[Training Launcher] Multiuser training - creating new session");
            }
        }

        if (!didJoinSession)
        {
            Debug.Log("[Training Launcher] Creating new session");
            // Runs asynchronously. Each failure branch sets didFailLoadingSpace before aborting so
            // the wait after this block can end.
            MonoSingleton<ContentSpaceManager>.Instance.ListAllContentSpaces(contentSaves =>
            {
                if (contentSaves.All(save => save.id != arguments.SpaceId))
                {
                    didFailLoadingSpace = true;
                    AbortLauncher("The space '" + arguments.SpaceId + "' does not exist - Id ", "Space was deleted", changeAutolaunchState);
                    return;
                }

                var save = contentSaves.FirstOrDefault(save => save.id == arguments.SpaceId);
                if (save == null)
                {
                    didFailLoadingSpace = true;
                    AbortLauncher("Could not create training session", "Could not create training session", changeAutolaunchState);
                    return;
                }

                // Only users with author permission or higher may launch spaces whose tags lack
                // the workspace training marker. Everyone else is aborted.
                bool isTraining = save.tags.Contains("|sxr|workspacetraining");

                // trainees can only join training spaces from LMS
                if (!PermissionManager.AuthorOrHigher() && !isTraining)
                {
                    didFailLoadingSpace = true;
                    AbortLauncher("Trainee trying to launch non training space", "Space is not marked as training space in the MeltaTro web manager", changeAutolaunchState);
                    return;
                }

                _lmsState.ScormPackageInfo.Set(arguments.ScormPackageInfo, false);
                _lmsState.TrainingInfo.Set(arguments.TrainingInfo, false);

                // need to create multiplayer session with the correct lmsMultiuserId
                Dictionary<string, string> properties = null;
                // Stores the ids as lobby properties, the same keys GetMultiuserTrainingSession
                // matches, so later launches with the same id can join this session. Both keys can
                // be set at once.
                if (!string.IsNullOrEmpty(lmsMultiuserSessionId))
                {
                    properties = new Dictionary<string, string>() { { "TrainingSpaceMultiuserId", lmsMultiuserSessionId } };
                }

                // need to create multiplayer session with the correct deepLinkMultiuserSessionId
                if (!string.IsNullOrEmpty(deepLinkMultiuserSessionId))
                {
                    properties = properties ?? new Dictionary<string, string>();
                    properties["DeepLinkMultiuserId"] = deepLinkMultiuserSessionId;
                }

                string sessionName = MatchMakerReference.Implementation.UserDisplayName + "'s session";

                _sessionState.CallbackHandler.StartExistingContentSpaceSession(save, sessionName, lmsMultiuserSessionId ?? "", 25, false, properties);
            }, false);
        }

        await TaskUtil.WaitForCondition(() => _userState.UserLoadingBoxState.Value == SynergyUserState.LoadingBoxState.LoadingFile || didFailLoadingSpace);
        if (didFailLoadingSpace)
        {
            return false;
        }

        // The autolaunch state goes back to Idle only on success here. Failure paths reset it
        // inside AbortLauncher.
        if (changeAutolaunchState)
        {
            _userState.AutolaunchState.Set(SynergyUserState.EAutolaunchState.Idle);
        }
        Debug.Log("[Training Launcher] Launched into space: " + arguments.SpaceId);

        return true;
    }

    /// <summary>
    /// Waits until some workspace is selected, then compares its id with the requested one.
    /// </summary>
    private async Task<bool> CheckIfAlreadyInCorrectWorkspace(LaunchArguments arguments)
    {
        await TaskUtil.WaitForCondition(() => _userState.SelectedWorkSpace?.Value != null);
        return _userState.SelectedWorkSpace.Value.WorkspaceId == arguments.WorkspaceId;
    }

    /// <summary>
    /// Always logs in with the given credentials, without checking the current user. It waits for
    /// app settings, selects the workspace, waits for workspace info, changes resolution and then
    /// starts the test sequence. Fixed delays of 5, 5 and 2 seconds separate these steps.
    /// </summary>
    private async void AutoTestLauncher(LaunchArguments arguments)
    {
        _userState.UserLoginState.Set(SynergyUserState.LoginState.UserLoginInProgress);
        Debug.Log("[Auto Test] Logging In");
        _userState?.CallbackHandler?.IdentityServerLogin(
            new SynergyUserState.UsernamePasswordLoginInfo
            {
                Username = arguments.Username,
                Password = arguments.Password,
                StayLoggedIn = false,
                IsEditLocked = true
            });

        await TaskUtil.WaitForCondition(() => _userState.UserLoginState.Value ==
                                              SynergyUserState.LoginState.HasAppSettings);
        Debug.Log("[Auto Test] Has App Settings");

        await Task.Delay(5000);

        // select workspace
        WorkspaceAccess workspace = GetWorkspaceDetails(arguments);

        if (workspace == null)
        {
            AbortLauncher("This user does not have the required workspace - Id " + arguments.WorkspaceId,
                "No workspace access", true);
            return;
        }

        _userState.CallbackHandler.UserSelectWorkSpace(workspace);

        await TaskUtil.WaitForCondition(() =>
            _userState.UserLoginState.Value == SynergyUserState.LoginState.WorkspaceInfoLoaded);

        Debug.Log("[Auto Test] Workspace selected - " + workspace.WorkspaceDisplayName);

        await Task.Delay(5000);
        _autoTestManager.CmdChangeResolution();
        Debug.Log("[Auto Test] Changed resolution");

        await Task.Delay(2000);
        Debug.Log("[Auto Test] Getting ready for sequence");
        _autoTestManager.CmdPlayTestSequence(_autotestId, _autoTestOutputFolder);
    }

    /// <summary>
    /// Records the failure reason and URL as an analytics event and shows the user-facing text
    /// inside a generic error message. Any earlier popup is closed first. It then optionally resets
    /// the autolaunch state and logs the user out. It can be called from login-error handlers and
    /// session callbacks, and only the last popup stays open.
    /// </summary>
    private void AbortLauncher(string failureReason, string userFacing, bool changeAutolaunchState)
    {
        Debug.Log("[Training Launcher] Aborted Launch - " + failureReason);
        new CustomAnalyticsEvent("ScormAutoStart-Failed",
            new Dictionary<string, object>()
            {
                { "ExpectedFailureReason", failureReason },
                { "URL", _url }
            });
        string message = "Please contact your Workspace Admin (Err: " + userFacing + ")";

        var requestPopupSettings = new RequestPopupSettings
        {
            Header = "No access to the training space",
            Message = message,
            MessageType = PopupManager.MessageType.Negative,
            ColorTheme = SynergyPopup.ColorTheme.Dark,
            Buttons = new List<PopupButton>()
            {
                new PopupButton("Ok"),
            }
        };

        if (_errorPopup != null)
        {
            _errorPopup.ClosePopup();
        }

        _errorPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(requestPopupSettings);

        if (changeAutolaunchState)
        {
            _userState.AutolaunchState.Set(SynergyUserState.EAutolaunchState.Idle);
        }

        _userState.CallbackHandler.UserLogout();
    }

    /// <summary>
    /// Works like AbortLauncher with fixed text, but always resets the autolaunch state.
    /// </summary>
    private void BadURL()
    {
        Debug.Log("[Training Launcher] Aborted Launch - bad url");
        new CustomAnalyticsEvent("ScormAutoStart-Failed",
            new Dictionary<string, object>()
            {
                {"ExpectedFailureReason", "Bad URL"},
                {"URL", _url}
            });

        var requestPopupSettings = new RequestPopupSettings
        {
            Header = "Something went wrong",
            Message = "Please contact MeltaTro support",
            MessageType = PopupManager.MessageType.Negative,
            ColorTheme = SynergyPopup.ColorTheme.Dark,
            Buttons = new List<PopupButton>()
            {
                new PopupButton("Ok"),
            }
        };

        if (_errorPopup != null)
        {
            _errorPopup.ClosePopup();
        }

        _errorPopup = MonoSingleton<PopupManager>.Instance.CallRequestPopup(requestPopupSettings);

        _userState.AutolaunchState.Set(SynergyUserState.EAutolaunchState.Idle);
        _userState.CallbackHandler.UserLogout();
    }

    /// <summary>
    /// Maps login errors to aborts with a matching user-facing text. Errors in the last group and
    /// any unlisted value do nothing, so the launch keeps waiting.
    /// </summary>
    private void CheckIfBadUser(bool changeAutolaunchState)
    {
        switch (_userState.LatestLoginError.Value)
        {
            case SynergyUserState.LoginError.Identity_NoAccount:
            case SynergyUserState.LoginError.Identity_WrongPass:
                AbortLauncher(_userState.LatestLoginError.Value.ToString(), "Wrong username or password", changeAutolaunchState);
                break;
            case SynergyUserState.LoginError.Identity_TemporarilyLocked:
                AbortLauncher(_userState.LatestLoginError.Value.ToString(), "User temporarily locked", changeAutolaunchState);
                break;

            case SynergyUserState.LoginError.Network_NotConnected:
                AbortLauncher(_userState.LatestLoginError.Value.ToString(), "Could not reach server", changeAutolaunchState);
                break;
            case SynergyUserState.LoginError.Version_OldVersion:
                AbortLauncher(_userState.LatestLoginError.Value.ToString(), "Newer version of MeltaTro available", changeAutolaunchState);
                break;

            case SynergyUserState.LoginError.Identity_NoInternetToSteam:
            case SynergyUserState.LoginError.Network_NoInternet:
            case SynergyUserState.LoginError.Version_PreloadData:
            case SynergyUserState.LoginError.Login_BackendDisabled:
            case SynergyUserState.LoginError.Identity_NoExtensionAccountData:
                AbortLauncher("Unknown login error", "Unknown login error", changeAutolaunchState);
                break;
            case SynergyUserState.LoginError.NoWorkspaceAccess:
            case SynergyUserState.LoginError.KickedFromWorkspace:
            case SynergyUserState.LoginError.Identity_UsingEncryptedPasswordField:
            case SynergyUserState.LoginError.Identity_DifferentAppForUser:
            default:
                // ignore
                break;
        }
    }
    /// <summary>
    /// Scans every organization's workspace list. If the id appears in several organizations, the
    /// last match is returned; no match returns null.
    /// </summary>
    private WorkspaceAccess GetWorkspaceDetails(LaunchArguments arguments)
    {
        WorkspaceAccess workspace = null;
        foreach (OrganizationAccess orgAccess in _userState.UserOrganizationInfo.Value.UserAccessResponse.organizationAccess) 
        {
            foreach (WorkspaceAccess workspaceAccess in orgAccess.Workspaces) 
            {
                if (workspaceAccess.WorkspaceId == arguments.WorkspaceId) 
                {
                    workspace = workspaceAccess;
                }
            }
        }

        return workspace;
    }

    /// <summary>
    /// Converts base64url to standard base64 by mapping '-' to '+' and '_' to '/', then restores
    /// the padding. A length of 22 gives 22 % 4 = 2, so "==" is added to reach 24. A remainder of 1
    /// is never valid base64, so the bad-URL popup is shown and the exception propagates to the
    /// caller's flow.
    /// </summary>
    private string Decrypt(byte[] pwd, string input)
    {
        if (input == null) return null;
        var withPaddingFix = input.Replace('-', '+').Replace('_', '/');
        switch (withPaddingFix.Length % 4)
        {
            case 2: withPaddingFix += "=="; break;
            case 3: withPaddingFix += "="; break;
            case 1: BadURL(); throw new FormatException("Invalid base64 string length.");
        }

        var dataBytes = Convert.FromBase64String(withPaddingFix);
        var decryptedBytes = DecryptWithAES(dataBytes, pwd);
        return Encoding.UTF8.GetString(decryptedBytes);
    }

    /// <summary>
    /// Takes the first block of data as the IV and decrypts the rest as AES-CBC with PKCS7 padding.
    /// For 48 input bytes, the IV is 16 bytes and the ciphertext 32. The buffer is then trimmed to
    /// the byte count Read reports, because removing the padding makes the plaintext shorter than
    /// the ciphertext.
    /// </summary>
    private byte[] DecryptWithAES(byte[] data, byte[] key)
    {
        using (var aes = Aes.Create())
        {
            try
            {
                aes.Key = key;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                // AES has a 128-bit block, so the IV is 16 bytes.
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);

                using (var decryptor = aes.CreateDecryptor(aes.Key, iv))
                using (var memStream = new System.IO.MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var cryptStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read))
                {
                    byte[] plainBytes = new byte[data.Length - iv.Length];
                    int decryptedByteCount = cryptStream.Read(plainBytes, 0, plainBytes.Length);
                    Array.Resize(ref plainBytes, decryptedByteCount);
                    return plainBytes;
                }
            }
            catch
            {
                // Any failure, such as a bad key size, wrong padding or too little data, returns
                // four zero bytes instead of throwing. DecodeCommandLineArgs rejects these because
                // they form a single field.
                return new byte[4];
            }
        }
    }

    /// <summary>
    /// Returns the first room, in list order, whose lobby properties match the non-empty LMS id or
    /// the non-empty deep-link id. Within a room the LMS id is checked first. Returns null when
    /// both ids are empty or nothing matches.
    /// </summary>
    public static RoomEntry? GetMultiuserTrainingSession(List<RoomEntry> sessions, string lmsTrainingSessionId, string deepLinkMultiuserSessionId)
    {
        foreach (RoomEntry room in sessions)
        {
            if (!string.IsNullOrEmpty(lmsTrainingSessionId) && 
                room.LobbyProperties.TryGetValue("TrainingSpaceMultiuserId", out string sessionId) &&
                lmsTrainingSessionId == sessionId)
            {
                return room;
            }

            if (!string.IsNullOrEmpty(deepLinkMultiuserSessionId) &&
                room.LobbyProperties.TryGetValue("DeepLinkMultiuserId", out string sessionIdDeepLink) &&
                deepLinkMultiuserSessionId == sessionIdDeepLink)
            {
                return room;
            }
        }

        return null;
    }

    public class LaunchArguments
    {
        public string Username;
        public string Password;
        public string WorkspaceId;
        public string SpaceId;
        public string DeepLinkMultiuserSessionId;
        public ScormPackageInfo ScormPackageInfo;
        public TrainingInfo TrainingInfo;
        /// <summary>
        /// True only for deep links whose type is Marker. Such links are decoded but not launched.
        /// </summary>
        public bool GenericCode;

        /// <summary>
        /// Both values must contain a non-whitespace character; a whitespace-only username or
        /// password counts as missing.
        /// </summary>
        public bool HasUsernamePassword => !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password);

        public bool IsLoggedInWithCorrectUser(SynergyUserState userState)
        {
            // With no credentials there is no user to match, so this returns true. Otherwise it
            // needs the login to have reached ApplyingAppSettings and the login name to equal
            // Username exactly, including case.
            return !HasUsernamePassword || (userState.UserLoginState.Value >= SynergyUserState.LoginState.ApplyingAppSettings && userState.UserLoginName.Value == Username);
        }
    }
}
