/*
 * Keeps three radio buttons and the two-way bindable ComparisonSelection property in step, in both
 * directions. The constructor loads the XAML, then builds the button-to-value mapping, which both
 * sync methods read. Checking a button copies its value into the property, and a property change
 * checks the matching button. SetAndRaise notifies only when the value actually differs, so each
 * direction settles after one round trip instead of looping. A click on the custom button also
 * sets ShowGamesSelection on the view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Reactive;
using TelvaRia.Core.ViewModels.Filters.Games;
using Pelberia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace TelvaRia.App.Views.Filters;

public partial class GamesComparisonFilterView : NavigationViewBase<GamesComparisonFilterViewModel>
{
    /// <summary>
    /// Pairs each radio button with the selection it stands for; both sync methods take the first
    /// matching pair.
    /// </summary>
    private readonly List<(RadioButton, ComparisonSelection)> _buttonsMapping;
    private ComparisonSelection _comparisonSelection;

    public GamesComparisonFilterView()
    {
        InitializeComponent();

        _buttonsMapping = GetButtonsSelectionMapping();

        // Only true emissions pass, so unchecking the previously checked button does not trigger a
        // second sync.
        _buttonsMapping
            .Select(i => i.Item1.GetObservable(ToggleButton.IsCheckedProperty))
            .Merge()
            .Where(v => v == true)
            .Subscribe(_ => SyncPropertyWithButtons());

        // The property observable emits its current value on subscription, so the buttons are
        // synced once right away.
        this
            .GetObservable(ComparisonSelectionProperty)
            .Where(_ => _buttonsMapping != null)
            .Subscribe(_ => SyncButtonsWithProperty());

        var customButton = this.FindControl<RadioButton>("ButtonCustom");

        // Click fires on every click, even when the custom button is already checked and its
        // IsChecked stream stays silent, so the selection panel can be reopened.
        Observable
            .FromEventPattern<RoutedEventArgs>(h => customButton.Click += h, h => customButton.Click -= h)
            .Where(_ => ViewModel != null)
            .Subscribe(_ => ViewModel.ShowGamesSelection = true);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    /// <summary>
    /// Two-way by default, so a value set from the buttons is written back to the bound source.
    /// </summary>
    public static readonly DirectProperty<GamesComparisonFilterView, ComparisonSelection> ComparisonSelectionProperty =
        AvaloniaProperty.RegisterDirect<GamesComparisonFilterView, ComparisonSelection>(nameof(ComparisonSelection),
            c => c.ComparisonSelection, (c, v) => c.ComparisonSelection = v, defaultBindingMode: BindingMode.TwoWay);

    public ComparisonSelection ComparisonSelection
    {
        get => _comparisonSelection;
        set => SetAndRaise(ComparisonSelectionProperty, ref _comparisonSelection, value);
    }

    private List<(RadioButton, ComparisonSelection)> GetButtonsSelectionMapping()
    {
        var buttonAll = this.FindControl<RadioButton>("ButtonAll");
        var buttonOpponent = this.FindControl<RadioButton>("ButtonOpposite");
        var buttonCustom = this.FindControl<RadioButton>("ButtonCustom");

        return new List<(RadioButton, ComparisonSelection)>
        {
            (buttonAll, ComparisonSelection.Own),
            (buttonOpponent, ComparisonSelection.Opponent),
            (buttonCustom, ComparisonSelection.Custom),
        };
    }

    /// <summary>
    /// Copies the value of the first checked button into the property.
    /// </summary>
    private void SyncPropertyWithButtons()
    {
        var checkedButton = _buttonsMapping.FirstOrDefault(m => m.Item1.IsChecked.GetValueOrDefault());

        // The pattern rejects only a pair with a null button and the value Own; any other pair,
        // found or not, writes its value.
        if (checkedButton is not { Item1: null, Item2: ComparisonSelection.Own })
        {
            ComparisonSelection = checkedButton.Item2;
        }
    }

    /// <summary>
    /// Checks the button mapped to the current property value, which lets the radio group uncheck
    /// the others.
    /// </summary>
    private void SyncButtonsWithProperty()
    {
        var checkedButton = _buttonsMapping.FirstOrDefault(m => m.Item2 == ComparisonSelection);

        if (checkedButton is not { Item1: null, Item2: ComparisonSelection.Own })
        {
            checkedButton.Item1.IsChecked = true;
        }
    }
}
