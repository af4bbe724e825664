using Pelberia.Baseball.Data;

namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Services;

using Asset = LanvaLix.Assets.Asset;
using Game = LanvaLix.Sport.Game;

/// <summary>
/// Ties a new recording's asset to the official game it was assigned to.
/// </summary>
public static class AssetGameExtensions
{
    public static void SetGame(this Asset asset, Game game)
    {
        asset.Game = game.ToGameRef();
    }
}
