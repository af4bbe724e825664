/*
 * Shows a dialog where the user picks a time zone from a searchable drop-down. The given zones are
 * sorted by base UTC offset and then by display name, and the passed zone is preselected. OK and
 * Cancel buttons are added to the bottom row, and the caller reads SelectedTimeZone afterwards.
 */
#pragma warning disable CA1416
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pelberia.Controls;
using Pelberia.VideoExpress.App.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace Pelberia.VideoExpress.App.Views
{
    public sealed class ChangeTimeZoneWindow : DraggableWindow
    {
        private readonly SearchDropDown _cmbTimeZone;

        /// <summary>
        /// The error flag makes any call from code fail to compile, leaving this constructor only
        /// for the XAML loader.
        /// </summary>
        [Obsolete("XAML only.", true)]
        public ChangeTimeZoneWindow()
        {
        }

        public ChangeTimeZoneWindow(IEnumerable<TimeZoneInfo> timeZones, TimeZoneInfo selectedTimeZone)
        {
            InitializeComponent();
            // Must follow InitializeComponent, because named controls exist only once the XAML is
            // loaded.
            _cmbTimeZone = this.FindControl<SearchDropDown>("cmbTimeZone");

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // A -05:00 zone sorts before a +01:00 zone, and zones with equal offsets sort by
            // display name.
            var timeZonesSorted = timeZones.OrderBy(timeZone => timeZone.BaseUtcOffset).ThenBy(timeZone => timeZone.DisplayName).ToArray();
            _cmbTimeZone.ItemsSource = timeZonesSorted;
            // If no listed zone has the same Id, the passed instance is selected anyway, even
            // though it is not in the items.
            _cmbTimeZone.SelectedItem = timeZonesSorted.FirstOrDefault(timeZone => timeZone.Id == selectedTimeZone.Id) ?? selectedTimeZone;

            CreateButton("bottomButtons", "OK", () => true, true);
            CreateButton("bottomButtons", "Cancel", () => false, true);
        }

        /// <summary>
        /// Is null when the selected item is not a TimeZoneInfo.
        /// </summary>
        public TimeZoneInfo SelectedTimeZone => _cmbTimeZone.SelectedItem as TimeZoneInfo;

        private void ChangeTimeZoneWindow_Activated(object sender, EventArgs e)
        {
            // Hack to center children windows able to center on screen!
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                this.CenterOnScreen();
            }
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
#pragma warning restore CA1416
