/*
 * Extends the layer item with an underline flag and a time selection state, and exposes both as
 * style pseudo-classes so styles can react to them. Class handlers registered in the static
 * constructor refresh the pseudo-classes on each property change. The instance constructor sets
 * them once at creation.
 */
using Avalonia;
using Avalonia.Controls;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Controls.HeatMap;

public class HeatMapShotLayerItem : HeatMapLayerItem
{
    public static readonly StyledProperty<bool> IsUnderlinedProperty =
        AvaloniaProperty.Register<HeatMapShotLayerItem, bool>(nameof(IsUnderlined));
    public static readonly StyledProperty<HeatMapShotTimeSelectionState> TimeSelectionStateProperty =
        AvaloniaProperty.Register<HeatMapShotLayerItem, HeatMapShotTimeSelectionState>(
            nameof(TimeSelectionState));
       
    static HeatMapShotLayerItem()
    {
        // Both handlers ignore the event args and read the current property value.
        IsUnderlinedProperty.Changed.AddClassHandler<HeatMapShotLayerItem>(
            (x, _) => x.UpdateUnderlinedPseudoClass(x.IsUnderlined));
        TimeSelectionStateProperty.Changed.AddClassHandler<HeatMapShotLayerItem>(
            (x, _) => x.UpdateTimeSelectionPseudoClasses());
    }

    /// <summary>
    /// The pseudo-classes are set from the property values present when the constructor runs,
    /// and follow each later change of them.
    /// </summary>
    public HeatMapShotLayerItem()
    {
        UpdateUnderlinedPseudoClass(IsUnderlined);
        UpdateTimeSelectionPseudoClasses();
    }

    public bool IsUnderlined
    {
        get => GetValue(IsUnderlinedProperty);
        set => SetValue(IsUnderlinedProperty, value);
    }

    public HeatMapShotTimeSelectionState TimeSelectionState
    {
        get => GetValue(TimeSelectionStateProperty);
        set => SetValue(TimeSelectionStateProperty, value);
    }


    private void UpdateUnderlinedPseudoClass(bool isUnderlined)
    {
        PseudoClasses.Set(":underlined", isUnderlined);
    }
    /// <summary>
    /// Turns on the pseudo-class named after the current state and turns off the other six, so at
    /// most one is active at a time.
    /// </summary>
    private void UpdateTimeSelectionPseudoClasses()
    {
        void UpdatePseudoClasses(HeatMapShotTimeSelectionState timeSelectionState)
        {
            // The name is the enum member lowercased after a colon, e.g. XtoLast5Min gives
            // :xtolast5min.
            var pclass = ":" + timeSelectionState.ToString().ToLower();
            PseudoClasses.Set(pclass, TimeSelectionState == timeSelectionState);
        }

        // Only these seven members get a pseudo-class; a new enum member needs its own call here.
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.Last6Min);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.Last5Min);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.Last25Sec);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.Xto5Min);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.Xto6Min);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.XtoLast5Min);
        UpdatePseudoClasses(HeatMapShotTimeSelectionState.XtoLast6Min);
    }
}
