/*
 * Builds the read-only folder tree for Sacs games. Arena folders are loaded from the repository
 * into the cache, while competition and season folders are built on request by static factories
 * for the content side. Folder ids are path strings from SacsFolderPath, with each level appending
 * a segment. Each folder's state carries a SacsModel and a SacsFakeDocumentRef whose FolderPath
 * names the parent. IsGameInFolder depends on these paths, testing whether a game's full path
 * begins with the folder id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Kernel;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Services.Sacs;
using LanvaLix;

namespace Pelberia.Editor.ViewModel.Panels.Folders;

public class SacsGamesFolderService(ISacsRepository sacsRepository)
    : ReadOnlyFolderServiceBase(), ISacsGamesFolderService
{
    private readonly ISacsRepository _sacsRepository = sacsRepository;

    /// <summary>
    /// Collects one folder per arena, all parented to the root permanent folder, and hands the
    /// whole list to LoadFoldersCache in one call; with no arenas the list is empty.
    /// </summary>
    public async Task LoadSacsGamesFolders()
    {
        Serilog.Log.Logger.Information($"Loading {nameof(LoadSacsGamesFolders)}");

        var allFolders = new List<FolderModel>();

        var arenas = await _sacsRepository.GetArenas(false);

        foreach (var arena in arenas)
        {
            var arenaFolderModel = CreateFolderModelForArena(arena, GetRootPermanentFolderId());
            allFolders.Add(arenaFolderModel);
        }
        
        LoadFoldersCache(allFolders);
    }

    /// <summary>
    /// Repository variant: the title is "City, Name" with no id suffix, and the parent ref is null
    /// while the parent id is the root passed in.
    /// </summary>
    private static FolderModel CreateFolderModelForArena(Arena arena, string rootId)
    {
        var id = SacsFolderPath.FromIds(arena.ArenaId);
        var title = $"{arena.City}, {arena.Name}";
        return new FolderModel(id, 0, title, rootId, false, new SacsFolderState(
            new SacsModel(arena.ArenaId, SacsModelType.Arena),
            id, title, null!
        ));
    }

    // for the content side, which has a different interface of SacsGameArena
    public static FolderModel? CreateFolderModelForArena(Editor.ViewModel.ViewModel.Panels.Content.SacsGameArena arena,
        string rootId)
    {
        // A null arena yields null, so callers must handle a missing folder.
        if (arena == null)
            return null;

        var id = SacsFolderPath.FromIds(arena.ArenaId);
        // Arena 7 gets id "arena:7;" and a title ending in " [7]".
        var title = $"{arena.City}, {arena.Name} [{arena.ArenaId}]";
        return new FolderModel(id, 0, title, rootId, false, new SacsFolderState(
            new SacsModel(arena.ArenaId, SacsModelType.Arena),
            id, title, null
        ));
    }

    // for the content side, which has a different interface of SacsCompetition
    public static FolderModel? CreateFolderModelForCompetition(
        Editor.ViewModel.ViewModel.Panels.Content.SacsCompetition competition, string arenaFolderId, long arenaId)
    {
        if (competition == null)
            return null;

        // Competition 3 under arena 7 gets id "arena:7;competition:3;". Its parent id is the arena
        // folder id from the caller, and its parent ref is built from arenaId.
        var path = SacsFolderPath.FromIds(arenaId, competition.CompetitionId);
        var title = $"{competition.Name} [{competition.CompetitionId}]";
        return new FolderModel(path, 0, title, arenaFolderId, false, new SacsFolderState(
            new SacsModel(competition.CompetitionId, SacsModelType.Competition),
            path, title, SacsFakeDocumentRef.CreateArenaParentRef(arenaId)
        ));
    }

    public static FolderModel? CreateFolderModelForSeason(Editor.ViewModel.ViewModel.Panels.Content.SacsSeason season,
        string competitionFolderId, long arenaId, long competitionId)
    {
        if (season == null)
            return null;

        // This extends the competition path, for example to "arena:7;competition:3;season:12;".
        // Nothing here checks that the ids match competitionFolderId.
        var path = SacsFolderPath.FromIds(arenaId, competitionId, season.SeasonId);
        var title = $"{season.SeasonYearDescription} [{season.SeasonId}]";
        return new FolderModel(path, 0, title, competitionFolderId, false, new SacsFolderState(
            new SacsModel(season.SeasonId, SacsModelType.Season),
            path, title, 
            SacsFakeDocumentRef.CreateCompetitionParentRef(arenaId, competitionId)
        ));
    }

    public bool IsGameInFolder(Editor.ViewModel.ViewModel.Panels.Content.SacsGameViewModel sacsGameViewModel,
        FolderModel folder)
    {
        var path = SacsFolderPath.FromSacsGameViewModel(sacsGameViewModel);
        var id = folder.Id;
        // Game 7/3/12 matches "arena:7;" and "arena:7;competition:3;". The trailing semicolon
        // keeps "arena:1;" from matching arena 12.
        return path.StartsWith(id);
    }
}

public static class SacsFolderPath
{
    public static string FromSacsGameViewModel(
        Editor.ViewModel.ViewModel.Panels.Content.SacsGameViewModel sacsGameViewModel)
    {
        // Arena, Competition and Season must all be set; a null one throws here.
        return FromIds(sacsGameViewModel.Arena.ArenaId, sacsGameViewModel.Competition.CompetitionId,
            sacsGameViewModel.Season.SeasonId);
    }

    public static string FromIds(long arenaId) => $"arena:{arenaId};";
    public static string FromIds(long arenaId, long competitionId) => $"arena:{arenaId};competition:{competitionId};";
    public static string FromIds(long arenaId, long competitionId, long seasonId) => $"arena:{arenaId};competition:{competitionId};season:{seasonId};";
}

public class SacsFakeDocumentRef : DocumentRef
{
    public string FolderPath { get; init; }
    
    private SacsFakeDocumentRef()
    {
    }

    /// <summary>
    /// These FolderPath strings repeat the SacsFolderPath formats, so a parent ref names the same
    /// path as its parent folder's id.
    /// </summary>
    public static SacsFakeDocumentRef? CreateArenaParentRef(long arenaId)
    {
        return new SacsFakeDocumentRef { FolderPath = $"arena:{arenaId};" };
    }

    public static SacsFakeDocumentRef? CreateCompetitionParentRef(long arenaId, long competitionId)
    {
        return new SacsFakeDocumentRef { FolderPath = $"arena:{arenaId};competition:{competitionId};" };
    }
}

public class SacsFolderState(SacsModel model, string id, string title, SacsFakeDocumentRef parent) : IFolderState
{
    public SacsModel Model { get; } = model;
    public string Id { get; } = id;
    public string Title { get; } = title;
    public DocumentRef ParentFolder { get; } = parent;
}

/// <summary>
/// Pairs an id with its level; as a record it compares by value.
/// </summary>
public record SacsModel(long Id, SacsModelType SacsModelType);
