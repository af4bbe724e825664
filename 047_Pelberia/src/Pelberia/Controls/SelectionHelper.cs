/*
 * Adds selection behaviours to Avalonia list controls and DataGrids through attached properties.
 * The static constructor hooks each property's change and defers setup through
 * InvokeAfterLayoutUpdatedIfNeeded, except IsSelectionEnabled, which applies at once.
 * Subscriptions are kept in private attached properties so that a second setup can be skipped or
 * the old one disposed, and they end on DetachedFromLogicalTree. The behaviours forward selection
 * changes to a command, sync selection with ISelectableModel.IsSelected, mirror a container's
 * selection into a ToggleButton, block DataGrid selection, and re-raise plain clicks as
 * Ctrl-clicks.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Selection;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using DynamicData;
using DynamicData.Binding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using ReactiveUI;
using Pelberia.Common;
using System.Reactive.Disposables;
using static Pelberia.Helpers;
using System.Reactive.Concurrency;
using System.Reflection;

namespace Pelberia.Controls
{
    public class SelectionHelper : AvaloniaObject
    {
        public static AttachedProperty<ICommand> ToggleSelectItemCommandProperty = AvaloniaProperty.RegisterAttached<SelectionHelper, Control, ICommand>("ToggleSelectItemCommand");
        /// <summary>
        /// Holds the command subscription so that ToggleSelectItemCommand can tell it has already
        /// run for this control.
        /// </summary>
        private static AttachedProperty<IDisposable> _ToggleSelectItemCommandPropertyData_Property = AvaloniaProperty.RegisterAttached<SelectionHelper, Control, IDisposable>("_ToggleSelectItemCommandPropertyData_", null, false);
        /// <summary>
        /// Holds the CompositeDisposable of the current model-sync subscriptions, so that changing
        /// the mode disposes the old set first.
        /// </summary>
        private static AttachedProperty<IDisposable> _BindSelectionToSelectableModelIsSelectedData_Property = AvaloniaProperty.RegisterAttached<SelectionHelper, Control, IDisposable>("_BindSelectionToSelectableModelIsSelectedData_", null, false);
        /// <summary>
        /// Records that the PointerPressed handler was added, so that repeated
        /// SetAddToggleSelection(true) calls add it only once.
        /// </summary>
        private static AttachedProperty<bool> _AddToggleSelectionHandlerAdded_Property = AvaloniaProperty.RegisterAttached<SelectionHelper, DataGrid, bool>("_AddToggleSelectionHandlerAdded_");
        public static AttachedProperty<BindingMode> BindSelectionToSelectableModelIsSelectedProperty = 
            AvaloniaProperty.RegisterAttached<SelectionHelper, Control, BindingMode>("BindSelectionToSelectableModelIsSelected");
        public static AttachedProperty<bool> BindIsCheckedToContainerIsSelectedProperty = 
            AvaloniaProperty.RegisterAttached<SelectionHelper, ToggleButton, bool>("BindIsCheckedToContainerIsSelected");
        public static AttachedProperty<bool> IsSelectionEnabledProperty = 
            AvaloniaProperty.RegisterAttached<SelectionHelper, DataGrid, bool>("IsSelectionEnabled", defaultValue: true);
        public static AttachedProperty<bool> AddToggleSelectionProperty = 
            AvaloniaProperty.RegisterAttached<SelectionHelper, DataGrid, bool>("AddToggleSelection");
        /// <summary>
        /// Reads the non-public Selection property through reflection, for SelectingItemsControls
        /// that are not a ListBox.
        /// </summary>
        private static readonly PropertyInfo SelectionProperty = typeof(SelectingItemsControl).GetProperty("Selection", BindingFlags.NonPublic | BindingFlags.Instance);

        static SelectionHelper()
        {
            ToggleSelectItemCommandProperty.Changed.AddClassHandler<Control>((t, e) =>
            {
                // Any other control type fails at once, when the property is set, rather than
                // later.
                if (t is not (SelectingItemsControl or DataGrid)) throw new NotSupportedException("SelectingItemsControl or DataGrid only is supported!");
                t.InvokeAfterLayoutUpdatedIfNeeded(() => ToggleSelectItemCommand(t));
            });

            BindSelectionToSelectableModelIsSelectedProperty.Changed.AddClassHandler<Control>((t, e) =>
            {
                if (t is not (SelectingItemsControl or DataGrid)) throw new NotSupportedException("SelectingItemsControl or DataGrid only is supported!");
                t.InvokeAfterLayoutUpdatedIfNeeded(() => BindSelectionToSelectableModelIsSelected(t, (BindingMode)e.NewValue));
            });

            BindIsCheckedToContainerIsSelectedProperty.Changed.AddClassHandler<ToggleButton>((t, e) =>
            {
                t.InvokeAfterLayoutUpdatedIfNeeded(() => BindIsCheckedToContainerIsSelected(t));
            });

            IsSelectionEnabledProperty.Changed.AddClassHandler<DataGrid>((s, args) =>
            {
                // A NewValue that is not a bool becomes false, which disables selection.
                IsSelectionEnabled(s, (args.NewValue as bool?).GetValueOrDefault());
            });
        }

        #region ToggleSelectItemCommandProperty

        public static void SetToggleSelectItemCommand(Control target, ICommand value)
        {
            target.SetValue(ToggleSelectItemCommandProperty, value);
        }

        public static ICommand GetToggleSelectItemCommand(Control target)
        {
            return target.GetValue(ToggleSelectItemCommandProperty);
        }

        private static void ToggleSelectItemCommand(Control target)
        {
            bool active = false;

            // Runs once per control. A later command change still takes effect, because the
            // handler reads the current value on each event.
            if (target.GetValue(_ToggleSelectItemCommandPropertyData_Property) != null) return;


            // The active flag drops SelectionChanged events that are raised while the command
            // runs, so a command that changes the selection does not call itself again.
            var d = Observable.FromEventPattern<SelectionChangedEventArgs>(target, "SelectionChanged").Where(_ => !active).Subscribe(v =>
            {
                active = true;
                var command = GetToggleSelectItemCommand(target);
                if (command == null) { active = false; return; }

                // Holds the control's Items and not its selection. Cast is lazy, so Contains
                // checks the items as they are when the removed items are looped.
                IEnumerable<object> prevSelectedItem = (target as DataGrid)?.Items.Cast<object>() ??
                                                             ((SelectingItemsControl)target).Items.Cast<object>();


                foreach (var item in v.EventArgs.AddedItems)
                {
                    // An added item runs the command unless it is a model that is already
                    // selected. For example, a model whose IsSelected was set to true before the
                    // view selected it is not toggled a second time.
                    if (item is not ISelectableModel im || im.IsSelected == false)
                    {
                        command.Execute(item);
                    }
                        
                }

                foreach (var item in v.EventArgs.RemovedItems)
                {
                    // A removed item that is no longer in Items, such as one deleted from the
                    // source, does not run the command.
                    if (prevSelectedItem.Contains(item))
                    {
                        // Mirrors the added case: a model whose IsSelected is already false is
                        // skipped.
                        if (item is not ISelectableModel im || im.IsSelected == true)
                        {
                            command.Execute(item);
                        }
                    }
                }

                active = false;
            });

            // Take(1) disposes the subscription on the first detach only.
            Observable.FromEventPattern(target, "DetachedFromLogicalTree").Take(1).Subscribe(_ =>
            {
                d.Dispose();
            });

            target.SetValue(_ToggleSelectItemCommandPropertyData_Property, d);
        }
        #endregion

        #region BindSelectionToSelectableModelIsSelectedProperty

        public static void SetBindSelectionToSelectableModelIsSelected(Control target, BindingMode value)
        {
            target.SetValue(BindSelectionToSelectableModelIsSelectedProperty, value);
        }

        public static BindingMode GetBindSelectionToSelectableModelIsSelected(Control target)
        {
            return target.GetValue(BindSelectionToSelectableModelIsSelectedProperty);
        }

        private static void BindSelectionToSelectableModelIsSelected(Control target, BindingMode mode)
        {
            // Disposing the previous set first means that setting the mode again replaces the
            // subscriptions instead of stacking them.
            target.GetValue(_BindSelectionToSelectableModelIsSelectedData_Property)?.Dispose();
            CompositeDisposable cd = new CompositeDisposable();
            target.SetValue(_BindSelectionToSelectableModelIsSelectedData_Property, cd);
            bool active = false;
            var property = ItemsControl.ItemsSourceProperty;
            // Each new ItemsSource becomes a change set of ISelectableModel, and Switch drops the
            // old source. AutoRefresh re-evaluates the Filter when IsSelected changes, so a model
            // becoming selected appears as an Add and one becoming deselected as a Remove, each
            // paired with its index. A non-model item fails the Cast. Changes are collected for 50
            // ms and applied together.
            target.GetObservable(property)!.Select(i => ((IEnumerable<object>)i!).ToObservableChangeSetEx().Cast<ISelectableModel>())
                .Switch().AutoRefresh(v => v.IsSelected).Transform((model, index) => (model, index!)).Filter(v => v.model.IsSelected)
                .Where(_ => !active).Buffer(TimeSpan.FromMilliseconds(50)).FlattenBufferResult().Subscribe(v =>
                {
                    // Setting active here stops the TwoWay handler from writing back the selection
                    // changes that this update causes.
                    active = true;
                    var items = v.Flatten();

                    if (target is SelectingItemsControl sic)
                    {
                        UpdateSelectionFromSelectableModel(sic, items);
                    }
                    else if(target is DataGrid dg)
                    {
                        UpdateSelectionFromSelectableModel(dg, items);
                    }

                    active = false;
                }).DisposeWith(cd);



            // In TwoWay mode the view's selection changes are written back to the models. The
            // foreach casts each item, so a non-model item throws InvalidCastException.
            if (mode == BindingMode.TwoWay)
            {
                Observable.FromEventPattern<SelectionChangedEventArgs>(target, "SelectionChanged").Where(_ => !active).Subscribe(a =>
                {
                    active = true;

                    foreach (ISelectableModel item in a.EventArgs.AddedItems)
                    {
                        item.IsSelected = true;
                    }

                    foreach (ISelectableModel item in a.EventArgs.RemovedItems)
                    {
                        item.IsSelected = false;
                    }

                    active = false;
                }).DisposeWith(cd);
            }

            // Disposing cd on detach also ends this subscription, since it belongs to the same
            // set.
            Observable.FromEventPattern(target, "DetachedFromLogicalTree").Subscribe( _ =>
            {
                cd.Dispose();
            }).DisposeWith(cd);
        }

        private static void UpdateSelectionFromSelectableModel(SelectingItemsControl target, IEnumerable<ItemChange<(ISelectableModel model, int Index)>> v)
        {
            // A ListBox exposes Selection publicly; any other SelectingItemsControl goes through
            // the reflected property.
            var selection = target is ListBox lb ? lb.Selection : (ISelectionModel)SelectionProperty.GetValue(target);
            // BatchUpdate delays the selection notifications until the using scope ends, so the
            // whole batch raises them together.
            using var updater = selection.BatchUpdate();
            int min = -1;
            foreach (var item in v)
            {
                switch (item.Reason)
                {
                    case DynamicData.ListChangeReason.Add:
                        // min keeps the index of the first Add in the batch, not the smallest one.
                        // Adds at indices 4 and then 2 leave the anchor at 4.
                        if (min == -1) min = item.Current.Index;
                        selection.Select(item.Current.Index);
                        break;
                    case DynamicData.ListChangeReason.Remove:
                        selection.Deselect(item.Current.Index);
                        break;
                    // Only Add and Remove are expected from the filtered change set; Replace,
                    // Moved or any other reason throws.
                    default: throw new NotImplementedException();
                }
            }
            if (min > -1) selection.AnchorIndex = min;
        }

        /// <summary>
        /// A DataGrid is updated through SelectedItems by model instance, so the index is not used
        /// here.
        /// </summary>
        private static void UpdateSelectionFromSelectableModel(DataGrid target, IEnumerable<ItemChange<(ISelectableModel model, int Index)>> v)
        {
            foreach (var item in v)
            {
                switch (item.Reason)
                {
                    case DynamicData.ListChangeReason.Add:
                        target.SelectedItems.Add(item.Current.model);
                        break;
                    case DynamicData.ListChangeReason.Remove:
                        target.SelectedItems.Remove(item.Current.model);
                        break;
                    default: throw new NotImplementedException();
                }

            }
        }

        #endregion

        #region BindIsCheckedToContainerIsSelectedProperty

        public static void SetBindIsCheckedToContainerIsSelected(ToggleButton target, bool value)
        {
            target.SetValue(BindIsCheckedToContainerIsSelectedProperty, value);
        }
        public static bool GetBindIsCheckedToContainerIsSelected(ToggleButton target)
        {
            return target.GetValue(BindIsCheckedToContainerIsSelectedProperty);
        }

        private static void BindIsCheckedToContainerIsSelected(ToggleButton target)
        {
            // Inside a DataGrid row, the checked state is whether the row's DataContext is in the
            // grid's SelectedItems. Turning off hit-testing lets clicks reach the row.
            // CombineLatest emits nothing until the first SelectionChanged, so the box starts
            // unset. The binding ends when the button detaches.
            if (target.FindAncestorOfType<DataGridRow>() is DataGridRow dr)
            {
                var dg = dr.FindAncestorOfType<DataGrid>();

                target.IsHitTestVisible = false;
                target.Bind(ToggleButton.IsCheckedProperty, Observable.CombineLatest(Observable.FromEventPattern(dg!, "SelectionChanged"), dr.GetObservable(StyledElement.DataContextProperty), (e, context) => (e, context))
                    .Select(v => (v.e.Sender as DataGrid)?.SelectedItems?.Contains(v.context))
                    .TakeUntil(Observable.FromEventPattern(target, "DetachedFromLogicalTree")));
            }
            else if (target.FindAncestorOfType<ISelectable>() is ISelectable si)
            {
                // A ComboBoxItem's checkbox stays clickable and writes IsSelected back. Other
                // selectable containers only show the state and ignore clicks.
                if (si is ComboBoxItem)
                    target.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay) { Source = si });
                else
                {
                    target.IsHitTestVisible = false;
                    target.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected", BindingMode.OneWay) { Source = si });
                }
            }
            else throw new NotSupportedException();
        }

        #endregion

        #region IsSelectionEnabledProperty

        public static void SetIsSelectionEnabled(DataGrid grid, bool value)
        {
            grid.SetValue(IsSelectionEnabledProperty, value);
        }
        public static void GetIsSelectionEnabled(DataGrid grid)
        {
            grid.GetValue(IsSelectionEnabledProperty);
        }

        private static void IsSelectionEnabled(DataGrid dataGrid, bool enabled)
        {
            if (enabled)
            {
                // Enabling unhooks the blocking handler and removes the style class; disabling
                // hooks it and adds the class.
                dataGrid.SelectionChanged -= DisableDataGridSelection;
                dataGrid.Classes.Remove("selectionDisabled");
            }
            else
            {
                dataGrid.SelectionChanged += DisableDataGridSelection;
                dataGrid.Classes.Add("selectionDisabled");
            }
        }

        private static void DisableDataGridSelection(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;

            // Any addition while disabled clears the selection. The SelectionChanged this raises
            // has only removed items, so it does not loop.
            if (!dataGrid.GetValue(IsSelectionEnabledProperty) && e.AddedItems != null && e.AddedItems.Any())
            {
                dataGrid.SelectedIndex = -1;
            }
        }
        #endregion

        #region AddToggleSelectionProperty

        public static void SetAddToggleSelection(DataGrid grid, bool value)
        {
            grid.SetValue(AddToggleSelectionProperty, value);
            // The PointerPressed handler is added once; the property value decides whether it acts.
            if (value && !grid.GetValue(_AddToggleSelectionHandlerAdded_Property))
            {
                grid.SetValue(_AddToggleSelectionHandlerAdded_Property, true);
                AddToggleSelectionToDataGrid(grid);
            }
        }

        public static void AddToggleSelectionToDataGrid(DataGrid grid)
        {
            grid.AddHandler(InputElement.PointerPressedEvent, (s, e) =>
            {
                // The handler stays silent only when the property is explicitly false. If it was
                // attached through AddToggleSelectionToDataGrid without the property being set, it
                // always acts.
                if (grid.IsSet(AddToggleSelectionProperty) && !grid.GetValue(AddToggleSelectionProperty)) return;
                // A press that already holds Ctrl is left for the grid to handle as it is.
                if (e.KeyModifiers.HasFlag(KeyModifiers.Control) == false)
                {
                    // The original press is marked handled and a copy with Control added is
                    // raised. With the Tunnel strategy this runs before the grid's own handling,
                    // so the grid only sees the copy.
                    e.Handled = true;

                    // 这种方式保证其他附加属性触发
                    var p = e.GetCurrentPoint(null).Properties;

                    var modifiers = e.KeyModifiers | KeyModifiers.Control; 
                    var root = (Visual)(s as Control).GetVisualRoot();
                    // The position is taken relative to the visual root, and clickCount is fixed
                    // at 1, so a double-click reaches the grid as a single click.
                    var e1 = new PointerPressedEventArgs(e.Source, e.Pointer, root, e.GetPosition(root), e.Timestamp, p, modifiers, clickCount: 1);
                    ((Interactive)e.Source).RaiseEvent(e1);
                }
                
            }, RoutingStrategies.Tunnel);
           
        }

        #endregion

    }
}
