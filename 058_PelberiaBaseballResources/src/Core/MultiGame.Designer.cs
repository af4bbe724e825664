namespace Pelberia.Baseball.Resources.Core {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class MultiGame {
        
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MultiGame() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Core.MultiGame", typeof(MultiGame).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string AddNewTab {
            get {
                return ResourceManager.GetString("AddNewTab", resourceCulture);
            }
        }

        public static string CloseTab {
            get {
                return ResourceManager.GetString("CloseTab", resourceCulture);
            }
        }

        public static string DeletingTab {
            get {
                return ResourceManager.GetString("DeletingTab", resourceCulture);
            }
        }

        public static string DuplicateTab {
            get {
                return ResourceManager.GetString("DuplicateTab", resourceCulture);
            }
        }

        public static string DuplicateTabMultiple {
            get {
                return ResourceManager.GetString("DuplicateTabMultiple", resourceCulture);
            }
        }

        public static string LoadingListReports {
            get {
                return ResourceManager.GetString("LoadingListReports", resourceCulture);
            }
        }

        public static string NewChartName {
            get {
                return ResourceManager.GetString("NewChartName", resourceCulture);
            }
        }

        public static string NewTabName {
            get {
                return ResourceManager.GetString("NewTabName", resourceCulture);
            }
        }

        public static string RenameTab {
            get {
                return ResourceManager.GetString("RenameTab", resourceCulture);
            }
        }

        public static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }

        public static string RevertToSaved {
            get {
                return ResourceManager.GetString("RevertToSaved", resourceCulture);
            }
        }

        public static string SaveAsTab {
            get {
                return ResourceManager.GetString("SaveAsTab", resourceCulture);
            }
        }

        public static string SaveReportError {
            get {
                return ResourceManager.GetString("SaveReportError", resourceCulture);
            }
        }

        public static string SaveTab {
            get {
                return ResourceManager.GetString("SaveTab", resourceCulture);
            }
        }

        public static string Saving {
            get {
                return ResourceManager.GetString("Saving", resourceCulture);
            }
        }

        public static string UndoLast {
            get {
                return ResourceManager.GetString("UndoLast", resourceCulture);
            }
        }

        public static string VisualisingPitches {
            get {
                return ResourceManager.GetString("VisualisingPitches", resourceCulture);
            }
        }
    }
}
