/*
 * Immutable key naming a game within an edit by edit id, game Iid and game id; equality and the
 * hash both use all three fields, so it can serve as a dictionary or set key.
 */
using HashCodeGenerator = Pelberia.HashCodeGenerator;

namespace Pelberia.Editor.Infrastructure.Services.Content;

public class GameInEditIdentifier
{
    public readonly uint GameIid;
    public readonly string GameId;
    public readonly string EditId;

    public GameInEditIdentifier(string editId, uint gameIid, string gameId)
    {
        this.GameIid = gameIid;
        this.GameId = gameId;
        this.EditId = editId;
    }

    public override bool Equals(object obj)
    {
        // Null or any other type gives false.
        return obj is GameInEditIdentifier o && this.Equals(o);
    }

    private bool Equals(GameInEditIdentifier other)
    {
        return this.GameIid == other.GameIid &&
               this.GameId == other.GameId &&
               this.EditId == other.EditId;
    }

    public override int GetHashCode()
    {
        // The hash uses the same three fields as equality, so equal identifiers always hash alike.
        return HashCodeGenerator.CombineMany(GameId, GameIid, EditId);
    }
}
