/*
 * Holds the displayed details of one media asset, and every property setter raises a ReactiveUI
 * change notification. One constructor fills everything from an asset model. The other builds a
 * placeholder from just a lookup ID, which UpdateData later fills from an IAssetInfo. Equals
 * compares asset IDs only, so a placeholder matches a full instance with the same ID.
 */
using System;

using ReactiveUI;
using Pelberia.Client.Media;
using Pelberia.Editor.Infrastructure.Extensions;
using LanvaLix.Assets;
using static Pelberia.Editor.Model.Constants;

namespace Pelberia.Editor.ViewModel.Media;

public class AssetInfoViewModel : ReactiveObject, IAssetLookup, IEquatable<IAssetLookup>
{
    private static readonly string Resolving = "[Resolving]";
    private static readonly string Invalid = "[Invalid]";

    /// <summary>Production ctor from an Asset model</summary>
    public AssetInfoViewModel(LanvaLix.Assets.Asset assetModel, string availability = "")
    {
        AssetID = assetModel.AssetId;
        Creator = assetModel.User?.Username;
        Name = assetModel.Name;
        SizeOnDisk = assetModel.SizeOnDisk;
        CreatedDate = assetModel.Created;
        LastModifiedDate = assetModel.Updated;
        Availability = availability;

        // The checks run in order: practice wins over exhibition, and exhibition wins over game. A
        // model flagged as both practice and game therefore shows "Practice".
        if (assetModel.IsPractice)
        {
            Game = "Practice";
        }
        else if (assetModel.IsExhibition)
        {
            Game = "Exhibition";
        }
        else if (assetModel.IsGame)
        {
            // With no game attached, the label is "Game". Otherwise it is the game's teams, with
            // "Unknown" passed as the fallback.
            Game = assetModel.Game == null ? "Game" : assetModel.Game.GetGameTeamsOrDefault("Unknown");
        }
        else
        {
            Game = CommonTexts.NotAvailable;
        }
    }

    public AssetInfoViewModel(IAssetLookup assetLookup)
    {
        AssetID = assetLookup.AssetID;
        // UpdateData looks for this marker to know the name has not been resolved yet.
        Name = Resolving;
        Game = CommonTexts.NotAvailable;
    }

    public string AssetID { get; private set; }

    public bool Equals(IAssetLookup other)
    {
        if (other == null)
        {
            return false;
        }

        return this.AssetID == other.AssetID;
    }

    public string Name
    {
        get => _name;
        set => this.RaiseAndSetIfChanged(ref _name, value);
    }

    public string Creator
    {
        get => _creator;
        set => this.RaiseAndSetIfChanged(ref _creator, value);
    }

    public string Game
    {
        get => _game;
        set => this.RaiseAndSetIfChanged(ref _game, value);
    }

    public string Availability
    {
        get => _availability;
        set => this.RaiseAndSetIfChanged(ref _availability, value);
    }

    public string Status
    {
        get => _status;
        set => this.RaiseAndSetIfChanged(ref _status, value);
    }

    public DateTime CreatedDate
    {
        get => _createdDate;
        set => this.RaiseAndSetIfChanged(ref _createdDate, value);
    }

    public DateTime LastModifiedDate
    {
        get => _lastModifiedDate;
        set => this.RaiseAndSetIfChanged(ref _lastModifiedDate, value);
    }

    public long SizeOnDisk
    {
        get => _sizeOnDisk;
        set => this.RaiseAndSetIfChanged(ref _sizeOnDisk, value);
    }

    private string _name;
    private string _creator;
    private string _game;
    private string _availability;
    private string _status;
    private DateTime _createdDate;
    private DateTime _lastModifiedDate;
    private long _sizeOnDisk;

    internal void UpdateData(IAssetInfo info)
    {
        // The name is replaced only when it is empty or still the marker, so a name from the model
        // constructor is kept. An empty incoming name becomes "[Invalid]".
        if (string.IsNullOrEmpty(this.Name) || this.Name == Resolving)
        {
            this.Name = string.IsNullOrEmpty(info.Name) ? Invalid : info.Name;
        }

        // The default DateTime means "not set". The placeholder constructor leaves it that way, so
        // only the first update fills it.
        if (this.LastModifiedDate == default)
        {
            this.LastModifiedDate = info.LastModifiedDate;
        }

        // Status and size are overwritten on every update.
        this.Status = info.IsLive ? "Live" : string.Empty;
        this.SizeOnDisk = info.SizeOnDisk;
    }
}
