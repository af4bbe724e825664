/*
 * Tests SelectionDialogViewModel through a small subclass that supplies its tabs and a
 * hand-written tab that keeps its choices in a list. Both brokers are built over a Splat container
 * that has the reactive MVVM manager registered before the dialog is made. The tab raises
 * PropertyChanged for ResultItemsCount after each choice, and that is the only change notice it
 * gives the dialog.
 */
using System.ComponentModel;
using System.Reactive;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Mvvm.Reactive;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using ReactiveUI;

namespace Pelberia.Tests.Editor;

public class SelectionDialogTests
{
    // The selection dialog returns each tab's chosen items under the tab's plural name, lists a
    // result group only for the tabs with a choice, and can be accepted once any tab has one.
    [Fact]
    public async Task The_result_holds_each_tabs_choices_and_accepting_needs_one()
    {
        var container = new SplatDependencyInjectionContainer();
        container.RegisterSingleton<IMvvmManager, ReactiveMvvmManager>();
        Tab players = new("Players"), tags = new("Tags");
        var dialog = new Dialog(new InfrastructureBroker(container), new AppBroker(container), players, tags);
        // Initialize runs before any check; afterwards the first tab given is expected to be the
        // selected one.
        await dialog.Initialize();

        Assert.Same(players, dialog.SelectedTab);
        Assert.False(dialog.AcceptCommand.CanExecute(null));

        players.Choose("Ann");
        players.Choose("Bo");

        Assert.Equal(2, dialog.TotalItemsSelected);
        Assert.True(dialog.AcceptCommand.CanExecute(null));
        Assert.Equal(["Players"], dialog.TabsResultGroups.Select(g => g.Name));
        var result = dialog.GetResult();
        Assert.Equal(["Ann", "Bo"], result["Players"]);
        Assert.Empty(result["Tags"]);
    }

    /// <summary>
    /// Hands the base dialog the tabs passed in, through the only member it overrides.
    /// </summary>
    private sealed class Dialog(InfrastructureBroker infrastructure, AppBroker app, params ISelectionTabViewModel[] tabs)
        : SelectionDialogViewModel(infrastructure, app)
    {
        protected override IEnumerable<ISelectionTabViewModel> GetAllTabs() => tabs;
    }

    /// <summary>
    /// A tab whose four names all equal the given name and whose result is the chosen items in the
    /// order chosen. Members the test never reads return null.
    /// </summary>
    private sealed class Tab(string name) : ISelectionTabViewModel
    {
        private readonly List<object> _chosen = new();
        public event PropertyChangedEventHandler? PropertyChanged;
        public string PluralName => name;
        public string SingularName => name;
        public string PluralGroupName => name;
        public string SingularGroupName => name;
        public int ResultItemsCount => _chosen.Count;
        public bool CanAddNewItems => false;
        public object[] GetResult() => _chosen.ToArray();
        public Task Initialize() => Task.CompletedTask;
        public IEnumerable<object> Results => _chosen;
        public bool IsInitializing { get; set; }
        public string GetDisplayText(object item) => item.ToString()!;
        public bool GetIsSelected(object item) => _chosen.Contains(item);
        /// <summary>
        /// Returns a group even when nothing is chosen, so dropping the Tags group from
        /// TabsResultGroups is left to the dialog.
        /// </summary>
        public SelectionTabResultGroup[] GetResultGroups() => [new(this, name, null!, _chosen, [])];
        public IDelegateCommand<object> RemoveFromResultCommand => null!;
        public ReactiveCommand<Unit, Unit> AddNewItemCommand => null!;
        public string IconResourceName => null!;

        public void Choose(object item)
        {
            _chosen.Add(item);
            // Names ResultItemsCount, the property whose change the dialog's total and
            // AcceptCommand are checked against.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResultItemsCount)));
        }
    }
}
