/*
 * Translates between a pitcher's intended target area and the numbered cells it covers, so a
 * selection can be built up, matched back to a named area, mirrored or toggled. GetZonesFromEnum
 * is the lookup behind most of the public methods: it picks one of the static cell tables by area
 * and, for side-dependent areas, by pitching hand. FlipSelectedZones works only on the pairing
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common;

namespace Pelberia.Baseball.Model
{
    public static class BullpenPitchZonesCalculator
    {      
        /// <summary>
        /// With selected true, the area's cells are appended and Distinct drops repeats while
        /// keeping first-seen order, so {1, 2, 26} plus InZone gives {1, 2, 26, 3, 4, 5, 6, 7, 8,
        /// 9}. With selected false, Except removes the area's cells and also collapses repeats in
        /// what remains, so {1, 2, 5, 5, 26} minus Up gives {5}. A null selection returns an empty
        /// array for either value of selected.
        /// </summary>
        public static int[] CalculateSelectedZones(IEnumerable<int> selectedPitchZones, Hand pitcherHand, IntendedPitchZone pitchZone, bool selected) 
        {
            if (selectedPitchZones == null)
            {
                return Array.Empty<int>();
            }

            var list = selectedPitchZones.ToList();
            var zonesFromEnum = GetZonesFromEnum(pitchZone, pitcherHand);

            if (selected)
            {              
                list.AddRange(zonesFromEnum);
                return list.Distinct().ToArray();                
            }
            
            return list.Except(zonesFromEnum).ToArray();
        }

        /// <summary>
        /// Any Hand other than Left reads the Rhp table. The side tables mirror each other: a
        /// left-hander's arm side has the same cells as a right-hander's glove side, and the same
        /// holds for the up and down combinations. Area values without a case throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static IEnumerable<int> GetZonesFromEnum(
            IntendedPitchZone pitchZone, 
            Hand pitchHand)
        {
            switch (pitchZone)
            {
                case IntendedPitchZone.InZone:
                    return InZone;
                case IntendedPitchZone.Up:
                    return Up;
                case IntendedPitchZone.Down:
                    return Down;
                case IntendedPitchZone.ArmSide:
                {
                    return pitchHand != Hand.Left ? ArmSideRhp : ArmSideLhp;
                }
                case IntendedPitchZone.GloveSide:
                {
                    return pitchHand != Hand.Left ? GloveSideRhp : GloveSideLhp;
                }
                case IntendedPitchZone.UpAndArmSide:
                {
                    return pitchHand != Hand.Left ? UpAndArmSideRhp : UpAndArmSideLhp;
                }
                case IntendedPitchZone.UpAndGloveSide:
                {
                    return pitchHand != Hand.Left ? UpAndGloveSideRhp : UpAndGloveSideLhp;
                }
                case IntendedPitchZone.DownAndArmSide:
                {
                    return pitchHand != Hand.Left ? DownAndArmSideRhp : DownAndArmSideLhp;
                }
                case IntendedPitchZone.DownAndGloveSide:
                {
                    return pitchHand != Hand.Left ? DownAndGloveSideRhp : DownAndGloveSideLhp;
                }                
                default:
                    throw new ArgumentOutOfRangeException(nameof(pitchZone), pitchZone, null);
            }
        }

        /// <summary>
        /// Both the input and each area's cells are sorted before SequenceEqual. Order doesn't
        /// matter, but repeats do, so {1, 1, 2, ...} never matches. Areas are tried in the order
        /// Enum.GetValues yields, and the first exact match wins. Null, empty or unmatched input
        /// returns null.
        /// </summary>
        public static IntendedPitchZone? GetSelectedZone(int[] zonesToSelect, Hand pitchHand)
        {
            if (zonesToSelect == null || zonesToSelect.Length == 0)
            {
                return default;
            }
            
            foreach (var intendedZone in AllIntendedPitchZone)
            {
                var fromEnum = GetZonesFromEnum(intendedZone, pitchHand).ToArray();
                
                if (zonesToSelect.OrderBy(x => x).SequenceEqual(fromEnum.OrderBy(x => x)))
                {
                    return intendedZone;
                }
            }

            return default;
        }

        /// <summary>
        /// Each cell is looked up in FlippedZones and the results keep input order. A cell with no
        /// entry is dropped. Every pairing is its own inverse (1 to 3, 3 to 1, 2 to itself), so
        /// flipping twice returns the cells that survived the first flip.
        /// </summary>
        public static int[] FlipSelectedZones(IEnumerable<int> zonesToFlip)
        {
            var flippedZones = new List<int>();
            
            foreach (var zone in zonesToFlip)
            {
                if (FlippedZones.TryGetValue(zone, out var flippedZone))
                {
                    flippedZones.Add(flippedZone);
                }
            }

            return flippedZones.ToArray();
        }

        /// <summary>
        /// If the selection already equals the area's cells exactly, ignoring order, it is cleared.
        /// Otherwise the result is only the area's cells, which replaces the current selection
        /// instead of adding to it. InZone with 1 through 9 selected gives an empty array, while
        /// InZone with {1, 2} gives 1 through 9.
        /// </summary>
        public static int[] ToggleZone(
            int[] selectedPitchZones,
            Hand pitcherHand,
            IntendedPitchZone pitchZone)
        {
            var zonesFromEnum = GetZonesFromEnum(pitchZone, pitcherHand).ToArray();

            var zonesAreEqual = selectedPitchZones.OrderBy(x => x).SequenceEqual(zonesFromEnum.OrderBy(x => x));
            var anySelected = selectedPitchZones.Any();

            return zonesAreEqual && anySelected
                ? Array.Empty<int>()
                : CalculateSelectedZones(Array.Empty<int>(), pitcherHand, pitchZone, true);            
        }
        
        /// <summary>
        /// These are the cell tables read by GetZonesFromEnum. InZone holds 1 through 9, and the
        /// other tables draw on cells up to 45.
        /// </summary>
        public static readonly int[] InZone = {1, 2, 3, 4, 5, 6, 7, 8, 9};
        public static readonly int[] Up = {26, 34, 35, 36, 28, 10, 11, 12, 13, 14, 37, 15, 1, 2, 3, 16, 38};
        public static readonly int[] Down = {41, 19, 7, 8, 9, 20, 42, 21, 22, 23, 24, 25, 31, 43, 44, 45, 33};
        public static readonly int[] ArmSideRhp = {36, 28, 13, 14, 3, 16, 6, 18, 9, 20, 38, 40, 42, 24, 25, 45, 33};
        public static readonly int[] ArmSideLhp = {26, 34, 10, 11, 15, 1, 17, 4, 19, 7, 37, 39, 41, 21, 22, 31, 43};
        public static readonly int[] GloveSideRhp = {26, 34, 10, 11, 15, 1, 17, 4, 19, 7, 37, 39, 41, 21, 22, 31, 43};
        public static readonly int[] GloveSideLhp = {36, 28, 13, 14, 3, 16, 6, 18, 9, 20, 38, 40, 42, 24, 25, 45, 33};
        public static readonly int[] UpAndArmSideRhp = {36, 28, 13, 14, 3, 16, 38};
        public static readonly int[] UpAndArmSideLhp = {26, 34, 10, 11, 37, 15, 1};
        public static readonly int[] UpAndGloveSideRhp = {26, 34, 10, 11, 37, 15, 1};
        public static readonly int[] UpAndGloveSideLhp = {36, 28, 13, 14, 3, 16, 38};
        public static readonly int[] DownAndArmSideRhp = {9, 20, 42, 24, 25, 45, 33};
        public static readonly int[] DownAndArmSideLhp = {41, 19, 7, 21, 22, 31, 43};
        public static readonly int[] DownAndGloveSideRhp = {41, 19, 7, 21, 22, 31, 43};
        public static readonly int[] DownAndGloveSideLhp = {9, 20, 42, 24, 25, 45, 33};
        
        /// <summary>
        /// Every cell from 1 to 45 appears exactly once as a key. Cells such as 2, 5 and 8 map to
        /// themselves.
        /// </summary>
        private static readonly Dictionary<int, int> FlippedZones = new Dictionary<int, int>
        {
            {1, 3}, {2, 2}, {3, 1}, {4, 6}, {5, 5}, {6, 4}, {7, 9}, {8, 8}, {9, 7}, {10, 14}, {11, 13}, {12, 12}, {13, 11}, {14, 10}, {15, 16}, {16, 15}, {17, 18}, {18, 17}, {19, 20}, {20, 19}, {21, 25}, {22, 24}, {23, 23}, {24, 22}, {25, 21}, {26, 28}, {27, 27}, {28, 26}, {29, 30}, {30, 29}, {31, 33}, {32, 32}, {33, 31}, {34, 36}, {35, 35}, {36, 34}, {37, 38}, {38, 37}, {39, 40}, {40, 39}, {41, 42}, {42, 41}, {43, 45}, {44, 44}, {45, 43}
        };
        
        /// <summary>
        /// The array from Enum.GetValues is fetched once at type initialisation, and Cast re-runs
        /// over it on each enumeration. That array fixes the order in which GetSelectedZone tries
        /// areas.
        /// </summary>
        private static readonly IEnumerable<IntendedPitchZone> AllIntendedPitchZone = Enum.GetValues(typeof(IntendedPitchZone)).Cast<IntendedPitchZone>();
    }
}
