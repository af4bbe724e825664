/*
 * Holds an immutable camera angle made of an id, a display name and an enum value. Angles are
 * ordered by a rank from VideoAngles, using the lower of the enum-based and the name-based rank.
 */
namespace Pelberia.Baseball.Model.Games {

    #region Using Directives

    using System;

    #endregion

    public sealed class VideoAngle : IComparable<VideoAngle> {

        public VideoAngle(EntityId id, string name, VideoCameraAngle angle) {
            Id = id;
            Name = name;
            Angle = angle;
        }

        /// <summary>
        /// A null or empty id string gives EntityId.Empty, and iid is then ignored.
        /// </summary>
        public VideoAngle(string id, uint iid, string name, VideoCameraAngle angle) {
            if (String.IsNullOrEmpty(id)) {
                Id = EntityId.Empty;
            } else {
                Id = new EntityId(id, iid);
            }

            Name = name;
            Angle = angle;
        }

        public EntityId Id {
            get;
        }

        public string Name {
            get;
        }

        public VideoCameraAngle Angle {
            get;
        }


        public bool IsAsLogged {
            get {
                // Either the enum or the name can mark the as-logged view, so it counts even when
                // only one of them does.
                return (Angle == VideoCameraAngle.AsLogged) || VideoAngles.IsAsLogged(Name);
            }
        }

        public int CompareTo(VideoAngle other) {
            // Each side takes the smaller of its two ranks, with 0 passed as the second argument
            // to each lookup.
            int a = Math.Min(
                                VideoAngles.GetAngleOrder(Angle, 0),
                                VideoAngles.GetAngleOrder(Name, 0)
                        );
            int b = Math.Min(
                                VideoAngles.GetAngleOrder(other.Angle, 0),
                                VideoAngles.GetAngleOrder(other.Name, 0)
                        );

            return a.CompareTo(b);
        }

        public override string ToString() {
            // Returns the name unchanged; neither constructor checks it.
            return Name;
        }
    }

}
