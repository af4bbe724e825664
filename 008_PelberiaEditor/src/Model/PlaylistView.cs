/*
 * Named set of playlist columns, built only through Create. Create leaves Owner null, so every
 * view it builds reports itself as global.
 */
using Pelberia.Client.Validation;
using LanvaLix.Security;

namespace Pelberia.Editor.Model;

public class PlaylistView
{
    public string Name { get; private set; }
    public UserRef? Owner { get; private set; }
    public bool IsGlobal => Owner == null;
    public IEnumerable<BasePlaylistViewColumn> Columns { get; private set; }

    PlaylistView(string name, IEnumerable<BasePlaylistViewColumn> columns)
    {
        Name = name;
        Columns = columns;
    }

    public static PlaylistView Create(string name, IEnumerable<BasePlaylistViewColumn> columns) => new PlaylistView(name, columns);
}
