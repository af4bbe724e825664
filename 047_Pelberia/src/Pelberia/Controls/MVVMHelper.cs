/*
 * Attached properties that link a view model to a view. ViewModel inherits down to descendant
 * controls. Setting Model passes the model to the nearest ViewModel through SetModel and makes
 * that view model the DataContext of the control, or with ApplyToChild, of its single child. Only
 * Model changes drive this, so the ViewModel must already be set or inherited when Model is
 * assigned; changing ViewModel later does nothing here.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Pelberia.Common;

namespace Pelberia.Controls
{
    public class MVVMHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<object> ModelProperty =
            AvaloniaProperty.RegisterAttached<MVVMHelper, Control, object>("Model");

        public static readonly AttachedProperty<bool> ApplyToChildProperty =
            AvaloniaProperty.RegisterAttached<MVVMHelper, Control, bool>("ApplyToChild"); 

        /// <summary>
        /// The third argument makes the value inherit, so GetViewModel on a descendant finds a view
        /// model set on an ancestor.
        /// </summary>
        public static readonly AttachedProperty<IViewModel?> ViewModelProperty =
            AvaloniaProperty.RegisterAttached<MVVMHelper, Control, IViewModel?>("ViewModel", default, true);

        static MVVMHelper()
        {
            ModelProperty.Changed.Subscribe(OnModelChanged);
            ViewModelProperty.Changed.Subscribe(OnViewModelChanged);
        }

        private static void OnModelChanged(AvaloniaPropertyChangedEventArgs e)
        {
            var viewModel = GetViewModel(e.Sender);

            // Skips when no view model is found or when the new model is the view model object
            // itself.
            if (viewModel != null && e.NewValue != viewModel)
            {
                viewModel.SetModel(e.NewValue);

                Control control;

                // With ApplyToChild, the DataContext goes to a ContentControl's content or to a
                // Panel's only child; any other control type throws NotSupportedException.
                if (GetApplyToChild(e.Sender))
                {
                    switch (e.Sender)
                    {
                        case ContentControl contentControl:
                            control = (Control)contentControl.Content;
                            break;
                        case Panel panel:
                            var childrenCount = panel.Children.Count;
                            // Any child count other than exactly one throws, including an empty
                            // panel.
                            if (childrenCount == 1)
                                control = panel.Children[0];
                            else
                                throw new System.NotSupportedException($"{panel.GetType().Name} with more than 1 child is not supported when ApplyToChild is true.");
                            break;
                        default:
                            throw new System.NotSupportedException($"Controls of type '{e.Sender!.GetType()}' are not supported when ApplyToChild is true.");
                    }

                    // Null content leaves the DataContext unchanged, although SetModel has already
                    // run.
                    if (control == null)
                        return;
                }
                else
                {
                    control = (Control)e.Sender;
                }

                control.DataContext = viewModel;
            }
        }

        private static void OnViewModelChanged(AvaloniaPropertyChangedEventArgs e)
        {
        }

        public static object GetModel(AvaloniaObject obj) =>
            obj.GetValue(ModelProperty);

        public static void SetModel(AvaloniaObject obj, object value) =>
            obj.SetValue(ModelProperty, value);

        public static bool GetApplyToChild(AvaloniaObject obj) =>
            obj.GetValue(ApplyToChildProperty);

        public static void SetApplyToChild(AvaloniaObject obj, bool value) =>
            obj.SetValue(ApplyToChildProperty, value);

        public static IViewModel? GetViewModel(AvaloniaObject obj) =>
            obj.GetValue(ViewModelProperty);

        public static void SetViewModel(AvaloniaObject obj, IViewModel value) =>
            obj.SetValue(ViewModelProperty, value);
    }
}
