/*
 * Names a sport as an API entity.
 */
namespace LanvaLix.Sport
{
  public class Sport : ApiEntity
  {
    public string Name { get; set; }
  }

}
