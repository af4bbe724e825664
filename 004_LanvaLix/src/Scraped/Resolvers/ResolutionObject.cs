/*
 * Scores one candidate entity in a resolution, with its matching points and a message.
 */
namespace LanvaLix.Scraped.Resolvers
{
  public class ResolutionObject<TModelType> where TModelType : ApiEntity
  {
    public int MatchingPoints { get; set; }
    public string Message { get; set; }
    public TModelType Object { get; set; }
  }

}
