/*
 * Specifies one search condition as a field, a string or integer enum value, and an operator.
 */
namespace LanvaLix.Scraped.Core
{
  public class SearchSpecification
  {
    /// <summary>
    /// When no operator is given, Operator defaults to Contains.
    /// </summary>
    public SearchSpecification()
    {
      Operator = ScrapedDataSearchOperator.Contains;
    }

    public string Field { get; set; }
    public string Value { get; set; }
    public int? EnumValue { get; set; }
    public ScrapedDataSearchOperator Operator { get; set; }
  }
}
