// The strongly typed resource classes of the Baseball model strings (BaseRunningTypeAbbr, Common,
// FieldPosition, FieldPositionAbbr, HandAbbr), in the shape of the other resource designers of this part;
// written from the properties their callers read.
namespace Pelberia.Baseball.Resources.Model {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BaseRunningTypeAbbr {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal BaseRunningTypeAbbr() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.BaseRunningTypeAbbr", typeof(BaseRunningTypeAbbr).Assembly);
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

        public static string AdvanceOnTheThrow {
            get {
                return ResourceManager.GetString("AdvanceOnTheThrow", resourceCulture);
            }
        }

        public static string CaughtStealing {
            get {
                return ResourceManager.GetString("CaughtStealing", resourceCulture);
            }
        }

        public static string DefensiveIndifference {
            get {
                return ResourceManager.GetString("DefensiveIndifference", resourceCulture);
            }
        }

        public static string DoubledOff {
            get {
                return ResourceManager.GetString("DoubledOff", resourceCulture);
            }
        }

        public static string ForceOut {
            get {
                return ResourceManager.GetString("ForceOut", resourceCulture);
            }
        }

        public static string OtherNonBipSafe {
            get {
                return ResourceManager.GetString("OtherNonBipSafe", resourceCulture);
            }
        }

        public static string PassedBall {
            get {
                return ResourceManager.GetString("PassedBall", resourceCulture);
            }
        }

        public static string PickOffStolenBase {
            get {
                return ResourceManager.GetString("PickOffStolenBase", resourceCulture);
            }
        }

        public static string PickedOffStealing {
            get {
                return ResourceManager.GetString("PickedOffStealing", resourceCulture);
            }
        }

        public static string RunnerInterference {
            get {
                return ResourceManager.GetString("RunnerInterference", resourceCulture);
            }
        }

        public static string RunnerLeftEarly {
            get {
                return ResourceManager.GetString("RunnerLeftEarly", resourceCulture);
            }
        }

        public static string RunnerOut {
            get {
                return ResourceManager.GetString("RunnerOut", resourceCulture);
            }
        }

        public static string StolenBase {
            get {
                return ResourceManager.GetString("StolenBase", resourceCulture);
            }
        }

        public static string StolenBaseError {
            get {
                return ResourceManager.GetString("StolenBaseError", resourceCulture);
            }
        }

        public static string StretchOut {
            get {
                return ResourceManager.GetString("StretchOut", resourceCulture);
            }
        }

        public static string StretchSafe {
            get {
                return ResourceManager.GetString("StretchSafe", resourceCulture);
            }
        }

        public static string WildPitch {
            get {
                return ResourceManager.GetString("WildPitch", resourceCulture);
            }
        }

    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Common {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Common() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.Common", typeof(Common).Assembly);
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

        public static string SpaceAsDelimiter {
            get {
                return ResourceManager.GetString("SpaceAsDelimiter", resourceCulture);
            }
        }

    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class FieldPosition {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal FieldPosition() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.FieldPosition", typeof(FieldPosition).Assembly);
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

        public static string Catcher {
            get {
                return ResourceManager.GetString("Catcher", resourceCulture);
            }
        }

        public static string Pitcher {
            get {
                return ResourceManager.GetString("Pitcher", resourceCulture);
            }
        }

    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class FieldPositionAbbr {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal FieldPositionAbbr() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.FieldPositionAbbr", typeof(FieldPositionAbbr).Assembly);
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

        public static string FirstBase {
            get {
                return ResourceManager.GetString("FirstBase", resourceCulture);
            }
        }

        public static string SecondBase {
            get {
                return ResourceManager.GetString("SecondBase", resourceCulture);
            }
        }

        public static string ThirdBase {
            get {
                return ResourceManager.GetString("ThirdBase", resourceCulture);
            }
        }

    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class HandAbbr {

        private static global::System.Resources.ResourceManager resourceMan;

        internal HandAbbr() {
        }

        // Read by key (the Hand value's name) through SharedResourcesManager.HandAbbr.
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.HandAbbr", typeof(HandAbbr).Assembly);
                }
                return resourceMan;
            }
        }

    }

}
