// The strongly typed resource class of the baseball client's abbreviations, in the shape of the
// other resource designers of the baseball resources; written from the properties its callers read.
namespace Pelberia.Baseball.Resources.Core {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Abbreviations {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Abbreviations() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Core.Abbreviations", typeof(Abbreviations).Assembly);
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

        public static string L {
            get {
                return ResourceManager.GetString("L", resourceCulture);
            }
        }

        public static string LHH {
            get {
                return ResourceManager.GetString("LHH", resourceCulture);
            }
        }

        public static string LHP {
            get {
                return ResourceManager.GetString("LHP", resourceCulture);
            }
        }

        public static string RHH {
            get {
                return ResourceManager.GetString("RHH", resourceCulture);
            }
        }

        public static string RHP {
            get {
                return ResourceManager.GetString("RHP", resourceCulture);
            }
        }

        public static string VS {
            get {
                return ResourceManager.GetString("VS", resourceCulture);
            }
        }

        public static string VSS {
            get {
                return ResourceManager.GetString("VSS", resourceCulture);
            }
        }

        public static string W {
            get {
                return ResourceManager.GetString("W", resourceCulture);
            }
        }

        public static string ROB {
            get {
                return ResourceManager.GetString("ROB", resourceCulture);
            }
        }

        public static string B {
            get {
                return ResourceManager.GetString("B", resourceCulture);
            }
        }

        public static string WL {
            get {
                return ResourceManager.GetString("WL", resourceCulture);
            }
        }

        public static string S {
            get {
                return ResourceManager.GetString("S", resourceCulture);
            }
        }
    }
}
