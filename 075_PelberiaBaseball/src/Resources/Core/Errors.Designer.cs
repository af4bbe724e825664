// The strongly typed resource class of the baseball client's error strings, in the shape of the
// other resource designers of the baseball resources; written from the properties its callers read.
namespace Pelberia.Baseball.Resources.Core {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Errors {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Errors() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Core.Errors", typeof(Errors).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AccessDenied {
            get {
                return ResourceManager.GetString("AccessDenied", resourceCulture);
            }
        }

        public static string AllDetailsHaveBeenLogged {
            get {
                return ResourceManager.GetString("AllDetailsHaveBeenLogged", resourceCulture);
            }
        }

        public static string AnErrorOccurred {
            get {
                return ResourceManager.GetString("AnErrorOccurred", resourceCulture);
            }
        }

        public static string CannotStartEditor {
            get {
                return ResourceManager.GetString("CannotStartEditor", resourceCulture);
            }
        }

        public static string ConnectionFailedCaption {
            get {
                return ResourceManager.GetString("ConnectionFailedCaption", resourceCulture);
            }
        }

        public static string DriveNotAvailableError {
            get {
                return ResourceManager.GetString("DriveNotAvailableError", resourceCulture);
            }
        }

        public static string ErrorCaption {
            get {
                return ResourceManager.GetString("ErrorCaption", resourceCulture);
            }
        }

        public static string ErrorHeader {
            get {
                return ResourceManager.GetString("ErrorHeader", resourceCulture);
            }
        }

        public static string ErrorNoPermissions {
            get {
                return ResourceManager.GetString("ErrorNoPermissions", resourceCulture);
            }
        }

        public static string GameNotFound {
            get {
                return ResourceManager.GetString("GameNotFound", resourceCulture);
            }
        }

        public static string IntallEditorError {
            get {
                return ResourceManager.GetString("IntallEditorError", resourceCulture);
            }
        }

        public static string InvalidAccessToken {
            get {
                return ResourceManager.GetString("InvalidAccessToken", resourceCulture);
            }
        }

        public static string InvalidResponse {
            get {
                return ResourceManager.GetString("InvalidResponse", resourceCulture);
            }
        }

        public static string InvalidStateInResponse {
            get {
                return ResourceManager.GetString("InvalidStateInResponse", resourceCulture);
            }
        }

        public static string LoginError {
            get {
                return ResourceManager.GetString("LoginError", resourceCulture);
            }
        }

        public static string MachineClockError {
            get {
                return ResourceManager.GetString("MachineClockError", resourceCulture);
            }
        }

        public static string SendFailed {
            get {
                return ResourceManager.GetString("SendFailed", resourceCulture);
            }
        }

        public static string UnableToConnectToEditorError {
            get {
                return ResourceManager.GetString("UnableToConnectToEditorError", resourceCulture);
            }
        }

        public static string UnhandledError {
            get {
                return ResourceManager.GetString("UnhandledError", resourceCulture);
            }
        }

        public static string UnknownLoginError {
            get {
                return ResourceManager.GetString("UnknownLoginError", resourceCulture);
            }
        }

        public static string ConnectionFailed {
            get {
                return ResourceManager.GetString("ConnectionFailed", resourceCulture);
            }
        }

        public static string AccessTokenExpired {
            get {
                return ResourceManager.GetString("AccessTokenExpired", resourceCulture);
            }
        }

        public static string AuthenticationError {
            get {
                return ResourceManager.GetString("AuthenticationError", resourceCulture);
            }
        }

        public static string ConnectionError {
            get {
                return ResourceManager.GetString("ConnectionError", resourceCulture);
            }
        }

        public static string URLNotValidPleaseTryAgain {
            get {
                return ResourceManager.GetString("URLNotValidPleaseTryAgain", resourceCulture);
            }
        }

        public static string NoInternet {
            get {
                return ResourceManager.GetString("NoInternet", resourceCulture);
            }
        }
    }
}
