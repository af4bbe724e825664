/*
 * Checks two rules of the LanvaLix API model. A Team converts implicitly to a TeamRef that carries
 * its keys and names and the ids of its conference, division and sport, and a null Team converts
 * to null. A PermissionGroupRef still writes its Type when the JSON serializer is told to drop
 * default values.
 */
using LanvaLix;
using LanvaLix.Security;
using LanvaLix.Sport;
using Newtonsoft.Json;

namespace Pelberia.Tests.LanvaLix;

// The API model points from one record to another through references built from the full records.
public class ReferenceTests
{
    [Fact]
    public void TeamBecomesAReferenceCarryingItsKeysAndNames()
    {
        var team = new Team
        {
            Id = "t1", Iid = 7, Name = "Hawks", FullName = "River Hawks", Abbreviation = "RH",
            Conference = new MonikerRef { Id = "c1" }, Division = new MonikerRef { Id = "d1" },
            Sport = new DocumentRef("s1"), League = new MonikerRef { Id = "l1" },
        };

        // The implicit conversion copies Abbreviation into the reference's Abbr member; the tuple
        // below checks all five keys and names in one assertion.
        TeamRef reference = team;

        Assert.Equal(("t1", 7u, "Hawks", "River Hawks", "RH"), (reference.Id, reference.Iid, reference.Name, reference.FullName, reference.Abbr));
        Assert.Equal(("c1", "d1", "s1"), (reference.Conference.Id, reference.Division.Id, reference.Sport.Id));
        // Casting the null through Team makes the user-defined conversion run on a null Team, and
        // it has to hand back null rather than throw.
        Assert.Null((TeamRef)(Team)null);
    }

    [Fact]
    public void PermissionGroupTypeIsWrittenEvenWhenItIsTheDefault()
    {
        // With DefaultValueHandling.Ignore, Json.NET leaves out any member equal to its default;
        // the expected "Type":0 shows Logger is the zero value, so finding it proves the member is
        // written anyway.
        var json = JsonConvert.SerializeObject(
            new PermissionGroupRef { Id = "g1", Type = PermissionGroupType.Logger },
            new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

        Assert.Contains("\"Type\":0", json);
    }
}
