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
    }
}
