/*
 * Turns a ComboBox into a four-entry action menu: index 0 runs SelectGamesCommand, 1 runs
 * ClearCommand, 2 and 3 flip the two-way ShowColors and ShowComparisonRow flags, and the selection
 * is then cleared so the same entry can be picked again. When a bound command is a ReactiveUI
 * command, its CanExecute stream drives enablement: SelectGamesCommand gates the whole combo box,
 * ClearCommand gates three cached items. These subscriptions are rebuilt when a command property
 * changes or the control joins the logical tree, and disposed when it leaves.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Mixins;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Reflection.Metadata;
using System.Reactive.Disposables;
using System.Security.Cryptography;
using Avalonia.Controls.Templates;

namespace TelvaRia.App.Views.Shared;

public class CompareComboBox : UserControl
{
    private readonly ComboBox _comboBox;
    private readonly ComboBoxItem _clearItem;
    private readonly ComboBoxItem _showColorsItem;
    private readonly ComboBoxItem _showComparisonRowItem;
    private object _comboContent;
    private System.Windows.Input.ICommand _selectGamesCommand;
    private System.Windows.Input.ICommand _clearCommand;
    private bool _showColors;
    private bool _showComparisonRow;
    /// <summary>
    /// Live CanExecute subscriptions, at most one per command; each Subscribe method disposes the
    /// old one before replacing it, and detaching disposes both.
    /// </summary>
    private IDisposable? _canExecuteSelectGamesSubscription;
    private IDisposable? _canExecuteClearSubscription;

    public static readonly DirectProperty<CompareComboBox, object> ComboContentProperty =
        AvaloniaProperty.RegisterDirect<CompareComboBox, object>(
            nameof(ComboContent),
            c => c.ComboContent,
            (c, v) => c.ComboContent = v,
            defaultBindingMode: BindingMode.OneWay);

    public static readonly DirectProperty<CompareComboBox, System.Windows.Input.ICommand> SelectGamesCommandProperty =
    AvaloniaProperty.RegisterDirect<CompareComboBox, System.Windows.Input.ICommand>(
        nameof(SelectGamesCommand),
        c => c.SelectGamesCommand,
        (c, v) => c.SelectGamesCommand = v);

    public static readonly DirectProperty<CompareComboBox, System.Windows.Input.ICommand> ClearCommandProperty =
        AvaloniaProperty.RegisterDirect<CompareComboBox, System.Windows.Input.ICommand>(
            nameof(ClearCommand),
            c => c.ClearCommand,
            (c, v) => c.ClearCommand = v);

    /// <summary>
    /// Two-way by default, so the toggles in OnComboSelectionChanged write back to whatever the
    /// property is bound to; ShowComparisonRow is registered the same way.
    /// </summary>
    public static readonly DirectProperty<CompareComboBox, bool> ShowColorsProperty =
        AvaloniaProperty.RegisterDirect<CompareComboBox, bool>(
            nameof(ShowColors),
            c => c.ShowColors,
            (c, v) => c.ShowColors = v,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly DirectProperty<CompareComboBox, bool> ShowComparisonRowProperty =
        AvaloniaProperty.RegisterDirect<CompareComboBox, bool>(
            nameof(ShowComparisonRow),
            c => c.ShowComparisonRow,
            (c, v) => c.ShowComparisonRow = v,
            defaultBindingMode: BindingMode.TwoWay);

    public CompareComboBox()
    {
        InitializeComponent();

        // Cache reference to ComboBox and ComboBoxItems
        _comboBox = this.FindControl<ComboBox>("ComboBox");
        // GetObservable emits the current index at once and then on each change, so
        // OnComboSelectionChanged also runs here; any index outside 0 to 3, such as -1, only
        // schedules a reset.
        _comboBox.GetObservable(SelectingItemsControl.SelectedIndexProperty)
                 .Subscribe(OnComboSelectionChanged);

        _clearItem = this.FindControl<ComboBoxItem>("ClearItem");
        _showColorsItem = this.FindControl<ComboBoxItem>("ShowColorsItem");
        _showComparisonRowItem = this.FindControl<ComboBoxItem>("ShowComparisonRowItem");

        // Subscribe to property changes for commands
        this.GetObservable(SelectGamesCommandProperty)
            .Subscribe(_ => SubscribeToSelectGamesCommandCanExecute());

        // Fires immediately with the current value and again on each reassignment, so a newly
        // bound command's CanExecute replaces the previous subscription.
        this.GetObservable(ClearCommandProperty)
            .Subscribe(_ => SubscribeToClearCommandCanExecute());
    }
    private void InitializeComponent()
    {
            AvaloniaXamlLoader.Load(this);
    }

    public object ComboContent
    {
        get => _comboContent;
        set => SetAndRaise(ComboContentProperty, ref _comboContent, value);
    }

    public System.Windows.Input.ICommand SelectGamesCommand
    {
        get => _selectGamesCommand;
        set => SetAndRaise(SelectGamesCommandProperty, ref _selectGamesCommand, value);
    }

    public System.Windows.Input.ICommand ClearCommand
    {
        get => _clearCommand;
        set => SetAndRaise(ClearCommandProperty, ref _clearCommand, value);
    }

    public bool ShowColors
    {
        get => _showColors;
        set => SetAndRaise(ShowColorsProperty, ref _showColors, value);
    }

    public bool ShowComparisonRow
    {
        get => _showComparisonRow;
        set => SetAndRaise(ShowComparisonRowProperty, ref _showComparisonRow, value);
    }

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        SubscribeToSelectGamesCommandCanExecute();
        SubscribeToClearCommandCanExecute();
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromLogicalTree(e);
        // Stops the commands' CanExecute streams from updating this control after it leaves the
        // tree; reattaching resubscribes from the current command properties.
        _canExecuteSelectGamesSubscription?.Dispose();
        _canExecuteClearSubscription?.Dispose();
    }

    /// <summary>
    /// Example: choosing index 2 while ShowColors is false sets it true, then the posted reset
    /// returns SelectedIndex to -1; that reset calls this method again with -1, which matches no
    /// case and posts a reset that changes nothing.
    /// </summary>
    private void OnComboSelectionChanged(int selectedIndex)
    {
        // Handle the selection based on the index
        switch (selectedIndex)
        {
            case 0:
                ExecuteCommand(SelectGamesCommand);
                break;
            case 1:
                ExecuteCommand(ClearCommand);
                break;
            case 2:
                ShowColors = !ShowColors;
                break;
            case 3:
                ShowComparisonRow = !ShowComparisonRow;
                break;
        }

        // Reset the selected index to -1 after handling the selection
        Dispatcher.UIThread.Post(() =>
        {
            // Posted rather than set inline so the ComboBox finishes its own selection handling
            // first; without it, picking the same entry twice would not change SelectedIndex and
            // nothing would run.
            _comboBox.SelectedIndex = -1;
        }, DispatcherPriority.Normal);
    }

    private void ExecuteCommand(System.Windows.Input.ICommand command)
    {
        // A null command or one whose CanExecute(null) is false is skipped silently; non-reactive
        // commands rely on this check alone, since their enablement is not tracked.
        if (command != null && command.CanExecute(null))
        {
            command.Execute(null);
        }
    }

    private void SubscribeToSelectGamesCommandCanExecute()
    {
        _canExecuteSelectGamesSubscription?.Dispose();

        // Only IReactiveCommand exposes an observable CanExecute; any other ICommand leaves the
        // combo box's IsEnabled as it last was.
        if (SelectGamesCommand is IReactiveCommand reactiveCommand)
        {
            _canExecuteSelectGamesSubscription = reactiveCommand.CanExecute
                .Subscribe(canExecute =>
                {
                    // Toggle IsEnabled of the ComboBox based on whether the command can execute
                    _comboBox.IsEnabled = canExecute;
                });
        }
    }

    private void SubscribeToClearCommandCanExecute()
    {
        _canExecuteClearSubscription?.Dispose();

        if (ClearCommand is IReactiveCommand reactiveCommand)
        {
            // Applies the clear command's CanExecute to the three cached items, while the whole
            // combo box stays governed separately by SelectGamesCommand.
            _canExecuteClearSubscription = reactiveCommand.CanExecute
                .Subscribe(ToggleIsEnabledForComboItems);
        }
    }

    private void ToggleIsEnabledForComboItems(bool isEnabled)
    {
        _clearItem.IsEnabled = isEnabled;
        _showColorsItem.IsEnabled = isEnabled;
        _showComparisonRowItem.IsEnabled = isEnabled;
    }
}
