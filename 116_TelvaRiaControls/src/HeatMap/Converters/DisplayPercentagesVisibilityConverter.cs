/*
 * Decides whether percentage labels should show, from a multi-binding of a heat map show type and
 * a zone items state. The result is true only when the show type counts as shooting zones and the
 * state is Full. Anything else gives false, including a wrong value count or wrong value types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;
using TelvaRia.Model.Extensions;
using TelvaRia.Model.HeatMap.Contracts;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap.Converters
{
    public class DisplayPercentagesVisibilityConverter : IMultiValueConverter
    {
        public object Convert(IList<object> values, Type targetType, object parameter, CultureInfo culture)
        {
            HeatMapShowType type;
            HeatMapZoneItemsState state;

            if (values != null && values.Count == 2 && values[0] is HeatMapShowType && values[1] is HeatMapZoneItemsState)
            {
                type = (HeatMapShowType)values[0];
                state = (HeatMapZoneItemsState)values[1];
            }
            else
            {
                return false;
            }

            return type.IsShootingZones() && 
                   state == HeatMapZoneItemsState.Full;
        }
    }
}
