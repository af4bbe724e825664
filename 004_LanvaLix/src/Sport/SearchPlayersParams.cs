/*
 * Searches players by first name, last name and birth date. BirthDate is not nullable, so the
 * parameterless constructor leaves it at DateTime.MinValue.
 */
using System;

namespace LanvaLix.Sport
{
  public class SearchPlayersParams
  {
    public SearchPlayersParams(string firstName, string lastName, DateTime birthDate)
    {
      FirstName = firstName;
      LastName = lastName;
      BirthDate = birthDate;
    }

    public SearchPlayersParams()
    {
    }

    public string FirstName { get; set; }
    public string LastName { get; set; }
    public DateTime BirthDate { get; set; }
  }
}
