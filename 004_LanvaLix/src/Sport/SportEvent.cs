/*
 * Describes a sport event with a name, description, start and end times, a duration and a typed
 * reference. Duration is stored apart from the times and is not derived from them. Attributes are
 * a list of string pairs, and the reference adds a type and a sport to a document reference.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Sport
{
  public class SportEvent
  {

    public string Name { get; set; }

    public string Description { get; set; }

    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public int Duration { get; set; }

    public SportEventRef Event { get; set; }

    public List<SportEventAttribute> Attributes { get; set; }
  }

  public class SportEventAttribute
  {
    public string K { get; set; }
    public string V { get; set; }
  }

  public class SportEventRef : DocumentRef
  {
    public string Type { get; set; }
    public DocumentRef Sport { get; set; }
  }

}
