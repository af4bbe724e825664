/*
 * Holds the outcome of matching a scraped item against stored entities of TModelType. It records
 * whether a match was found or a new object is needed, the matched object, the scored candidates,
 * messages, and the resulting status.
 */
using System.Collections.Generic;
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped.Resolvers
{
  public class ResolutionContainer<TModelType> where TModelType : ApiEntity
  {
    public bool IsMatched { get; set; }
    public bool NewObject { get; set; }
    public ResolutionObject<TModelType> MatchedObject { get; set; }
    public IList<ResolutionObject<TModelType>> Candidates { get; set; }
    public IList<string> ResolutionMessages { get; set; }
    public ScrapedItemStatus ResolvedStatus { get; set; }
  }
}
