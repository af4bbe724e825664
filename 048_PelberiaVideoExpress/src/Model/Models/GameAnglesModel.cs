/*
 * Parses a comma-separated list of "angle|percent|team" entries into file records grouped by angle
 * ID, and serves them per angle.
 */
namespace Pelberia.VideoExpress.Model.Models {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public sealed class GameAngleFileModel {
        public GameAngleFileModel(int angleId, int percent, int teamId, bool isAWRE) {
            this.AngleId = angleId;
            this.Percent = percent;
            this.TeamId = teamId;
            this.IsAWRE = isAWRE;
        }

        public int AngleId { get; }
        public int Percent { get; }
        public int TeamId { get; }
        public bool IsAWRE { get; }

        /// <summary>
        /// Example: "3|75|12" gives angle 3, percent 75 and team 12. Extra fields are ignored,
        /// fewer than three throw IndexOutOfRangeException, non-integers throw FormatException, and
        /// IsAWRE is always false here.
        /// </summary>
        public static GameAngleFileModel Parse(string value) {
            var components = value.Split('|');
            var angleId = int.Parse(components[0], CultureInfo.InvariantCulture);
            var percent = int.Parse(components[1], CultureInfo.InvariantCulture);
            var team = int.Parse(components[2], CultureInfo.InvariantCulture);

            return new GameAngleFileModel(angleId, percent, team, isAWRE: false);
        }
    }

    public sealed class GameAnglesModel {
        /// <summary>
        /// Empty is one shared instance holding no angles.
        /// </summary>
        public static GameAnglesModel Empty = new GameAnglesModel(new Dictionary<int, List<GameAngleFileModel>>());

        private readonly Dictionary<int, List<GameAngleFileModel>> _progressByAngle;

        public GameAnglesModel(Dictionary<int, List<GameAngleFileModel>> progressByAngle) {
            this._progressByAngle = progressByAngle;
        }

        public IEnumerable<GameAngleFileModel> GetFiles(int angleId) {
            // An unknown angle gives an empty sequence; a known one returns the stored list
            // itself, not a copy.
            return this._progressByAngle.TryGetValue(angleId, out var fileList) ? fileList : Enumerable.Empty<GameAngleFileModel>();
        }

        internal static GameAnglesModel Parse(string value) {
            var progressByAngle = new Dictionary<int, List<GameAngleFileModel>>();
            if (value != null) {
                // Null input and empty entries add no files. Example: "1|50|7,1|100|8,2|20|7"
                // yields angle 1 with two files in input order and angle 2 with one.
                foreach (var entry in value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
                    var details = GameAngleFileModel.Parse(entry);
                    if (!progressByAngle.TryGetValue(details.AngleId, out var fileList)) {
                        fileList = new List<GameAngleFileModel>();
                        progressByAngle.Add(details.AngleId, fileList);
                    }
                    fileList.Add(details);
                }
            }
            return new GameAnglesModel(progressByAngle);
        }
    }
}
