/*
 * Holds the data for one recorded shot (ids, court coordinates, outcome and situation flags, and
 * linked Player and Game objects) and derives display values from them. ShotString builds a label
 * from the shot type, Distance, the make/miss and foul flags, and the shooter's number and name.
 * Distance and IsUnderBasket read only iPosX and iPosY, and strTeamName picks a name from game
 * based on bHome. Player and game must be assigned before ShotString or strTeamName is read. The
 * two play-string properties return an assigned override, otherwise the matching raw string.
 */
using System;

namespace HeatMap.Model.Entities
{
    public class Shot
    {
        /// <summary>
        /// Override for arrPlayString; while null, the getter falls back to arrString1.
        /// </summary>
        private string _arrPlayString = null;
        /// <summary>
        /// Alias over iGameQuarterID, so both names read and write the same value.
        /// </summary>
        public uint iGameQuarter
        {
            get { return iGameQuarterID; }
            set { iGameQuarterID = value; }
        }

        public Player Player { get; set; }
        public Player DefensePlayer { get; set; }
        public Player SmallDefensePlayer { get; set; }
        public Player BigDefensePlayer { get; set; }
        public Game game { get; set; }
        public Player FromPlayer { get; set; }
        public Player AssistPlayer { get; set; }

        /// <summary>
        /// Example: type 428, Distance 5, miss, attempt 2, shooting foul gives "#&lt;number&gt;
        /// &lt;name&gt; &gt; Jumper &gt; 5' &gt; Miss 2 &gt; Foul"; type 427, made, attempt 1 gives
        /// "#&lt;number&gt; &lt;name&gt; &gt; Dunk &gt; Make 1".
        /// </summary>
        public string ShotString
        {
            get
            {
                string strOut = "";
                bool bWriteDistance = true;

                #region Event Detail
                if (iShotTypeID == 406)
                    strOut = "Hook";
                if (iShotTypeID == 423)
                {
                    strOut = "Tip";
                    bWriteDistance = false;
                }
                if (iShotTypeID == 424 || iShotTypeID == 425)
                {
                    strOut = "Layup";
                    bWriteDistance = false;
                }
                if (iShotTypeID == 426)
                {
                    strOut = "Alley-oop";
                    bWriteDistance = false;
                }
                if (iShotTypeID == 427)
                {
                    strOut = "Dunk";
                    bWriteDistance = false;
                }
                if (iShotTypeID == 428 || iShotTypeID == 429)
                    strOut = "Jumper";
                if (iShotTypeID == 430)
                    strOut = "Runner";
                #endregion

                string strDistance = this.Distance.ToString();

                // The separator is added only after a label, so an unlabeled shot starts directly
                // with the distance or the result.
                if (strOut != "")
                    strOut = strOut + " > ";
                if (bWriteDistance)
                    strOut = strOut + strDistance + "' > ";

                strOut = strOut + (bShotMade ? "Make" : "Miss") + " " + iFGAttempt.ToString();

                if (bShootingFoul)
                    strOut = strOut + " > Foul";

                // Player is dereferenced here, so a null Player throws.
                return "#" + this.Player.iNumber.ToString() + " " + this.Player.PlayerName + " > " + strOut;
            }
        }

        public int Distance
        {
            get
            {
                // The cast applies to the square root before the integer division, so both steps
                // truncate: (30, 40) gives 50 / 10 = 5, and (35, 40) gives 53 / 10 = 5.
                return (int)Math.Sqrt(iPosX * iPosX + iPosY * iPosY) / 10;
            }
        }

        public bool IsUnderBasket
        {
            get
            {
                // This is a square test on both axes, not a radius: (20, -20) is inside, while
                // (21, 0) is outside even though it is closer to the origin.
                return (Math.Abs((double)iPosX) < 21 && Math.Abs((double)iPosY) < 21);
            }
        }

        public string strTeamName
        {
            get
            {
                // A false bHome selects team B's short name and true selects team A's; game must
                // be non-null.
                if (this.bHome == false)
                    return game.strTeamShortNameB;
                else
                    return game.strTeamShortNameA;
            }
        }

        public string arrPlayString
        {
            get
            {
                if (_arrPlayString != null)
                    return _arrPlayString;
                else
                    return arrString1;
            }
            // Assigning null clears the override and restores the fallback to arrString1.
            set { _arrPlayString = value; }
        }

        /// <summary>
        /// Override for strPlayString, with the same null fallback pattern, here to strString1.
        /// </summary>
        private string _strPlayString = null;
        public string strPlayString
        {
            get
            {
                if (_strPlayString != null)
                    return _strPlayString;
                else
                    return strString1;
            }
            // Assigning null clears the override and restores the fallback to strString1.
            set { _strPlayString = value; }
        }

        public uint iGameID { get; set; }
        public uint iPossessionEventID { get; set; }
        public string strString1 { get; set; }
        public string arrString1 { get; set; }
        public uint iGameQuarterID { get; set; }
        public string strGameClock { get; set; }
        public uint iPlayerID { get; set; }
        public uint iAssistPlayerID { get; set; }
        public uint iFromPlayerID { get; set; }
        public uint iDefensePlayerID { get; set; }
        public uint iSmallDefensePlayerID { get; set; }
        public uint iBigDefensePlayerID { get; set; }
        public uint iFromRootNodeID { get; set; }
        public uint iBlockPlayerID { get; set; }
        public uint iRootNodeID { get; set; }
        public uint iShotTypeID { get; set; }
        public uint iFGAttempt { get; set; }
        public uint iFGMade { get; set; }
        public uint iFTAttempt { get; set; }
        public uint iFTMade { get; set; }
        /// <summary>
        /// These coordinates feed Distance and IsUnderBasket.
        /// </summary>
        public double iPosX { get; set; }
        public double iPosY { get; set; }
        public uint iShotMade { get; set; }
        /// <summary>
        /// ShotString reads this flag for make/miss, not iShotMade.
        /// </summary>
        public bool bShotMade { get; set; }
        public bool bZone { get; set; }
        public bool bShootingFoul { get; set; }
        public uint iFoulingPlayerID { get; set; }
        public bool bDoubled { get; set; }
        public bool bUnguarded { get; set; }
        public bool bGuarded { get; set; }
        public bool bAllSpotUp { get; set; }
        public bool bHardDoubled { get; set; }
        public bool bJumpShooter { get; set; }
        public bool bToBasket { get; set; }
        public bool bLongShot { get; set; }
        public bool bSideOOB { get; set; }
        public bool bEndOOB { get; set; }
        public bool bTimeout { get; set; }
        public bool bBallDelivered { get; set; }
        public bool bRMPickPop { get; set; }
        public bool bRMRollsToBasket { get; set; }
        public bool bRMSlipsThePick { get; set; }
        public bool bHome { get; set; }
        /// <summary>
        /// Nullable, so a block state can stay unset rather than being forced to false.
        /// </summary>
        public bool? bBlocked { get; set; }
        public uint iAssetID { get; set; }
        public uint iHomeScore { get; set; }
        public uint iAwayScore { get; set; }
        public bool bShotUnderlined { get; set; }
        /// <summary>
        /// Nullable, so a direction can stay unset rather than being forced to false.
        /// </summary>
        public bool? bHomeTeamGoesLeft { get; set; }
        public string strFromTableName { get; set; }


        public bool bNoCoordinate { get; set; }

        public bool IsBallDelivered { get; set; }
        public bool IsInternational { get; set; }
        public bool bRunner { get; set; }
        public int iShotPosition { get; set; }

        public bool bFullCourtPress { get; set; }
        public bool bTurnover { get; set; }
        public int? iSpread { get; set; }
    }
}
