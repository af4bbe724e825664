namespace TelvaRia.App.Services.Dialogs
{
    // Avoiding usage of a tuple('s) in a reactive interaction as the is no reliable way atm to differentiate in the
    //  DialogLayer between a registered and not registered interaction handler
    // See more in: https://github.com/reactiveui/ReactiveUI/issues/4311,
    //  https://github.com/AvaloniaUI/Avalonia/issues/14953.
    public class FileDialogArgs
    {
        /// <summary>
        /// Properties are copied unchanged into the SaveFileDialog. Filters must not be null,
        /// because the handler enumerates it.
        /// </summary>
        public string FileName { get; set; }

        public string DefaultExtension { get; set; }

        public string Title { get; set; }

        public (string extensionName, string extension)[] Filters { get; set; }
    }
}
