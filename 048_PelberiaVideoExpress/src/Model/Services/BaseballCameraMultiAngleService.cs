/*
 * Applies baseball-style camera-angle rules for whichever sport it is constructed with, layered on
 * MultiAngleServiceBase. Angles are arranged into ordered slots: slot 1 draws from 3, 1 and 10,
 * slot 2 from 10 and 8, and GetAllowedAngles offers 4 to 7 for later slots. OrderAngles,
 * GetAllowedAngles and GetDefaultAngle follow this layout, and angle 10 is treated specially in
 * each. CanViewAngle and Validate add to the base checks rather than replacing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Services
{
    /// <summary>
    /// Represents a multi-angle service for baseball cameras.
    /// </summary>
    internal class BaseballCameraMultiAngleService : MultiAngleServiceBase
    {
        internal BaseballCameraMultiAngleService(Sport sport, IUserService userService) : base(userService)
        {
            Sport = sport;
        }

        protected override int DefaultMaxCameraAngles => 2;
        
        public override Sport Sport { get; }

        /// <summary>
        /// Angles 1, 2, 3, 8 and 10 are viewable for any team. Every other ID falls through to the
        /// base rule with the same angle and team.
        /// </summary>
        public override bool CanViewAngle(int angleId, int teamId)
        {
            if (angleId >= 1 && angleId <= 3 || angleId == 8 || angleId == 10)
                return true;

            return base.CanViewAngle(angleId, teamId);
        }

        /// <summary>
        /// Returns one entry per slot, with null marking an empty slot. Each placed angle is
        /// removed from filesByAngle, so no angle appears twice.
        /// </summary>
        public override IReadOnlyList<int?> OrderAngles(IEnumerable<GameRawVideoFileModel> files)
        {
            if (files == null)
                throw new ArgumentNullException(nameof(files));

            var result = new List<int?>();
            var filesByAngle = files.GroupBy(a => a.AngleID).ToDictionary(g => (int)g.Key, g => g.ToArray());

            //There is no downloads, no need to handle this.
            if (!filesByAngle.Any())
                return result;

            // When the only angle is 10, with every file at index 0 or 1, the result is just [10].
            // Without this case slot 1 would reject angle 10 unless some file had index 1.
            if (filesByAngle.Count == 1 && filesByAngle.First().Key == 10 &&
                files.All(f => f.AngleIndex == 0 || f.AngleIndex == 1))
            {
                result.Add(10);
                return result;
            }
            
            // Fills exactly one slot. It takes the first listed angle that still has files and
            // passes the check, then removes that angle. If none qualifies, it adds null so the
            // next pass still lands in the next slot. When no angles remain, it adds nothing.
            void AddAngles(IEnumerable<int> angleIds, Func<int, IEnumerable<GameRawVideoFileModel>, bool> checkCallback)
            {
                if (!filesByAngle.Any())
                    return;

                foreach (var angleId in angleIds)
                {
                    if (filesByAngle.TryGetValue(angleId, out var angleFiles) &&
                        checkCallback(angleId, angleFiles))
                    {
                        result.Add(angleId);
                        filesByAngle.Remove(angleId);
                        return;
                    }
                }

                //Add empty value to hold filling ordering gap for other angles.
                result.Add(null);
            }

            // Slot 1 takes 3 before 1, each only if all its files sit at index 0 or 1. It takes
            // angle 10 when any of its files has index 1.
            AddAngles(new[] { 3, 1, 10 }, (angleId, angleFiles) =>
            {
                if (angleId == 10)
                    return angleFiles.Any(f => f.AngleIndex == 1);

                return angleFiles.All(f => f.AngleIndex == 0 || f.AngleIndex == 1);
            });
            

            // Slot 2 takes 10 before 8, each only if every file's index is 0, 1 or 2. Angle 10 is
            // still available here only if slot 1 did not take it.
            AddAngles(new[] { 10, 8 }, (_, angleFiles) =>
                angleFiles.All(f => f.AngleIndex == 0 || f.AngleIndex == 1 || f.AngleIndex == 2));
            

            // Leftover angles are sorted by the index GetAngleIndex returns for their files, with
            // ties broken by CompareAnglesByPriority. An index below int.MaxValue pads with nulls
            // until the angle lands at that 1-based position. Example: result [3, null] and index
            // 4 adds one null, then the angle, giving four entries. If the list is already that
            // long, the angle is simply appended.
            foreach (var pair in filesByAngle.Select(p => Tuple.Create(p.Key, GetAngleIndex(p.Value)))
                         .OrderBy(p => p.Item2)
                         .ThenBy(p => p.Item1, Comparer<int>.Create(CompareAnglesByPriority)))
            {
                if (pair.Item2 < int.MaxValue)
                {
                    while (result.Count < pair.Item2 - 1)
                        result.Add(null);
                }

                result.Add(pair.Item1);
            }

            return result;
        }

        /// <summary>
        /// Angle 10 moves between the first two slots. It is offered in slot 1 when the game has
        /// fewer than two angles or lists 10 first, otherwise in slot 2. An empty list counts as
        /// default, since First is reached only with two or more IDs.
        /// </summary>
        public override IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            // no downloads or just SP?
            bool IsDefault() => gameAngleIds.Count() < 2 || gameAngleIds.First() == 10;

            switch (order)
            {
                case 1:
                    yield return 3;
                    yield return 1;
                    if (IsDefault())
                        yield return 10;
                    break;

                case 2:
                    if (!IsDefault())
                        yield return 10;
                    yield return 8;
                    break;

                default:
                    yield return 4;
                    yield return 5;
                    yield return 6;
                    yield return 7;
                    break;
            }
        }

        /// <summary>
        /// A false from the base is final. Otherwise the first entry's angle decides: 1 to 3 pass,
        /// 10 gives null for undecided, and anything else fails. The list must hold at least one
        /// entry whenever the base does not return false.
        /// </summary>
        public override bool? Validate(IReadOnlyList<KeyValuePair<int, int>> filesCountByAngle)
        {
            var result = base.Validate(filesCountByAngle);
            if (result == false)
                return false;

            switch (filesCountByAngle[0].Key)
            {
                case 1:
                case 2:
                case 3:
                    return true;
                case 10:
                    //Can't validate this.
                    return null;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Order 2 prefers angle 10 whenever it is allowed. Otherwise the first allowed angle is
        /// returned. Because the values are cast to int? first, an empty list yields null rather
        /// than 0.
        /// </summary>
        public override int? GetDefaultAngle(int order, IEnumerable<int> allowedAngles)
        {
            if (allowedAngles == null)
                throw new ArgumentNullException(nameof(allowedAngles));

            //Special case for SP. Ignore subscription.
            if (order == 2 && allowedAngles.Contains(10))
                return 10;

            return allowedAngles.Cast<int?>().FirstOrDefault();
        }

        /// <summary>
        /// Ranks 1 and 3 first, then 10, then 8. All other IDs share int.MaxValue and so compare
        /// equal to each other, leaving their order to the earlier sort key.
        /// </summary>
        protected static int CompareAnglesByPriority(int angleId1, int angleId2)
        {
            int GetAnglePriority(int angleId)
            {
                switch (angleId)
                {
                    case 1:
                    case 3:
                        return 1;

                    case 10: //SP
                        return 2;

                    case 8:
                        return 3;
                    default:
                        return int.MaxValue;
                }
            }

            int priority1 = GetAnglePriority(angleId1);
            int priority2 = GetAnglePriority(angleId2);
            return priority1.CompareTo(priority2);
        }
    }
}
