/*
 * Gives a team report row for a customer team. It holds names, conference, division and league as
 * strings, plus integer ids for the team, sport, league, conference and division.
 */
namespace LanvaLix.Sport.Reports
{
  public class CustomerTeam
  {
    public string _id { get; set; }
    public uint Iid { get; set; }
    public string Name { get; set; }
    public string Division { get; set; }
    public string FullName { get; set; }
    public string Conference { get; set; }
    public string League { get; set; }

    public uint SportIID { get; set; }
    public uint LeagueIID { get; set; }
    public uint ConferenceIID { get; set; }
    public uint DivisionIID { get; set; }
  }
}
