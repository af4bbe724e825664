/*
 * Baseball multi-angle rules that fix which angle IDs each upload slot offers, arrange a game's
 * raw files into slot order, and work out which slots an angle in a given slot should match.
 * OrderAngles groups the files by angle and gives each group a slot index. The index is taken from
 * indexes stored on the files or, for unindexed groups of angles 1, 3 and 10, guessed from the
 * angle ID. It then pads with nulls so each angle lands at its index. GetExpectedOrder reads that
 * ordered list, and IsCustomerAngle, which treats 1 and 3 alike, drives several of its branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Services
{
    internal sealed class BypassCFRulesBaseballCameraMultiAngleService : BaseballCameraMultiAngleService
    {
        #region Constructors

        internal BypassCFRulesBaseballCameraMultiAngleService(Sport sport, IUserService userService) : base(sport, userService)
        {
        }

        #endregion

        #region Overrides of MultiAngleServiceBase

        /// <summary>
        /// Slots 1 and 2 offer 3, 1, 10, 8, 4, 5, 6, 7 in that order. Every other slot offers 10,
        /// 4, 5, 6, 7. gameAngleIds is not consulted.
        /// </summary>
        public override IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            switch(order)
            {
                case 1:
                case 2:
                    yield return 3;
                    yield return 1;
                    break;
            }
            
            yield return 10;
            

            switch(order)
            {
                case 1:
                case 2:
                    yield return 8;
                    break;
            }
            
            
            yield return 4;
            yield return 5;
            yield return 6;
            yield return 7;
        }

        /// <summary>
        /// Guesses a slot only when some file already carries an index but no file in this group
        /// does. Angles 1 and 3 map to slot 1 and angle 10 to slot 2. Each guess is added to
        /// fileAngleIndexes, so a later group cannot take the same slot, and the first group
        /// evaluated wins. Otherwise it falls back to the smallest stored positive index, or
        /// int.MaxValue when there is none.
        /// </summary>
        private int GetAngleIndex(int angleId, IEnumerable<GameRawVideoFileModel> angleFiles, HashSet<int> fileAngleIndexes)
        {
            if(fileAngleIndexes.Any())
            {
                if(angleFiles.All(f => f.AngleIndex == 0))
                {
                    var currentIndex = 0;

                    switch(angleId)
                    {
                        case 1:
                        case 3: currentIndex = 1; break;
                        case 10: currentIndex = 2; break;
                    }

                    if(currentIndex > 0 && !fileAngleIndexes.Contains(currentIndex))
                    {
                        fileAngleIndexes.Add(currentIndex);
                        return currentIndex;
                    }
                }
            }
            
            return GetAngleIndex(angleFiles);
        }

        public override IReadOnlyList<int?> OrderAngles(IEnumerable<GameRawVideoFileModel> files)
        {
            var result = new List<int?>();

            var angles = files.GroupBy(a => a.AngleID).ToDictionary(g => (int)g.Key, g => g.ToArray());
            
            // Collects slot indexes already stored on files, so a guessed index never reuses one
            // of them.
            var fileAngleIndexes = new HashSet<int>(files.Where(f => f.AngleIndex != 0).Select(f => (int)f.AngleIndex));
            
            // Sorts by slot index and breaks ties with the angle priority comparer, e.g. among
            // unindexed groups that all sit at int.MaxValue.
            foreach(var a in angles.Select(p => Tuple.Create(p.Key, GetAngleIndex(p.Key, p.Value, fileAngleIndexes))).OrderBy(p => p.Item2).ThenBy(p => p.Item1, Comparer<int>.Create(CompareAnglesByPriority)))
            {
                // Groups with no index are appended after the indexed ones without padding.
                if(a.Item2 < int.MaxValue)
                {
                    // Pads with nulls so an angle with index n sits at position n-1; e.g. indexes
                    // 1 and 3 give [a, null, b]. If two angles share an index, the second simply
                    // follows the first.
                    while(result.Count < (a.Item2 - 1))
                    {
                        result.Add(null);
                    }
                }

                result.Add(a.Item1);
            }
            
            return result;
        }

        /// <summary>
        /// Returns the slot numbers that the angle in slot order should line up with, or nothing.
        /// Orders below 2, lists shorter than 2 and lists shorter than order all yield nothing.
        /// </summary>
        public override IEnumerable<int> GetExpectedOrder(int order, IReadOnlyList<int?> angleIds)
        {
            if(angleIds == null)
            {
                throw new ArgumentNullException(nameof(angleIds));
            }

            if(order < 2 || angleIds.Count < 2 || angleIds.Count < order)
            {
                yield break;
            }

            var selectedAngleId = angleIds[order - 1];

            if(selectedAngleId.HasValue)
            {
                switch(selectedAngleId.Value)
                {
                    case 1:
                    case 3:

                        // An angle 1 or 3 in a later slot expects slot 1, unless slot 1 already
                        // holds angle 1 or 3.
                        if(IsCustomerAngle(angleIds[0]))
                        {
                            yield break;
                        }

                        yield return 1;
                        yield break;
                    case 10:

                        // For angle 10, when any slot holds 1 or 3: nothing if slot 2 holds 8 or
                        // 10; nothing if slots 1 and 2 both hold 1 or 3; otherwise slot 2. A null
                        // in slot 2 reads as 0 and so yields slot 2.
                        if(angleIds.Any(IsCustomerAngle))
                        {
                            switch(angleIds[1].GetValueOrDefault())
                            {
                                case 8:
                                    yield break;
                                case 10:
                                    yield break;
                                case 1:
                                case 3:
                                    if(IsCustomerAngle(angleIds[0]))
                                    {
                                        yield break;
                                    }

                                    yield return 2;
                                    yield break;
                                default:
                                    yield return 2;
                                    yield break;
                            }
                        }

                        // With no 1 or 3 anywhere, angle 10 expects slot 1 unless slot 1 is itself
                        // 10; e.g. [10, 10] yields nothing and [4, 10] yields 1.
                        if (angleIds[0].GetValueOrDefault() != 10)
                        {
                            yield return 1;
                        }

                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// True only for angle IDs 1 and 3. Null maps to 0 and gives false.
        /// </summary>
        internal static bool IsCustomerAngle(int? angleId)
        {
            switch(angleId.GetValueOrDefault())
            {
                case 1:
                case 3:
                    return true;
            }

            return false;
        }
    }
}
