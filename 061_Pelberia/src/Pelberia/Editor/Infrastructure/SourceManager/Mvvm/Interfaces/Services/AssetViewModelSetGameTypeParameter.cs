/*
 * A readonly value type that carries an asset view model and a game type together, built either
 * through the constructor or through init-only properties. It gives field-by-field value equality,
 * a matching hash code, a record-style ToString and a Deconstruct method, so two instances with
 * the same asset and game type are interchangeable.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;


namespace Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Interfaces.Services;


public readonly struct AssetViewModelSetGameTypeParameter
    : System.IEquatable<AssetViewModelSetGameTypeParameter>
{
    private readonly AssetViewModel asset;
    private readonly GameType gameType;

    public AssetViewModelSetGameTypeParameter(AssetViewModel Asset, GameType GameType)
    {
        asset = Asset;
        gameType = GameType;
    }

    /// <summary>
    /// Init accessors may assign the readonly backing fields because they run only while the value
    /// is being initialized, so an object initializer can set Asset after the constructor has run.
    /// </summary>
    public AssetViewModel Asset { get => asset; init => asset = value; }
    public GameType GameType { get => gameType; init => gameType = value; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("AssetViewModelSetGameTypeParameter");
        sb.Append(" { ");
        // PrintMembers always returns true, so the closing space is always written, giving text
        // like "AssetViewModelSetGameTypeParameter { Asset = a, GameType = g }".
        if (PrintMembers(sb))
        {
            sb.Append(' ');
        }
        sb.Append('}');
        return sb.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append("Asset = ");
        // The object overload of StringBuilder.Append writes nothing for a null asset, leaving
        // "Asset = " followed directly by the game type part.
        builder.Append(this.Asset);
        builder.Append(", GameType = ");
        builder.Append(GameType.ToString());
        return true;
    }

    public static bool operator !=(AssetViewModelSetGameTypeParameter left, AssetViewModelSetGameTypeParameter right) => !(left == right);

    public static bool operator ==(AssetViewModelSetGameTypeParameter left, AssetViewModelSetGameTypeParameter right) => left.Equals(right);

    public override int GetHashCode()
        => EqualityComparer<AssetViewModel>.Default.GetHashCode(asset) * -1521134295 + EqualityComparer<GameType>.Default.GetHashCode(gameType);

    /// <summary>
    /// A null or any non-matching type yields false before the unboxing cast runs.
    /// </summary>
    public override bool Equals(object? obj) => obj is AssetViewModelSetGameTypeParameter && Equals((AssetViewModelSetGameTypeParameter)obj);

    public bool Equals(AssetViewModelSetGameTypeParameter other)
        => EqualityComparer<AssetViewModel>.Default.Equals(asset, other.asset) && EqualityComparer<GameType>.Default.Equals(gameType, other.gameType);

    public void Deconstruct(out AssetViewModel Asset, out GameType GameType)
    {
        Asset = this.Asset;
        GameType = this.GameType;
    }
}
