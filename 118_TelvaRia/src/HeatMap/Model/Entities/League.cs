using System.Collections.Generic;

namespace HeatMap.Model.Entities
{
    public class League
    {
        public uint iLeagueID { get; set; }
        public string strLeagueName { get; set; }
    }

    public class Division
    {
        public uint iDivisionID { get; set; }
        public string strDivisionName { get; set; }
    }

    public class GameSubType
    {
        public uint iGameSubTypeID { get; set; }
        public string strGameSubType { get; set; }
    }
}

namespace HeatMap.Model.Entities
{
    public class DivisionGroup
    {
        public uint iDivisionGroupID { get; set; }
        public string strDivisionGroupName { get; set; }

        // The division groups of Canadian college basketball (CCAA and CIS / U Sports), which play
        // on a FIBA court. Their ids are not in the tree, so the sets are empty until they are
        // added here; such games get their periods through the game's IsCanadianCollegeHome.
        public static readonly HashSet<uint> CanadianCollegiateAthleticAssociationIDs = new HashSet<uint>();
        public static readonly HashSet<uint> CanadianInteruniversitySportIDs = new HashSet<uint>();
    }
}
