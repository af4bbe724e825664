/*
 * Shows open-file and open-folder dialogs owned by the main window passed at construction, and
 * returns the chosen paths.
 */
namespace Pelberia.VideoExpress.Services;

using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls;
using Pelberia.Common;
using Pelberia.VideoExpress.App.Views;
using Pelberia.VideoExpress.Model.Interfaces;

public class AvaloniaFileDialogService : IFileDialogService
{
    private Window _window;

    public AvaloniaFileDialogService(MainWindow window) => _window = window;

    public async Task<string[]> OpenFileDialog(bool allowMultiple, string filterName, 
        List<string> filterExtensions)
    {
        var dialog = new OpenFileDialog
        {
            AllowMultiple = allowMultiple
        };

        // A filter is added only when both a name and at least one extension are given; otherwise
        // the dialog gets no filter.
        if(!string.IsNullOrEmpty(filterName) && filterExtensions != null && filterExtensions.Count > 0)
        {
            dialog.Filters.Add(new FileDialogFilter
            {
                Name = filterName,
                Extensions = filterExtensions
            });
        }
        return await dialog.ShowAsync(_window);
    }

    public async Task<string> OpenFolderDialog() => await new OpenFolderDialog().ShowAsync(_window);
}
