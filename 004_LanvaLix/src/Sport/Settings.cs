/*
 * Holds a list of PeriodInfo entries. Each entry is keyed by integer season and competition values
 * and carries three more integer settings.
 */
using System.Collections.Generic;

namespace LanvaLix.Sport
{
  public class Settings
  {
    public List<PeriodInfo> perinf { get; set; }
  }

  public class PeriodInfo
  {
    public int season { get; set; }
    public int competition { get; set; }
    public int numperrp { get; set; }
    public int minperrp { get; set; }
    public int minperet { get; set; }
  }

}
