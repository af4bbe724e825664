/*
 * Computes field-goal statistics over a set of filtered shots and raises property-changed
 * notifications for them. ProcessFilteredShots calls its base version first, then counts attempts,
 * makes and misses overall and for two- and three-point attempts, derives percentages rounded to
 * one decimal, and may replace those numbers with an MGFGPSStatData taken from DefaultValue or
 * CustomDefaultValueCallback. RaiseShotsChanged then announces each statistic, and
 * GetShotsForProperty returns the shots behind a named statistic. MGPlayTypeStatInfo and
 * MGPlayerStatInfo subclass it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HeatMap.Model;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace Pelberia.HeatMap.Model
{
    public class MGFGPStatInfoBase : MGStatInfo
    {
        /// <summary>
        /// Called on every ProcessFilteredShots with this instance. When set, it alone decides the
        /// override: a non-null result replaces the computed numbers even if the filter removed
        /// shots, null means no override, and DefaultValue is ignored.
        /// </summary>
        public Func<MGFGPStatInfoBase, MGFGPSStatData> CustomDefaultValueCallback { get; set; }

        /// <summary>
        /// Applied only when no callback is set, AllShotsCount equals ShotsCount, and there are
        /// shots.
        /// </summary>
        public MGFGPSStatData DefaultValue { get; set; }

        /// <summary>
        /// Recomputed by each ProcessFilteredShots call; false until the first one.
        /// </summary>
        public bool UseDefaultValue { get; private set; }

        public MGFGPStatInfoBase(string name)
        {
            Name = name;
            UseDefaultValue = false;
        }

        /// <summary>
        /// One decimal place, using Math.Round's default midpoint-to-even rule.
        /// </summary>
        private double RoundPercent(double value)
        {
            return Math.Round(value, 1);
        }

        #region Public Methods

        /// <summary>
        /// Returns a deferred query over Shots using the same predicates as ProcessFilteredShots;
        /// unknown names return all shots. When an override has replaced the numbers, the count
        /// returned can differ from the statistic shown.
        /// </summary>
        public IEnumerable<HeatMapShot> GetShotsForProperty(string property) 
        {
            switch (property)
            {
                case "FGmiss":
                    return Shots.Where(s => s.iFGAttempt > 0 && !s.bShotMade);
                case "FGM":
                    return Shots.Where(s => s.iFGAttempt > 0 && s.bShotMade);
                case "FGA":
                    return Shots.Where(s => s.iFGAttempt != 0);
                case "FGmiss2":
                    return Shots.Where(s => s.iFGAttempt == 2 && !s.bShotMade);
                case "FGM2":
                    return Shots.Where(s => s.iFGAttempt == 2 && s.bShotMade);
                case "FGA2":
                    return Shots.Where(s => s.iFGAttempt == 2);
                case "FGmiss3":
                    return Shots.Where(s => s.iFGAttempt == 3 && !s.bShotMade);
                case "FGM3":
                    return Shots.Where(s => s.iFGAttempt == 3 && s.bShotMade);
                case "FGA3":
                    return Shots.Where(s => s.iFGAttempt == 3);
                case "TotalPoints":
                    return Shots.Where(s => s.iFGMade > 0 || s.iFTMade != 0).Select(s => s);
                default:
                    return Shots;
            }
        }

        #endregion

        #region Overriden Methods

        protected override void ProcessFilteredShots()
        {
            // Runs first; everything below reads Shots, ShotsCount, AllShotsCount and HasShots
            // after it returns.
            base.ProcessFilteredShots();

            UseDefaultValue = AllShotsCount == ShotsCount;
            var hasCustomDefaultValue = UseDefaultValue;
            var defaultValue = DefaultValue;
            // Without a callback the override needs every shot kept; with one, only a non-null
            // result matters.
            if (CustomDefaultValueCallback != null)
            {
                defaultValue = CustomDefaultValueCallback(this);
                hasCustomDefaultValue = defaultValue != null;
            }
            if (HasShots)
            {
                FGA = Shots.Where(s => s.iFGAttempt != 0).Count();
                FGM = Shots.Where(s => s.iFGAttempt > 0 && s.bShotMade).Count();
                // Misses are derived, not counted, so FGA equals FGM plus FGmiss.
                FGmiss = FGA - FGM;

                int FTM = (int)Shots.Sum(s => s.iFTMade);
                // Example: FGM 4, FGA 9 gives 44.444..., rounded to 44.4; a zero FGA yields 0
                // instead of dividing.
                FGP = FGA > 0 ? RoundPercent((double)(FGM / (double)FGA) * 100.0) : 0;

                TotalPoints = (int)Shots.Sum(s => s.iFGMade + s.iFTMade);
                // Removes free throws from the total, divides by FGA and halves the percentage.
                // Example: TotalPoints 17, FTM 3, FGA 10 gives 14 / 10 * 100 / 2 = 70.0.
                AFGP = FGA > 0 ? RoundPercent((double)((TotalPoints - FTM) / (double)FGA) * 100.0 / 2.0) : 0;

                FGA2 = Shots.Where(s => s.iFGAttempt == 2).Count();
                FGM2 = Shots.Where(s => s.iFGAttempt == 2 && s.bShotMade).Count();
                FGmiss2 = FGA2 - FGM2;
                FGP2 = FGA2 > 0 ? RoundPercent(FGM2 / (double)FGA2 * 100.0) : 0;

                FGA3 = Shots.Where(s => s.iFGAttempt == 3).Count();
                FGM3 = Shots.Where(s => s.iFGAttempt == 3 && s.bShotMade).Count();
                FGmiss3 = FGA3 - FGM3;
                FGP3 = FGA3 > 0 ? RoundPercent(FGM3 / (double)FGA3 * 100.0) : 0;

                // Denominators differ: SFP divides by ShotsCount, AND1P and BLKP by FGA, FASTP by
                // FGM; each is 0 when its guard fails.
                SFP = (ShotsCount > 0 && FGA > 0) ? RoundPercent(Shots.Where(s => s.IsShoutingFoul).Count() / (double)ShotsCount * 100.0) : 0;
                AND1P = (ShotsCount > 0 && FGA > 0) ? RoundPercent(Shots.Where(s => s.IsAndOneShot).Count() / (double)FGA * 100.0) : 0;
                BLKP = (ShotsCount > 0 && FGA > 0) ? RoundPercent(Shots.Where(s => s.IsBlockedShot).Count() / (double)FGA * 100.0) : 0;
                FASTP = (ShotsCount > 0 && FGM > 0) ? RoundPercent(Shots.Where(s => s.IsFromAssist).Count() / (double)FGM * 100.0) : 0;

                // Integer counts, ShotsCount included, are copied as given, while FGP, FGP2 and
                // FGP3 are rounded. Being inside the HasShots branch, an empty filter still shows
                // zeros.
                if (hasCustomDefaultValue && defaultValue != null)
                {
                    ShotsCount = defaultValue.ShotsCount;
                    TotalPoints = defaultValue.TotalPoints;
                    FGA = defaultValue.FGA;
                    FGM = defaultValue.FGM;
                    FGmiss = defaultValue.FGmiss;
                    FGP = RoundPercent(defaultValue.FGP);
                    FGA2 = defaultValue.FGA2;
                    FGM2 = defaultValue.FGM2;
                    FGmiss2 = defaultValue.FGmiss2;
                    FGP2 = RoundPercent(defaultValue.FGP2);
                    FGA3 = defaultValue.FGA3;
                    FGM3 = defaultValue.FGM3;
                    FGmiss3 = defaultValue.FGmiss3;
                    FGP3 = RoundPercent(defaultValue.FGP3);
                    // double.MinValue keeps the computed value. A new MGFGPSStatData holds 0 in
                    // these fields, so leaving one unset overrides it with 0.
                    if (defaultValue.AFGP != double.MinValue)
                    {
                        AFGP = RoundPercent(defaultValue.AFGP);
                    }
                    if (defaultValue.SFP != double.MinValue)
                    {
                        SFP = RoundPercent(defaultValue.SFP);
                    }
                    if (defaultValue.AND1P != double.MinValue)
                    {
                        AND1P = RoundPercent(defaultValue.AND1P);
                    }
                    if (defaultValue.BLKP != double.MinValue)
                    {
                        BLKP = RoundPercent(defaultValue.BLKP);
                    }
                    if (defaultValue.FASTP != double.MinValue)
                    {
                        FASTP = RoundPercent(defaultValue.FASTP);
                    }
                }
            }
            else 
            {
                // Every statistic is zeroed; ShotsCount is not touched here.
                TotalPoints = 0;
                AFGP = 0;
                FGM = 0;
                FGP = 0;
                FGM = 0;
                FGP = 0;
                FGA = 0;
                FGmiss = 0;
                FGA2 = 0;
                FGM2 = 0;
                FGmiss2 = 0;
                FGP2 = 0;
                FGA3 = 0;
                FGM3 = 0;
                FGmiss3 = 0;
                FGP3 = 0;
                SFP = 0;
                AND1P = 0;
                BLKP = 0;
                FASTP = 0;
            }
        }

        public override void RaiseShotsChanged()
        {
            // Base notifications come first; a new statistic property needs its name added here to
            // be announced.
            base.RaiseShotsChanged();
            RaisePropertyChanged("AFGP");
            RaisePropertyChanged("TotalPoints");
            RaisePropertyChanged("FGmiss");
            RaisePropertyChanged("FGM");
            RaisePropertyChanged("FGA");
            RaisePropertyChanged("FGP");

            RaisePropertyChanged("FGmiss2");
            RaisePropertyChanged("FGM2");
            RaisePropertyChanged("FGA2");
            RaisePropertyChanged("FGP2");

            RaisePropertyChanged("FGmiss3");
            RaisePropertyChanged("FGM3");
            RaisePropertyChanged("FGA3");
            RaisePropertyChanged("FGP3");

            RaisePropertyChanged("FGP3");
            RaisePropertyChanged("SFP");
            RaisePropertyChanged("AND1P");
            RaisePropertyChanged("BLKP");
            RaisePropertyChanged("FASTP");
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Setters are protected, so values come from ProcessFilteredShots or subclasses.
        /// </summary>
        public int TotalPoints { get; protected set; }
        public int FGmiss { get; protected set; }
        public double AFGP { get; protected set; }
        public int FGmiss2 { get; protected set; }
        public int FGM2 { get; protected set; }
        public int FGA2 { get; protected set; }
        public double FGP2 { get; protected set; }
        public int FGmiss3 { get; protected set; }
        public int FGM3 { get; protected set; }
        public int FGA3 { get; protected set; }
        public double FGP3 { get; protected set; }
        public double SFP { get; protected set; }
        public double AND1P { get; protected set; }
        public double BLKP { get; protected set; }
        public double FASTP { get; protected set; }
        public double PossessionsCount { get; protected set; }

        #endregion
    }

    /// <summary>
    /// Override values for MGFGPStatInfoBase, given through DefaultValue or returned by
    /// CustomDefaultValueCallback.
    /// </summary>
    public class MGFGPSStatData
    {
        /// <summary>
        /// Use the default ShotsCount property if necessary.
        /// </summary>
        public int ShotsCount { get; set; }
        public int TotalPoints { get; set; }
        public int FGmiss { get; set; }
        public int FGM { get; set; }
        public int FGA { get; set; }
        public double FGP { get; set; }
        /// <summary>
        /// Set AFGP, SFP, AND1P, BLKP or FASTP to double.MinValue to keep the computed value; every
        /// other field replaces its counterpart.
        /// </summary>
        public double AFGP { get; set; }
        public int FGmiss2 { get; set; }
        public int FGM2 { get; set; }
        public int FGA2 { get; set; }
        public double FGP2 { get; set; }
        public int FGmiss3 { get; set; }
        public int FGM3 { get; set; }
        public int FGA3 { get; set; }
        public double FGP3 { get; set; }
        public double SFP { get; set; }
        public double AND1P { get; set; }
        public double BLKP { get; set; }
        public double FASTP { get; set; }
    }
}
