namespace Pelberia.VideoExpress.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form of Master and Login: the strings are looked up by name in the
    // resources "Pelberia.VideoExpress.Core.Resources.Warning".
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Warning {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Warning() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelberia.VideoExpress.Core.Resources.Warning", typeof(Warning).Assembly);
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
        
        public static string NoGamesSelected {
            get {
                return ResourceManager.GetString("NoGamesSelected", resourceCulture);
            }
        }
        
        public static string PitchChartNotUploaded11 {
            get {
                return ResourceManager.GetString("PitchChartNotUploaded11", resourceCulture);
            }
        }
        
        public static string PitchChartNotUploaded12 {
            get {
                return ResourceManager.GetString("PitchChartNotUploaded12", resourceCulture);
            }
        }
        
        public static string PitchChartNotUploaded13 {
            get {
                return ResourceManager.GetString("PitchChartNotUploaded13", resourceCulture);
            }
        }
        
        public static string PitchChartNotUploaded2 {
            get {
                return ResourceManager.GetString("PitchChartNotUploaded2", resourceCulture);
            }
        }
        
        public static string PitchChartNotUploaded3 {
            get {
                return ResourceManager.GetString("PitchChartNotUploaded3", resourceCulture);
            }
        }
    }
}
