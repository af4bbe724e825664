namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    /// <summary>
    /// Export edit dialog result for DALTATO edits.
    /// </summary>
    public sealed class ExportEditDialogResultDaltatoEdit : ExportEditDialogResultBase
    {
        /// <summary>
        /// Adds nothing to the base result; the type alone marks the export as an DALTATO edit.
        /// </summary>
        public ExportEditDialogResultDaltatoEdit(string rootPath, string editFolder) : base(rootPath, editFolder)
        {
        }
    }
}
