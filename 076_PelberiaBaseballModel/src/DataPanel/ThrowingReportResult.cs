/*
 * Holds one row of the throwing report: a single value for all pitches plus four grouped value
 * sets (Overall, BIPSafe, BIPOuts, BIPThrowingError). The row is identified by the selector values
 * it was built with. Every constructor forwards its selectors and the report id unchanged to
 * DataPanelReportResult. The overloads differ only in which selectors they set: ThrowingRow first,
 * then optionally one sub-row family (throw type, throw position, cutoff or accuracy), then
 * BipType, then AllBuntAndFlyBalls. Values are read by column through the indexer or all at once
 * through AllValues, and ToString turns the selectors into a label joined with " # ".
 */
using System.Collections.Generic;

namespace Pelberia.Baseball.Model.DataPanel
{
    public class ThrowingReportResult : DataPanelReportResult
    {
        #region Values
         
        /// <summary>
        /// Getter-only with an initializer, so the same instance is returned on every read and
        /// cannot be swapped for another.
        /// </summary>
        public DataReportValue AllPitches { get; } = new DataReportValue();

        /// <summary>
        /// ThrowingReportClass is spread into AllValues below, so each of these four groups
        /// enumerates DataReportValue items.
        /// </summary>
        public ThrowingReportClass Overall { get; } = new ThrowingReportClass();
        public ThrowingReportClass BIPSafe { get; } = new ThrowingReportClass();
        public ThrowingReportClass BIPOuts { get; } = new ThrowingReportClass();
        /// <summary>
        /// Fourth group, and the last one AllValues yields.
        /// </summary>
        public ThrowingReportClass BIPThrowingError { get; } = new ThrowingReportClass();
        #endregion

        // CTOR
        public ThrowingReportResult(object pitchReportId) : base(pitchReportId) { }
        
        /// <summary>
        /// Overloads come in families that match the branches of ToString. Within each family
        /// BipType and then AllBuntAndFlyBalls may be added, and pitchReportId is always the last
        /// argument.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, object pitchReportId) 
           : base( throwingRow, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base( throwingRow, bipType, pitchReportId) { }
        
        /// <summary>
        /// AllBuntAndFlyBalls is taken only together with BipType, just as ToString looks at it
        /// only after BipType is set.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.BipType bipType,
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls, 
                                    object pitchReportId) : 
            base( throwingRow, bipType, allBuntAndFlyBalls, pitchReportId) { }

        // THROWTYPE
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowTypeRow throwTypeRow, 
                                    object pitchReportId) : 
            base( throwingRow, throwTypeRow, pitchReportId) { }
        
        /// <summary>
        /// Throw type rows: ToString prints ThrowTypeRow directly after ThrowingRow.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowTypeRow throwTypeRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base( throwingRow, throwTypeRow, bipType, pitchReportId) { }

        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowTypeRow throwTypeRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls,
                                    object pitchReportId) : 
            base( throwingRow, throwTypeRow, bipType, allBuntAndFlyBalls, pitchReportId) { }
        
        // THROWTOPOSITION
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowPositionRow throwPositionRow, 
                                    object pitchReportId) : 
            base(throwingRow, throwPositionRow, pitchReportId) { }
        
        /// <summary>
        /// Throw position rows: ToString uses ThrowPositionRow only when no ThrowTypeRow is set.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowPositionRow throwPositionRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base(throwingRow, throwPositionRow, bipType, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowPositionRow throwPositionRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls,
                                    object pitchReportId) : 
            base(throwingRow, throwPositionRow, bipType, allBuntAndFlyBalls, pitchReportId) { }

        // ASCUTOFF
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.AsCutoffRow asCutoffRow, 
                                    object pitchReportId) : 
            base(throwingRow, asCutoffRow, pitchReportId) { }
        
        /// <summary>
        /// In the cutoff family BipType is accepted only together with AsCutoffYesRow, and ToString
        /// likewise ignores BipType when AsCutoffYesRow is None.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.AsCutoffRow asCutoffRow,
                                    ThrowingRowGeneraL.AsCutoffYesRow asCutoffYesRow, 
                                    object pitchReportId) : 
            base(throwingRow, asCutoffRow, asCutoffYesRow, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.AsCutoffRow asCutoffRow,
                                    ThrowingRowGeneraL.AsCutoffYesRow asCutoffYesRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base(throwingRow, asCutoffRow, asCutoffYesRow, bipType, pitchReportId) { }
        
        /// <summary>
        /// Longest cutoff form, giving labels such as "ThrowingRow # AsCutoffRow # AsCutoffYesRow #
        /// BipType # AllBuntAndFlyBalls" when the fly ball or bunt check passes.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.AsCutoffRow asCutoffRow,
                                    ThrowingRowGeneraL.AsCutoffYesRow asCutoffYesRow,
                                    ThrowingRowGeneraL.BipType bipType,
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls,
                                    object pitchReportId) : 
            base(throwingRow, asCutoffRow, asCutoffYesRow, bipType, allBuntAndFlyBalls, pitchReportId) { }

        // THROWACCURACY
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow,
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, pitchReportId) { }
        
        /// <summary>
        /// The accuracy family accepts BipType both with and without an OffTargetRow, unlike the
        /// cutoff family.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, bipType, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow,
                                    ThrowingRowGeneraL.BipType bipType,
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls,
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, bipType, allBuntAndFlyBalls, pitchReportId) { }
        
        /// <summary>
        /// OffTargetRow narrows an accuracy row further; ToString prints it between
        /// ThrowAccuracyRow and BipType.
        /// </summary>
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow, 
                                    ThrowingRowGeneraL.OffTargetRow offTargetRow,
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, offTargetRow, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow, 
                                    ThrowingRowGeneraL.OffTargetRow offTargetRow,
                                    ThrowingRowGeneraL.BipType bipType, 
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, offTargetRow, bipType, pitchReportId) { }
        
        public ThrowingReportResult(ThrowingRowGeneraL.ThrowingRow throwingRow, 
                                    ThrowingRowGeneraL.ThrowAccuracyRow throwAccuracyRow, 
                                    ThrowingRowGeneraL.OffTargetRow offTargetRow, 
                                    ThrowingRowGeneraL.BipType bipType, 
                                    ThrowingRowGeneraL.AllBuntAndFlyBalls allBuntAndFlyBalls, 
                                    object pitchReportId) : 
            base(throwingRow, throwAccuracyRow, offTargetRow, bipType, allBuntAndFlyBalls, pitchReportId) { }

        /// <summary>
        /// Lookup by column is handed to GetByColumn, so the mapping from column to value is kept
        /// there and not in this class.
        /// </summary>
        public DataReportValue this[ThrowingReportColumn column] => this.GetByColumn(column);

        /// <summary>
        /// Yields AllPitches, then the items of Overall, BIPSafe, BIPOuts and BIPThrowingError in
        /// that order. The expression body builds a new collection on each read.
        /// </summary>
        public IEnumerable<DataReportValue> AllValues => [AllPitches, .. Overall, .. BIPSafe, .. BIPOuts, .. BIPThrowingError];

        /// <summary>
        /// Builds a label from the selectors that are set, joined by " # ". Only one sub-row family
        /// is printed, chosen in the fixed order throw type, throw position, cutoff, accuracy. The
        /// branch depends on which sub-row is not None, not on the ThrowingRow value itself.
        /// </summary>
        public override string ToString()
        {
            // With ThrowingRow None the label is empty, whatever the other selectors hold.
            if (ThrowingRow !=ThrowingRowGeneraL.ThrowingRow.None)
            {
                if (ThrowTypeRow != ThrowingRowGeneraL.ThrowTypeRow.None)
                {
                    if (BipType != ThrowingRowGeneraL.BipType.None)
                    {
                        // The fly ball and bunt checks return the same text, so AllBuntAndFlyBalls
                        // is appended whenever GetAsFlyBall or GetAsBunt gives something other
                        // than None. Otherwise the label stops at BipType.
                        if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                        {
                            return $"{ThrowingRow} # {ThrowTypeRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                        {
                            return $"{ThrowingRow} # {ThrowTypeRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        return $"{ThrowingRow} # {ThrowTypeRow} # {BipType}";
                    }
                    // With ThrowingRow THROWTYPE, ThrowTypeRow Set and BipType None this gives
                    // "THROWTYPE # Set".
                    return $"{ThrowingRow} # {ThrowTypeRow}";
                }
                // Reached only when ThrowTypeRow is None, so a result with both a throw type and a
                // position shows just the throw type.
                if (ThrowPositionRow != ThrowingRowGeneraL.ThrowPositionRow.None)
                {
                    if (BipType != ThrowingRowGeneraL.BipType.None)
                    {
                        if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                        {
                            return $"{ThrowingRow} # {ThrowPositionRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                        {
                            return $"{ThrowingRow} # {ThrowPositionRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        return $"{ThrowingRow} # {ThrowPositionRow} # {BipType}";
                    }
                    return $"{ThrowingRow} # {ThrowPositionRow}";
                }
                // A cutoff label needs AsCutoffYesRow before BipType can appear; with
                // AsCutoffYesRow None the label is only ThrowingRow and AsCutoffRow.
                if (AsCutoffRow != ThrowingRowGeneraL.AsCutoffRow.None)
                {
                    if (AsCutoffYesRow != ThrowingRowGeneraL.AsCutoffYesRow.None)
                    {
                        if (BipType != ThrowingRowGeneraL.BipType.None)
                        {
                            if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                            {
                                return $"{ThrowingRow} # {AsCutoffRow} # {AsCutoffYesRow} # {BipType} # {AllBuntAndFlyBalls}";
                            }
                            if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                            {
                                return $"{ThrowingRow} # {AsCutoffRow} # {AsCutoffYesRow} # {BipType} # {AllBuntAndFlyBalls}";
                            }
                            return $"{ThrowingRow} # {AsCutoffRow} # {AsCutoffYesRow} # {BipType}";
                        }
                        return $"{ThrowingRow} # {AsCutoffRow} # {AsCutoffYesRow}";
                    }
                    return $"{ThrowingRow} # {AsCutoffRow}";
                }
                // Accuracy labels show OffTargetRow when it is set, and BipType is considered in
                // both cases.
                if (ThrowAccuracyRow != ThrowingRowGeneraL.ThrowAccuracyRow.None)
                {
                    if (OffTargetRow != ThrowingRowGeneraL.OffTargetRow.None)
                    {
                        if (BipType != ThrowingRowGeneraL.BipType.None)
                        {
                            if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                            {
                                return $"{ThrowingRow} # {ThrowAccuracyRow} # {OffTargetRow} # {BipType} # {AllBuntAndFlyBalls}";
                            }
                            if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                            {
                                return $"{ThrowingRow} # {ThrowAccuracyRow} # {OffTargetRow} # {BipType} # {AllBuntAndFlyBalls}";
                            }
                            return $"{ThrowingRow} # {ThrowAccuracyRow} # {OffTargetRow} # {BipType}";
                        }
                        return $"{ThrowingRow} # {ThrowAccuracyRow} # {OffTargetRow}";
                    }
                    if (BipType != ThrowingRowGeneraL.BipType.None)
                    {
                        if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                        {
                            return $"{ThrowingRow} # {ThrowAccuracyRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                        {
                            return $"{ThrowingRow} # {ThrowAccuracyRow} # {BipType} # {AllBuntAndFlyBalls}";
                        }
                        return $"{ThrowingRow} # {ThrowAccuracyRow} # {BipType}";
                    }
                    return $"{ThrowingRow} # {ThrowAccuracyRow}";
                }
                // No sub-row is set, so the label is ThrowingRow plus BipType, and
                // AllBuntAndFlyBalls when one of the checks passes.
                if (BipType != ThrowingRowGeneraL.BipType.None)
                {
                    if (AllBuntAndFlyBalls.GetAsFlyBall() != ThrowingRowGeneraL.AllFlyBalls.None)
                    {
                        return $"{ThrowingRow} # {BipType} # {AllBuntAndFlyBalls}";
                    }
                    if (AllBuntAndFlyBalls.GetAsBunt() != ThrowingRowGeneraL.AllBunts.None)
                    {
                        return $"{ThrowingRow} # {BipType} # {AllBuntAndFlyBalls}";
                    }
                    return $"{ThrowingRow} # {BipType}";
                }
                // With ThrowingRow OVERALL and every other selector None this gives "OVERALL",
                // since enum values print by name.
                return $"{ThrowingRow}";
            }
            return string.Empty;
        }
    }
}
