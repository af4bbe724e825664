/*
 * Loads arena folders through a games folder service backed by a proxy repository, then checks the
 * tree's shape and how a selection maps to a model id. The arena becomes one child folder under
 * the Desktop root, named from its city and name. The two permanent folders stay as roots in the
 * order they were added. Selecting the root gives no model id, while selecting the arena folder
 * gives a path built from arena id 7.
 */
using System.Reflection;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Editor.ViewModel.Panels.Folders;
using Pelberia.Editor.ViewModel.Services.Sacs;

namespace Pelberia.Tests.EditorApp;

public class FolderTreeRulesTests
{
    [Fact]
    public async Task Loaded_folders_hang_under_the_root_folder_which_has_no_model_folder()
    {
        var service = new SacsGamesFolderService(ArenasRepository.With(new Arena { ArenaId = 7, City = "Oslo", Name = "Hall" }));
        service.AddPermanentFolder("root", "Desktop");
        service.AddPermanentFolder("all", "Display all");
        using var tree = new SacsGamesFoldersViewModel("Camera Folders", service,
            new FolderViewModelFactory("root", "all", _ => { }), []);

        await service.LoadSacsGamesFolders();

        var root = tree.GetFolder("root")!;
        Assert.Equal("Oslo, Hall", Assert.Single(root.Folders).Name);
        Assert.Equal(["root", "all"], tree.RootFolders.Select(f => f.Id));
        tree.SelectedFolder = root;
        Assert.Null(tree.GetSelectedFolderModelId());
        tree.SelectedFolder = root.Folders[0];
        Assert.Equal(SacsFolderPath.FromIds(7), tree.GetSelectedFolderModelId());
    }

    /// <summary>
    /// Answers only GetArenas, with a task holding the stored list; any other call throws
    /// NotSupportedException naming the method.
    /// </summary>
    public class ArenasRepository : DispatchProxy
    {
        private List<Arena> _arenas = [];

        public static ISacsRepository With(params Arena[] arenas)
        {
            var repository = Create<ISacsRepository, ArenasRepository>();
            ((ArenasRepository)(object)repository)._arenas = [.. arenas];
            return repository;
        }

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) =>
            targetMethod?.Name == nameof(ISacsRepository.GetArenas)
                ? Task.FromResult(_arenas)
                : throw new NotSupportedException(targetMethod?.Name);
    }
}
