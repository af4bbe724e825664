namespace Pelberia.VideoExpress.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form of Master and Login: the strings are looked up by name in the
    // resources "Pelberia.VideoExpress.Core.Resources.UploadInstructions".
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class UploadInstructions {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UploadInstructions() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelberia.VideoExpress.Core.Resources.UploadInstructions", typeof(UploadInstructions).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string GameAngles {
            get {
                return ResourceManager.GetString("GameAngles", resourceCulture);
            }
        }
        
        public static string GameAnglesBaseball {
            get {
                return ResourceManager.GetString("GameAnglesBaseball", resourceCulture);
            }
        }
        
        public static string VideoExpressUploadInstructions {
            get {
                return ResourceManager.GetString("VideoExpressUploadInstructions", resourceCulture);
            }
        }
        
        public static string VideoExpressUploadInstructionsBoxScore {
            get {
                return ResourceManager.GetString("VideoExpressUploadInstructionsBoxScore", resourceCulture);
            }
        }
        
        public static string VideoExpressUploadInstructionsBoxScoreBaseball {
            get {
                return ResourceManager.GetString("VideoExpressUploadInstructionsBoxScoreBaseball", resourceCulture);
            }
        }
        
        public static string VideoExpressUploadInstructionsRoster {
            get {
                return ResourceManager.GetString("VideoExpressUploadInstructionsRoster", resourceCulture);
            }
        }
    }
}
