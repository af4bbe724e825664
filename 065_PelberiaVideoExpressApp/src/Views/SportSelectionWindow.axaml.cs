/*
 * A draggable dialog for choosing one sport from a combo box defined in XAML. The constructor
 * loads the markup, fills the list in sorted order, preselects the given sport and adds a Select
 * button whose result is read through SelectedSport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Pelberia.VideoExpress.App.Controls;
using System.Runtime.InteropServices;
using Pelberia.VideoExpress.Model;

namespace Pelberia.VideoExpress.App.Views
{
    public class SportSelectionWindow : DraggableWindow
    {
        private readonly ComboBox _cmbSport;

        /// <summary>
        /// Marked as an error to call from code, so callers must use the constructor that loads the
        /// markup and sets _cmbSport.
        /// </summary>
        [Obsolete("XAML only.",true)]
        public SportSelectionWindow()
        {

        }

        public SportSelectionWindow(IEnumerable<Sport> sports, Sport defaultSelectedSport)
        {
            AvaloniaXamlLoader.Load(this);
            _cmbSport = this.FindControl<ComboBox>("cmbSport");

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // OrderBy on an enum sorts by its underlying numeric value, not by name.
            _cmbSport.ItemsSource = sports.OrderBy(v => v).ToArray();
            SelectedSport = defaultSelectedSport;

            CreateButton("bottomButtons", "Select", () => SelectedSport, true);
        }

        public Sport SelectedSport
        {
            // With nothing selected this yields the enum value 0 rather than null.
            get => _cmbSport.SelectedItem == null ? 0 : (Sport)_cmbSport.SelectedItem;
            set => _cmbSport.SelectedItem = value;
        }
    }
}
