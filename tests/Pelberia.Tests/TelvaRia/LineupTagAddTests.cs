/*
 * Builds the offensive lineup tag view model on a real message bus, with a resolver that only
 * knows how to make OffensiveLineupFilter. It shows the tag's view in a headless window, adds a
 * player facet once the view is up, ticks it, presses Add, and inspects what the tags state
 * provider publishes.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using TelvaRia.App.Views.TagQueryBuilder;
using TelvaRia.Core.Services.StateProvider.Tags;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags.Lineup;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.Games;
using Pelberia.Common;
using EntityId = Pelberia.Baseball.Model.EntityId;

using static Pelberia.Tests.TelvaRia.SavedStatesTests;

namespace Pelberia.Tests.TelvaRia;

public class LineupTagAddTests
{
    // The offensive lineup tag's players come in after the view opened (as the team filter loads
    // them); a player ticked there makes Add hand the player on to the expression.
    [AvaloniaFact]
    public void A_player_ticked_in_the_offensive_lineup_tag_is_added_by_add()
    {
        using var styles = new FilterViewsTests.ProgramStyles();
        var bus = new MessageBus();
        var tags = new MessageBusTagsStateProvider(bus);
        var added = new List<AddMultipleTagsArgs>();
        // Subscribing before anything is pressed records every published AddMultipleTagsArgs. The
        // final check demands exactly one, holding exactly one tag.
        tags.AddMultipleTagsToBuilder.AsObservable(this, false).Subscribe(added.Add);
        var resolver = new ModernDependencyResolver();
        resolver.Register(() => new OffensiveLineupFilter(), typeof(OffensiveLineupFilter));
        var vm = new OffensiveLineupTagViewModel(new DataFiltersFactory(resolver), new ApplicationStateProvider(bus),
            new MessageBusAppliedFiltersStateProvider(bus), tags, Make<IFilterFacetsServiceFactory>()) { MessageBoxService = Make<IMessageBoxService>() };
        var view = new LineupTagView { DataContext = vm };
        new Window { Width = 900, Height = 700, Content = view }.Show();
        // Each RunJobs drains queued dispatcher work, so bindings and the visual tree are current
        // before the next step searches them.
        Dispatcher.UIThread.RunJobs();

        vm.Model.CreateFacets(new[] { new Player(new EntityId("p", 9)) { FirstName = "Ann", LastName = "Lee" } });
        Dispatcher.UIThread.RunJobs();
        // The new player's box is taken to be the first CheckBox in the view's visual tree.
        view.GetVisualDescendants().OfType<CheckBox>().First().IsChecked = true;
        Dispatcher.UIThread.RunJobs();
        var add = view.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Add"));
        // Checked before pressing, so a disabled Add fails here rather than later as an empty
        // published list.
        Assert.True(add.IsEffectivelyEnabled);
        Press(add);

        var tag = Assert.IsType<OffensiveLineupFilter>(Assert.Single(Assert.Single(added).Tags));
        // Exactly one facet may be selected, and it must be a LineupFilterFacet marked OnCourt.
        Assert.True(Assert.IsType<LineupFilterFacet>(tag.AllFacets.Single(f => f.IsSelected)).OnCourt);
    }
}
