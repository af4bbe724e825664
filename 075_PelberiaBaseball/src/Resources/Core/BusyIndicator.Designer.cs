// The strongly typed resource class of the baseball client's busy-indicator texts, in the shape of the
// other resource designers of the baseball resources; written from the properties its callers read.
namespace Pelberia.Baseball.Resources.Core {

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class BusyIndicator {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal BusyIndicator() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Core.BusyIndicator", typeof(BusyIndicator).Assembly);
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

        public static string BuildingReportModel {
            get {
                return ResourceManager.GetString("BuildingReportModel", resourceCulture);
            }
        }

        public static string BuildingReportUI {
            get {
                return ResourceManager.GetString("BuildingReportUI", resourceCulture);
            }
        }

        public static string ClearingVideoCache {
            get {
                return ResourceManager.GetString("ClearingVideoCache", resourceCulture);
            }
        }

        public static string ClearingVideoCacheAppClose {
            get {
                return ResourceManager.GetString("ClearingVideoCacheAppClose", resourceCulture);
            }
        }

        public static string EventsLoadingProgress {
            get {
                return ResourceManager.GetString("EventsLoadingProgress", resourceCulture);
            }
        }

        public static string GeneratingReport {
            get {
                return ResourceManager.GetString("GeneratingReport", resourceCulture);
            }
        }

        public static string LoadingPlayerHistory {
            get {
                return ResourceManager.GetString("LoadingPlayerHistory", resourceCulture);
            }
        }

        public static string LoadingReportCharts {
            get {
                return ResourceManager.GetString("LoadingReportCharts", resourceCulture);
            }
        }

        public static string LoadingReportData {
            get {
                return ResourceManager.GetString("LoadingReportData", resourceCulture);
            }
        }

        public static string LoggingOut {
            get {
                return ResourceManager.GetString("LoggingOut", resourceCulture);
            }
        }

        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }

        public static string ProcessingEventsProgress {
            get {
                return ResourceManager.GetString("ProcessingEventsProgress", resourceCulture);
            }
        }

        public static string RetrievingEvents {
            get {
                return ResourceManager.GetString("RetrievingEvents", resourceCulture);
            }
        }

        public static string Reverting {
            get {
                return ResourceManager.GetString("Reverting", resourceCulture);
            }
        }

        public static string SendingToEditor {
            get {
                return ResourceManager.GetString("SendingToEditor", resourceCulture);
            }
        }
    }
}
