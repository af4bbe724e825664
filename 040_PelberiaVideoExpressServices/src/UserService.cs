/*
 * Manages the signed-in user's session. Login goes either through an identity-server
 * authentication service, when an authority URL is configured, or through a legacy
 * username/password POST that returns a token; customer data is then loaded into the shared
 * Credential and Angles. LoadCustomerData picks the source: when the video express client is
 * enabled it first fetches a CustomerConfig, then uses either the legacy table endpoints (customer
 * info, then angles) or the client's GetMe call, depending on UseLegacyAPI. The private steps
 * return an Exception instead of throwing, and the public methods turn it into a LoginResult. A
 * failed load or a logout resets the customer config to the defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Pelberia.Common.Security;
using Pelberia.Session.WebResult;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Mappings;
using Pelberia.VideoExpress.Model.Models;
using CalsaNix;
using CalsaNix.VideoExpress;
using Pelberia.Video.Express.Client;
using Pelberia.Video.Express.Models;

namespace Pelberia.VideoExpress.Services
{
    public class UserService : IUserService
    {
        private readonly IConfigurationService _configurationService;
        private readonly IUserPreferencesService _userPreferencesService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IWebServiceClient _webClient;
        private readonly IVideoExpressApiService _videoExpressApiService;
        /// <summary>
        /// Replaced when customer data loads and reset by GetDefaultCustomerConfig on failure or
        /// logout; UseLegacyAPI and UseLegacyUploads read it directly.
        /// </summary>
        private CustomerConfig _customerConfig;

        /// <summary>
        /// Filled positionally by Log in the order class, method, line, time, user, message.
        /// </summary>
        private readonly string LogTemplate = "{Class}.{Method}[{LineNumber}]@{Time}: User = {User}, Message = {Message}";

        [Obsolete("Remove when switch to Identity Server.")]
        public string Username { get; private set; }

        [Obsolete("Remove setter when switch to Identity Server, read authenticationService.AccessToken.")]
        public string Token { get; private set; }

        private bool UseIdentityServer
        {
            get
            {
                // The URL is read on every access, so identity-server mode follows the current
                // configuration value.
                return !string.IsNullOrEmpty(_configurationService.IdentityServerAuthorityUrl);
            }
        }

        public bool UseLegacyAPI
        {
            get
            {
                return _customerConfig.UseLegacyApi;
            }
        }

        public bool UseLegacyUploads
        {
            get
            {
                return _customerConfig.UseLegacyUploads;
            }
        }

        public IReadOnlyList<AngleModel> Angles { get; private set; } = new List<AngleModel>();

        /// <summary>
        /// One instance for the service's lifetime; the mappers fill it in place instead of
        /// replacing it.
        /// </summary>
        public PelberiaVideoExpressCredential Credential { get; } = new PelberiaVideoExpressCredential();

        public UserService(IConfigurationService configurationService, IUserPreferencesService userPreferencesService, IAuthenticationService authenticationService, IWebServiceClient webClient, IVideoExpressApiService videoExpressApiService)
        {
            CommonContract.RequiresArgumentNotNull(configurationService != null, nameof(configurationService));
            CommonContract.RequiresArgumentNotNull(userPreferencesService != null, nameof(userPreferencesService));
            CommonContract.RequiresArgumentNotNull(authenticationService != null, nameof(authenticationService));
            CommonContract.RequiresArgumentNotNull(webClient != null, nameof(webClient));
            CommonContract.RequiresArgumentNotNull(videoExpressApiService != null, nameof(videoExpressApiService));

            _configurationService = configurationService;
            _userPreferencesService = userPreferencesService;
            _authenticationService = authenticationService;
            _webClient = webClient;
            _videoExpressApiService = videoExpressApiService;

            // Set before any login so the legacy flags can be read right after construction.
            _customerConfig = GetDefaultCustomerConfig();

            if (UseIdentityServer)
            {
                // Only subscribed in identity-server mode, so Token follows access-token changes
                // there and nowhere else.
                _authenticationService.AccessTokenChanged += OnAuthenticationServiceAccessTokenChanged;
            }
        }

        private void OnAuthenticationServiceAccessTokenChanged(object sender, EventArgs e)
        {
            Token = _authenticationService.AccessToken;
        }

        private void Log(LogEventLevel level, string message, Exception exception = null, [CallerMemberName] string method = "", [CallerLineNumber] int lineNumber = 0)
        {
            // UserID shows as "not set" until customer info has been mapped into Credential.
            Serilog.Log.Write(level, exception, LogTemplate, nameof(UserService), method, lineNumber, DateTime.Now, Credential.UserID ?? "not set", message);
        }

        #region Credential

        /// <summary>
        /// Login with username/password from preferences.
        /// </summary>
        public async Task<LoginResult> LoginWithSavedCredentials()
        {
            if (UseIdentityServer)
            {
                // In identity-server mode this check runs before the network check, so an
                // impossible auto-login returns a result with no Error.
                if (!_authenticationService.CanTryAutoLogin)
                {
                    return new LoginResult { Success = false };
                }
                Log(LogEventLevel.Information, $"Logging in with saved credentials ...");
            }

            if (_webClient.IsNetworkAvailable())
            {
                if (UseIdentityServer)
                {
                    // DoLogin does its own network check, then authenticates and loads customer
                    // data.
                    return await DoLogin();
                }
                else
                {
                    // The legacy path reuses the username and token saved by Login(username,
                    // password); no password is read here.
                    string username = _userPreferencesService.UserName;
                    string token = _userPreferencesService.Token;
                    Log(LogEventLevel.Information, $"Logging in with username '{username}' and token.");

                    if (string.IsNullOrWhiteSpace(username))
                    {
                        return new LoginResult { Success = false, Error = new ArgumentNullException(nameof(username)) };
                    }
                    if (string.IsNullOrWhiteSpace(token))
                    {
                        return new LoginResult { Success = false, Error = new ArgumentNullException(nameof(token)) };
                    }

                    // Token must be set before LoadCustomerData because the legacy requests put it
                    // in the query string; both values are cleared again if loading fails.
                    Username = username;
                    Token = token;
                    var exc = await LoadCustomerData();
                    if (exc == null)
                    {
                        Log(LogEventLevel.Information, $"Logged in.");
                        return new LoginResult { Success = true, Error = null };
                    }
                    else
                    {
                        Username = null;
                        Token = null;

                        Log(LogEventLevel.Information, $"Failed to log in.", exc);
                        return new LoginResult { Success = false, Error = exc };
                    }
                }
            }
            else
            {
                Log(LogEventLevel.Information, $"No network.");
                return new LoginResult { Success = false, Error = new Exception("No network") };
            }
        }

        /// <summary>
        /// Login with username/password.
        /// </summary>
        public async Task<LoginResult> Login(string username, string password)
        {
            // A null username stays null after the null-conditional Trim.
            username = username?.Trim();
            Log(LogEventLevel.Information, $"Logging in with username '{username}'.");
            if (_webClient.IsNetworkAvailable())
            {
                Username = username;
                var exc = await DoLogin(username, password);
                if (exc == null)
                {
                    // These are saved as soon as a token is obtained, before customer data loads.
                    _userPreferencesService.Token = Token;
                    _userPreferencesService.UserName = username;

                    exc = await LoadCustomerData();
                    if (exc == null)
                    {
                        Log(LogEventLevel.Information, $"Logged in.");
                        return new LoginResult { Success = true, Error = null };
                    }
                }

                // Reached when either step returned an exception; exc holds the one that failed.
                Log(LogEventLevel.Information, $"Failed to log in.", exc);
                return new LoginResult { Success = false, Error = exc };
            }
            else
            {
                Log(LogEventLevel.Information, $"No network.");
                return new LoginResult { Success = false, Error = new Exception("No network") };
            }
        }

        private async Task<Exception> DoLogin(string username, string password)
        {
            var loginResult = await _webClient.DoPostMethodRequest(_configurationService.MainAPIUrl, "Login", "String", "username", username, "password", password, "site", "editor", "code", "");
            if (loginResult.Success)
            {
                try
                {
                    // A body that fails to parse, or parses to null so that reading Token throws,
                    // comes back as the returned exception.
                    var response = JsonConvert.DeserializeObject<AuthResponse>(loginResult.Response);
                    Token = response.Token;
                    return null;
                }
                catch (Exception ex)
                {
                    return ex;
                }
            }
            else
            {
                // A generic exception is used when the request result carries no exception.
                return loginResult.Error?.Exception ?? new Exception("Login failed");
            }
        }

        /// <summary>
        /// Login with username/password from Identityserver.
        /// </summary>
        public Task<LoginResult> Login()
        {
            Log(LogEventLevel.Information, $"Logging in ...");
            return DoLogin();
        }

        private async Task<LoginResult> DoLogin()
        {
            if (!_webClient.IsNetworkAvailable())
            {
                Log(LogEventLevel.Information, $"No network.");
                return new LoginResult { Success = false, Error = new Exception("No network") };
            }

            try
            {
                // Failures inside this try, including a false result here, are thrown so the one
                // catch can log them and turn them into a LoginResult.
                bool loginSuccess = await _authenticationService.Login(true);
                if (!loginSuccess)
                {
                    throw new Exception($"Authentication Error: {_authenticationService.Error}.");
                }
                // The access token is copied into Token before loading data, since the legacy
                // endpoints send Token in their URLs.
                Token = _authenticationService.AccessToken;
                var exception = await LoadCustomerData();
                if (exception != null)
                    throw exception;
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Information, $"Failed to log in.", ex);
                return new LoginResult { Success = false, Error = ex };
            }

            Log(LogEventLevel.Information, $"Logged in.");
            return new LoginResult { Success = true };
        }

        #region Private methods

        /// <summary>
        /// Gets CustomerConfig, CustomerInfo and Angles.
        /// </summary>
        private async Task<Exception> LoadCustomerData()
        {
            // The config is fetched only when the client is enabled; otherwise the current
            // _customerConfig decides which path is used.
            if (_configurationService.UseVideoExpressClient)
            {
                try
                {
                    var customerConfig = await _videoExpressApiService.GetConfig();
                    _customerConfig = customerConfig;
                }
                catch (Exception ex)
                {
                    // If the config fetch fails, this falls back to the legacy endpoints instead
                    // of failing the login.
                    _customerConfig = new CustomerConfig { UseLegacyApi = true, UseLegacyUploads = true };
                    Log(LogEventLevel.Error, $"Failed to get customer config", ex);
                }
            }

            Exception exResult;
            if (UseLegacyAPI)
            {
                // Angles are fetched only after customer info succeeds, because the request uses
                // Credential.Sports filled by that step.
                exResult = await DoGetCustomerInfo();
                if (exResult == null)
                    exResult = await DoGetAngles();
            }
            else
            {
                exResult = await DoGetCustomerInfoFromClient();
            }

            if(exResult != null)
            {
                // Any failure discards the fetched config and restores the defaults.
                _customerConfig = GetDefaultCustomerConfig();
            }

            return exResult;
        }

        private async Task<Exception> DoGetCustomerInfo()
        {
            string uri = _configurationService.MainAPIUrl;
            uri += "/GetCustomerInfo";
            // The token is URL-encoded because it goes into the query string.
            uri += "?token=" + HttpUtility.UrlEncode(Token);

            var requestResult = await _webClient.DoGetRequest(uri, "SynergyWebResultOfString", true);
            if (requestResult.Success)
            {
                try
                {
                    MDataTable customerData = TableParser.ParseTableResult(requestResult.Response);
                    CredentialMapper.Map(customerData, Credential);

                    // Runs after mapping so Credential.SportID is already filled.
                    SetSport();

                    return null;
                }
                catch (Exception ex)
                {
                    Log(LogEventLevel.Error, $"Failed to parse customer info.", ex);
                    return ex;
                }
            }
            else
            {
                return requestResult.Error?.Exception ?? new Exception("Login failed");
            }
        }

        private void SetSport()
        {
            // Only an unset preference is filled; a sport the user already chose is kept.
            if (_userPreferencesService.Sport == Sport.None)
            {
                // The direct enum cast stores the SportID value even if Sport has no named member
                // for it.
                _userPreferencesService.Sport = (Sport)Credential.SportID;
            }
        }

        private async Task<Exception> DoGetAngles()
        {
            StringBuilder stringBuilder = new StringBuilder(_configurationService.MainAPIUrl);
            stringBuilder.Append("/GetAngles3");
            stringBuilder.Append("?token=" + HttpUtility.UrlEncode(Token));
            // Example: sports with values 1 and 3 produce &strSportTypeIDs=1,3.
            stringBuilder.Append("&strSportTypeIDs=" + string.Join(",", Credential.Sports.Cast<int>()));

            var requestResult = await _webClient.DoGetRequest(stringBuilder.ToString(), "SynergyWebResultOfString", true);
            if (requestResult.Success)
            {
                try
                {
                    MDataTable angleList = TableParser.ParseTableResult(requestResult.Response);
                    // Angles is replaced as a whole, so readers never see a partly filled list.
                    Angles = GenericMapper.Map<AngleModel>(angleList, null);

                    return null;
                }
                catch (Exception ex)
                {
                    Log(LogEventLevel.Error, $"Failed to parse angles.", ex);
                    return ex;
                }
            }
            else
            {
                // The same generic "Login failed" message is used here when no request exception
                // is available.
                return requestResult.Error?.Exception ?? new Exception("Login failed");
            }
        }

        private async Task<Exception> DoGetCustomerInfoFromClient()
        {

            try
            {
                var customerInfo = await _videoExpressApiService.GetMe();

                CredentialMapper.Map(customerInfo, Credential);

                SetSport();

                // Each client angle becomes an AngleModel, with its Id cast to int and its Name
                // copied.
                Angles = customerInfo.Angles.Select(x => new AngleModel { AngleID = (int)x.Id, AngleName = x.Name }).ToList();

                return null;
            }
            catch (Exception ex)
            {
                Log(LogEventLevel.Error, $"Failed to get customer info.", ex);
                return ex;
            }
        }

        #endregion

        /// <summary>
        /// Logout the user
        /// </summary>
        public Task<bool> Logout(bool forceLogout)
        {
            // The config and the camera-angle count are reset in both modes before the
            // mode-specific logout.
            _customerConfig = GetDefaultCustomerConfig();
            _userPreferencesService.TotalCameraAngles = 0;
            if (UseIdentityServer)
            {
                // In identity-server mode the stored UserName and Token preferences are left as
                // they are; the result comes from the authentication service.
                return _authenticationService.Logout(forceLogout);
            }
            else
            {
                // Clearing these makes LoginWithSavedCredentials fail its username check until the
                // next Login.
                _userPreferencesService.UserName = null;
                _userPreferencesService.Token = null;
                return Task.FromResult(true);
            }
        }

        private CustomerConfig GetDefaultCustomerConfig()
        {
            // Both legacy flags are true exactly when the video express client is disabled.
            return new CustomerConfig
            {
                UseLegacyApi = !_configurationService.UseVideoExpressClient,
                UseLegacyUploads = !_configurationService.UseVideoExpressClient,
            };
        }

        #endregion Credential

        /// <summary>
        /// The shape DoLogin deserializes the legacy login response into; only Token is read.
        /// </summary>
        public class AuthResponse
        {
            public string Token;
            public IEnumerable<string> Scopes;
        }
    }
}
