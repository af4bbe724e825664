/*
 * Represents one download job as a table row whose column-mapped properties raise change
 * notifications only when a value actually changes. A row converts implicitly into a
 * DownloadConfiguration for starting the download. The companion extensions keep a user-chosen
 * ordering in UserOrder: MoveItem reorders an observable collection in place, and OrderFrom
 * re-sorts a freshly loaded list to match a previous one. UpdateProgress copies per-job progress
 * snapshots, keyed by DownloadJobID, into the display strings.
 */
namespace Pelberia.VideoExpress.Model.Models {
    using System;

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Attributes;
    using Extensions;

    public class DownloadItemModel : BaseTableItemModel {
        private int _CustomerID;

        private int _DownloadJobID;

        private int _GameID;

        private int _UploadJobID;

        private string _TypeName;

        private string _StartDate;

        private string _EndDate;

        private string _LeagueName;

        private string _GameDate;

        private string _GameName;

        private string _DLProgress;

        private string _DLSpeed;

        private string _Profile;

        private string _Location;

        private DownloadType _Type;

        private string _Angles;

        private string _UploadType;

        /// <summary>
        /// FormatKey receives the names, not the values, of CustomerID, UploadJobID and GameID;
        /// DownloadJobID is not among them.
        /// </summary>
        public override string RowKey {
            get {
                return FormatKey(
                                 nameof(this.CustomerID),
                                 nameof(this.UploadJobID),
                                 nameof(this.GameID));
            }
        }

        /// <summary>
        /// Every column property below follows one pattern. The DataColumnName attribute ties it to
        /// a data column, and the setter compares with the stored value and calls OnPropertyChanged
        /// with the property name only on a change, so assigning the same value again raises
        /// nothing.
        /// </summary>
        [DataColumnName("iCustomerID")]
        public int CustomerID {
            get {
                return this._CustomerID;
            }

            set {
                if (this._CustomerID != value) {
                    this._CustomerID = value;
                    this.OnPropertyChanged("CustomerID");
                }
            }
        }

        [DataColumnName("iDownloadJobID")]
        public int DownloadJobID {
            get {
                return this._DownloadJobID;
            }

            set {
                if (this._DownloadJobID != value) {
                    this._DownloadJobID = value;
                    this.OnPropertyChanged("DownloadJobID");
                }
            }
        }

        [DataColumnName("iGameID")]
        public int GameID {
            get {
                return this._GameID;
            }

            set {
                if (this._GameID != value) {
                    this._GameID = value;
                    this.OnPropertyChanged("GameID");
                }
            }
        }

        [DataColumnName("iUploadJobID")]
        public int UploadJobID {
            get {
                return this._UploadJobID;
            }

            set {
                if (this._UploadJobID != value) {
                    this._UploadJobID = value;
                    this.OnPropertyChanged("UploadJobID");
                }
            }
        }

        /// <summary>
        /// String comparison here is by value, so an equal string from a fresh load raises no
        /// notification.
        /// </summary>
        [DataColumnName("strType")]
        public string TypeName {
            get {
                return this._TypeName;
            }

            set {
                if (this._TypeName != value) {
                    this._TypeName = value;
                    this.OnPropertyChanged("TypeName");
                }
            }
        }

        [DataColumnName("strStartDate")]
        public string StartDate {
            get {
                return this._StartDate;
            }

            set {
                if (this._StartDate != value) {
                    this._StartDate = value;
                    this.OnPropertyChanged("StartDate");
                }
            }
        }

        [DataColumnName("strEndDate")]
        public string EndDate {
            get {
                return this._EndDate;
            }

            set {
                if (this._EndDate != value) {
                    this._EndDate = value;
                    this.OnPropertyChanged("EndDate");
                }
            }
        }

        [DataColumnName("strLeague")]
        public string LeagueName {
            get {
                return this._LeagueName;
            }

            set {
                if (this._LeagueName != value) {
                    this._LeagueName = value;
                    this.OnPropertyChanged("LeagueName");
                }
            }
        }

        [DataColumnName("strGameDate")]
        public string GameDate {
            get {
                return this._GameDate;
            }

            set {
                if (this._GameDate != value) {
                    this._GameDate = value;
                    this.OnPropertyChanged("GameDate");
                }
            }
        }

        [DataColumnName("strGameName")]
        public string GameName {
            get {
                return this._GameName;
            }

            set {
                if (this._GameName != value) {
                    this._GameName = value;
                    this.OnPropertyChanged("GameName");
                }
            }
        }

        [DataColumnName("strDLProgress")]
        public string DLProgress {
            get {
                return this._DLProgress;
            }

            set {
                if (this._DLProgress != value) {
                    this._DLProgress = value;
                    this.OnPropertyChanged("DLProgress");
                }
            }
        }

        [DataColumnName("strDLSpeed")]
        public string DLSpeed {
            get {
                return this._DLSpeed;
            }

            set {
                if (this._DLSpeed != value) {
                    this._DLSpeed = value;
                    this.OnPropertyChanged("DLSpeed");
                }
            }
        }

        [DataColumnName("strProfile")]
        public string Profile {
            get {
                return this._Profile;
            }

            set {
                if (this._Profile != value) {
                    this._Profile = value;
                    this.OnPropertyChanged("Profile");
                }
            }
        }

        [DataColumnName("strLocation")]
        public string Location {
            get {
                return this._Location;
            }

            set {
                if (this._Location != value) {
                    this._Location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        [DataColumnName("iType")]
        public DownloadType Type {
            get {
                return this._Type;
            }

            set {
                if (this._Type != value) {
                    this._Type = value;
                    this.OnPropertyChanged("Type");
                }
            }
        }

        [DataColumnName("strAngles")]
        public string Angles {
            get {
                return this._Angles;
            }

            set {
                if (this._Angles != value) {
                    this._Angles = value;
                    this.OnPropertyChanged("Angles");
                }
            }
        }

        [DataColumnName("strULType")]
        public string UploadType {
            get {
                return this._UploadType;
            }

            set {
                if (this._UploadType != value) {
                    this._UploadType = value;
                    this.OnPropertyChanged("UploadType");
                }
            }
        }

        /// <summary>
        /// UserOrder has no column attribute and raises no change notification; MoveItem and
        /// OrderFrom rewrite it as 0-based positions.
        /// </summary>
        public int UserOrder { get; set; }

        public override string ToString() {
            return this.DownloadJobID + " - " + this.GameName;
        }

        /// <summary>
        /// A GameRaw row whose LeagueName is exactly "Team Uploads" becomes NonGame, and every
        /// other type passes through unchanged. IsHD is true only for a Profile of exactly "high",
        /// compared case-sensitively, and Location becomes Server. Reading members of a null model
        /// throws NullReferenceException.
        /// </summary>
        public static implicit operator DownloadConfiguration(DownloadItemModel model) {
            return new DownloadConfiguration {
                DownloadJobID = model.DownloadJobID,
                Type = model.Type == DownloadType.GameRaw && model.LeagueName == "Team Uploads" ? DownloadType.NonGame : model.Type,
                GameID = model.GameID,
                GameTime = model.GameDate.TryParseDate(),
                UploadJobID = model.UploadJobID,
                IsHD = model.Profile == "high",
                Server = model.Location
            };
        }
    }

    public static class DownloadItemModelExtensions {
        /// <summary>
        /// Moves item next to target, then renumbers UserOrder over the whole list so positions run
        /// from 0 to Count-1 in display order.
        /// </summary>
        public static void MoveItem(this ObservableCollection<DownloadItemModel> list,
            DownloadItemModel item,
            DownloadItemModel target,
            bool before) {
            // Nothing changes when either item is absent or both are the same object, since the
            // index arithmetic below needs two distinct members.
            if (!list.Contains(item)
                || !list.Contains(target)
                || item == target) {
                return;
            }
            // Removing first matters, because the target index is read after removal and so
            // already reflects the shift. Example: for [A,B,C,D], moving A after C gives [B,C,D]
            // on removal; IndexOf(C) is 1, plus 1 is 2, and insertion gives [B,C,A,D].
            list.Remove(item);
            var targetIndex = list.IndexOf(target) + (before ? 0 : 1);
            list.Insert(targetIndex, item);
            // The captured counter hands out 0, 1, 2 and so on as Foreach visits the items, e.g.
            // B=0, C=1, A=2, D=3 in the example above.
            var i = 0;
            list.Foreach(x => x.UserOrder = i++);
        }

        /// <summary>
        /// Returns a new collection of the items in list, sorted by the UserOrder each had in order
        /// (matched by DownloadJobID), with UserOrder rewritten to the new positions.
        /// </summary>
        public static ObservableCollection<DownloadItemModel> OrderFrom(this IEnumerable<DownloadItemModel> list,
            IEnumerable<DownloadItemModel> order) {
            // ToDictionary throws ArgumentException if order holds two items with the same
            // DownloadJobID.
            var oldDownloadItems = order.ToDictionary(
                                                      x => x.DownloadJobID,
                                                      x => x.UserOrder);
            // Items unknown to order sort with int.MaxValue and so land after all known ones;
            // OrderBy is stable, so ties keep the order of list. Example: old orders {5:0, 7:1}
            // and list [9,7,5] give [5,7,9].
            var newDownloadItems = list
                                  .OrderBy(
                                           x => oldDownloadItems.ContainsKey(x.DownloadJobID)
                                               ? oldDownloadItems[x.DownloadJobID]
                                               : int.MaxValue)
                                  .ToList();
            // Renumbering closes gaps left by jobs missing from the old order; in the example, 5,
            // 7 and 9 get 0, 1 and 2. The writes land on the same objects passed in list.
            for (var i = 0; i < newDownloadItems.Count; i++) {
                newDownloadItems[i].UserOrder = i;
            }
            return new ObservableCollection<DownloadItemModel>(newDownloadItems);
        }

        /// <summary>
        /// Writes progress snapshots, keyed by DownloadJobID, into the DLProgress and DLSpeed text
        /// of matching rows.
        /// </summary>
        public static void UpdateProgress(this IEnumerable<DownloadItemModel> original,
            Dictionary<int, DownloadProgress> m) {
            // Rows already showing "Complete" are left alone, so later snapshots cannot overwrite
            // that text.
            foreach (var downloadItem in original.Where(x => x.DLProgress != "Complete")) {
                var progress = m.GetOrDefault(downloadItem.DownloadJobID);
                // When the lookup gives null, the row keeps its current text.
                if (progress == null) {
                    continue;
                }
                // A zero percentage is not written, so a row keeps its last text until progress is
                // reported. The value is rounded to a whole number, e.g. 42.5 becomes "43%" and
                // 7.2 becomes "7%".
                if (progress.PercentComplete > 0) {
                    downloadItem.DLProgress =
                        $"{Math.Round(progress.PercentComplete, 0, MidpointRounding.AwayFromZero)}%";
                }
                // Speed is written only when the snapshot has a value, rounded to two places, e.g.
                // 2.4567 shows as "2.46"; a null Mbps leaves the old speed text.
                if (progress.Mbps != null) {
                    downloadItem.DLSpeed = $"{Math.Round(progress.Mbps.Value, 2, MidpointRounding.AwayFromZero)}";
                }
            }
        }
    }
}
