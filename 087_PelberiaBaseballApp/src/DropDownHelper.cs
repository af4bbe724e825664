/*
 * Adds two opt-in behaviours to WatermarkDropDown controls through attached properties whose
 * values are never read; only the act of setting them matters. Setting SetMaxHeightDefault
 * subscribes to the control's TemplateApplied event and copies MaxDropDownHeight onto the template
 * part named "PART_Popup". Setting SetHackTabKey subscribes to KeyUp and closes an open drop-down
 * when Tab is released. The static constructor registers both change handlers once, and each
 * change of either property on a control adds another subscription.
 */
namespace Pelberia.Baseball.App
{
    using System;
    using System.Reactive.Linq;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Input;
    using Avalonia.Threading;
    using Pelberia.Controls;

    public class DropDownHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<DropDownHelper> SetMaxHeightDefaultProperty
            = AvaloniaProperty.RegisterAttached<DropDownHelper, WatermarkDropDown, DropDownHelper>(
                "SetMaxHeightDefault");

        public static readonly AttachedProperty<DropDownHelper> SetHackTabKeyProperty
            = AvaloniaProperty.RegisterAttached<DropDownHelper, WatermarkDropDown, DropDownHelper>(
                "SetHackTabKey");

        static DropDownHelper()
        {
            SetMaxHeightDefaultProperty.Changed.Subscribe((v) =>
            {
                // The popup exists only once the template is applied, and this subscription sees
                // only future TemplateApplied events, so a control already templated is not
                // affected until it is templated again.
                Observable.FromEventPattern<TemplateAppliedEventArgs>((WatermarkDropDown)v.Sender, "TemplateApplied")
                    .Subscribe((e) =>
                    {
                        var popup = e.EventArgs.NameScope.Get<Popup>("PART_Popup");
                        if (popup != null)
                        {
                            // The height is read at template time, so a later change to
                            // MaxDropDownHeight is not copied.
                            popup.MaxHeight = ((WatermarkDropDown)v.Sender).MaxDropDownHeight;
                        }
                    });
            });

            SetHackTabKeyProperty.Changed.Subscribe((v) =>
            {
                var dropDown = (WatermarkDropDown)v.Sender;

                // Tab no longer closes the popup, so close it explicitly
                Observable.FromEventPattern<KeyEventArgs>(dropDown, "KeyUp")
                    .Select((e) => e.EventArgs)
                    .Where((w) => w.Key == Key.Tab && dropDown.IsDropDownOpen)
                    .Subscribe((_) =>
                    {
                        // The close is queued on the UI thread instead of being set inside the key
                        // handler.
                        Dispatcher.UIThread.InvokeAsync(() => dropDown.IsDropDownOpen = false);
                    });
            });
        }

        /// <summary>
        /// The Get/Set method pairs follow Avalonia's attached-property naming, so markup can set
        /// these properties.
        /// </summary>
        public static DropDownHelper GetSetMaxHeightDefault(AvaloniaObject obj)
        {
            return obj.GetValue(SetMaxHeightDefaultProperty);
        }

        public static void SetSetMaxHeightDefault(AvaloniaObject obj, DropDownHelper value)
        {
            obj.SetValue(SetMaxHeightDefaultProperty, value);
        }

        public static DropDownHelper GetSetHackTabKey(AvaloniaObject obj)
        {
            return obj.GetValue(SetHackTabKeyProperty);
        }

        public static void SetSetHackTabKey(AvaloniaObject obj, DropDownHelper value)
        {
            obj.SetValue(SetHackTabKeyProperty, value);
        }
    }
}
