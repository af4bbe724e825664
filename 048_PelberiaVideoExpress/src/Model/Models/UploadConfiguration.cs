/*
 * Describes what to upload. UploadConfigurationBase carries the fields both shapes share: upload
 * type, game, comment, upload name, league name and destination. UploadConfiguration is one set of
 * files with HD and TV flags and an angle index. MultiAngleUploadConfiguration holds per-angle
 * settings in a collection keyed by angle ID, plus a separate UploadConfiguration for data files.
 * Each angle's ID, name and index are fixed when it is created, while its flags and file list stay
 * settable.
 */
using System.Collections.Generic;

namespace Pelberia.VideoExpress.Model.Models
{
    public sealed class UploadAngleConfiguration
    {
        /// <summary>
        /// Used only by CreateEmpty, which leaves AngleId 0, AngleName null and AngleIndex 0.
        /// </summary>
        private UploadAngleConfiguration()
        {
        }

        /// <summary>
        /// Internal, so code outside this assembly obtains angles only through
        /// UploadAnglesCollection.Add or CreateEmpty.
        /// </summary>
        internal UploadAngleConfiguration(int angleId, string angleName, int angleIndex)
        {
            AngleId = angleId;
            AngleName = angleName;
            AngleIndex = angleIndex;
        }

        public int AngleId { get; }
        public string AngleName { get; }
        public int AngleIndex { get; }
        public bool IsHD { get; set; }
        public bool IsTV { get; set; }
        /// <summary>
        /// Null until assigned; nothing here copies or checks the array.
        /// </summary>
        public string[] Files { get; set; }

        public static UploadAngleConfiguration CreateEmpty()
        {
            return new UploadAngleConfiguration();
        }
    }

    public class MultiAngleUploadConfiguration : UploadConfigurationBase
    {
        public sealed class UploadAnglesCollection : IEnumerable<UploadAngleConfiguration>
        {

            /// <summary>
            /// Keyed by angle ID, so each ID appears at most once in the collection.
            /// </summary>
            private readonly Dictionary<int, UploadAngleConfiguration> _angles =
                new Dictionary<int, UploadAngleConfiguration>();

            public UploadAngleConfiguration this[int angleId]
            {
                get
                {
                    // An unknown ID returns null rather than throwing, because TryGetValue leaves
                    // the out value at its default.
                    _angles.TryGetValue(angleId, out var result);
                    return result;
                }
            }

            public IEnumerator<UploadAngleConfiguration> GetEnumerator()
            {
                // Enumerates the dictionary's values. Dictionary defines no order, so position
                // should be read from AngleIndex rather than from the enumeration sequence.
                return _angles.Values.GetEnumerator();
            }

            public UploadAngleConfiguration Add(int angleId, string angleName, int angleIndex)
            {
                var angle = new UploadAngleConfiguration(angleId, angleName, angleIndex);
                // Dictionary.Add throws ArgumentException when angleId is already present, so
                // adding the same angle again fails instead of replacing it; the angle built just
                // before is then discarded.
                _angles.Add(angleId, angle);
                return angle;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _angles.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// A nested single-set configuration for data files, kept alongside the angle collection.
        /// It is null until assigned.
        /// </summary>
        public UploadConfiguration DataFiles { get; set; }

        /// <summary>
        /// Getter-only and created with the object, so it is never null and cannot be replaced,
        /// only filled through Add.
        /// </summary>
        public UploadAnglesCollection Angles { get; } = new UploadAnglesCollection();
    }

    public abstract class UploadConfigurationBase
    {
        public UploadType Type { get; set; }
        public GameModel Game { get; set; }
        public string CommentText { get; set; }
        public string UploadName { get; set; }
        public string LeagueName { get; set; }
        public UploadDestination Destination { get; set; }
    }

    public class UploadConfiguration : UploadConfigurationBase
    {
        public bool IsHD { get; set; }
        public bool IsTV { get; set; }
        /// <summary>
        /// An int here, while GameRawVideoFileModel stores AngleIndex as uint.
        /// </summary>
        public int AngleIndex { get; set; }
        public string[] Files { get; set; }
    }
}
