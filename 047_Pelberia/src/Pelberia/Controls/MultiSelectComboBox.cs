/*
 * A ComboBox that exposes SelectedItems with a public setter, adds a SelectionBoxTemplate
 * property, and publishes Cancelled when Escape is pressed while the drop-down is open. Up/Down
 * keys and the platform select-all gesture are marked handled before the base ComboBox receives
 * the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Input.Platform;

namespace Pelberia.Controls
{
    public class MultiSelectComboBox : ComboBox
    {
        public static readonly StyledProperty<IDataTemplate?> SelectionBoxTemplateProperty =
            AvaloniaProperty.Register<MultiSelectComboBox, IDataTemplate?>(nameof(SelectionBoxTemplate));

        /// <summary>
        /// Reuses the SelectingItemsControl property, so bindings address the same value as the
        /// base SelectedItems.
        /// </summary>
        public static readonly DirectProperty<SelectingItemsControl, IList> SelectedItemsProperty = SelectingItemsControl.SelectedItemsProperty;

        public IObservable<Unit> Cancelled => _cancelled.AsObservable();

        public IDataTemplate SelectionBoxTemplate
        {
            get => GetValue(SelectionBoxTemplateProperty);
            set => SetValue(SelectionBoxTemplateProperty, value);
        }

        public new IList? SelectedItems
        {
            get => base.SelectedItems;
            set => base.SelectedItems = value;
        }
        
        /// <summary>
        /// Backs Cancelled; subscribers get one Unit for each Escape press while the drop-down is
        /// open.
        /// </summary>
        private readonly Subject<Unit> _cancelled = new();

        protected override void OnKeyDown(KeyEventArgs e)
        {
            //handling escape key
            if (e.Key == Key.Escape && IsDropDownOpen)
            {
                // The key stays unhandled, so the base handler still processes Escape.
                _cancelled.OnNext(Unit.Default);
            }
            else if(e.Key is Key.Up or Key.Down)
            {
                e.Handled = true;
            }
            else
            {
                var hotKeys = Application.Current!.PlatformSettings!.HotkeyConfiguration;

                if (hotKeys is not null)
                {
                    // Select-all is handled only when there are items; Match succeeds if any
                    // configured gesture matches the event.
                    if (ItemCount > 0 && Match(hotKeys.SelectAll, e))
                    {
                        e.Handled = true;
                    }
                }
            }

            base.OnKeyDown(e);
        }
        
        private static bool Match(List<KeyGesture> gestures, KeyEventArgs e) => 
            gestures.Exists(g => g.Matches(e));
    }
}
