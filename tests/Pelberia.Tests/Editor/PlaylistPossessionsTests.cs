using System.Runtime.Serialization;
using Pelberia.Client.Editor.Api.Data;

namespace Pelberia.Tests.Editor;

public class PlaylistPossessionsTests
{
    // A playlist reply written out and read back the way the editor service's reply is read keeps
    // each possession's game date.
    [Fact]
    public void A_playlist_reply_read_back_keeps_the_game_date()
    {
        var gameDate = new DateTime(2024, 3, 1, 19, 30, 0);
        var reply = new EditorResultOfPossessionsCollection
        {
            Possessions = new List<tblPossessions> { new() { dtGameDate = gameDate } },
            Segments = new List<tblPossessionSegment>()
        };
        var serializer = new DataContractSerializer(typeof(EditorResultOfPossessionsCollection), "EditorResultOfPossessionsCollection", "http://tempuri.org/");
        using var xml = new StringWriter();
        using (var writer = System.Xml.XmlWriter.Create(xml))
            serializer.WriteObject(writer, reply);

        var read = EditorResultOfPossessionsCollection.Deserialize(xml.ToString());

        Assert.Equal(gameDate, Assert.Single(read.Possessions).dtGameDate);
    }
}
