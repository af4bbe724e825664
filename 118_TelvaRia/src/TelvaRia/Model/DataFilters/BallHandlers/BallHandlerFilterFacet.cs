using System.Reactive.Linq;
using ReactiveUI;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.Games;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.BallHandlers;

/// <summary>
/// Represents ball handler filter facet.
/// </summary>
public class BallHandlerFilterFacet : ValueFilterFacet<HeatMapShot, Player>
{
    private bool _prePass;
    private bool _postPass;


    /// <summary>
    /// Constructs ball handler filter facet.
    /// </summary>
    public BallHandlerFilterFacet(IDataFilter parent, Player model, IValueFilterPredicate<HeatMapShot, Player> predicate)
        : base(parent, model, predicate)
    {
        // Must run in the constructor so the option rules hold from the first selection change.
        SetupSelectionDependencies();
    }


    /// <summary>
    /// See <see cref="DataFilterFacet{TFiltrationData,TModel}.Name"/>
    /// </summary>
    public override string Name
    {
        get
        {
            // An unselected facet shows only the player, with no option suffix.
            if (!IsSelected)
            {
                return Model.ToString() ?? string.Empty;
            }

            var selections = new List<string>();

            if (PrePass)
            {
                selections.Add("Pre-Pass");
            }

            if (PostPass)
            {
                selections.Add("After-Pass");
            }

            // With both options set the name reads, for example, "Smith (Pre-Pass, After-Pass)".
            var subname = string.Join(", ", selections);
            return $"{Model} ({subname})";
        }
    }
    
    /// <summary>
    /// Gets or sets flag show if filter used in pre-pass mode.
    /// </summary>
    public bool PrePass
    {
        get => _prePass;
        set => this.RaiseAndSetIfChanged(ref _prePass, value);
    }

    /// <summary>
    /// Gets or sets flag show if filter used in post-pass mode.
    /// </summary>
    public bool PostPass
    {
        get => _postPass;
        set => this.RaiseAndSetIfChanged(ref _postPass, value);
    }    
    
    
    private void SetupSelectionDependencies()
    {
        /* 
         * Implemeting following logic for Filter options selection:
         * - filter unchecked (deselected)            -> then all options are not selected
         * - filter checked  (selected) with no option selected -> then [Post-pass] option is selected.
         * - filter checked  (selected) with some option selected -> then - nothing changed.
         * - deselect option [Pre-pass] -> if [Post-pass] is selected. then - nothing changed, else - deselect filter also.
         * - deselect option [Post-pass] -> if [Pre-pass] is selected. then - nothing changed, else - deselect filter also.
         * - select option [Pre-pass] or [Post-pass] which was not selected before - filter becomes selected.
         */
        
        // Change filter state depending on its selection.
        this.WhenAnyValue(vm => vm.IsSelected)
            .Subscribe(value =>
            {
                // Deselecting clears both options; each change fires the option handler below,
                // which then sees no option set.
                if (!value)
                {
                    PrePass  = false;
                    PostPass = false;
                    return;
                }

                // When user selects tag and both preselected and post selected are false preselect postpass.
                if (!(PrePass || PostPass))
                {
                    PrePass  = false;
                    PostPass = true;
                }
            });

        // Subscribe for checking option states changes independantly 
        var onPrePassChanged  = this.WhenAnyValue(vm => vm.PrePass).CombineWithPrevious().Where(v => v.Item1 != v.Item2);
        // CombineWithPrevious pairs the previous and new values, and the Where drops pairs where
        // the value did not change.
        var onPostPassChanged = this.WhenAnyValue(vm => vm.PostPass).CombineWithPrevious().Where(v => v.Item1 != v.Item2);
        _ = onPrePassChanged.Merge(onPostPassChanged)
                            .Subscribe(v =>
                                       {
                                           // Turning on either option selects the facet.
                                           if (!v.Item1 && v.Item2)
                                           {
                                               IsSelected = true;
                                           }
                                           // Turning off the last remaining option deselects the
                                           // facet, so a selected facet never has both options
                                           // off.
                                           if (v.Item1 && !v.Item2 &&
                                               !PrePass & !PostPass)
                                           {
                                               IsSelected = false;
                                           }
                                       });
    }
}
