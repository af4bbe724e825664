/*
 * Describes the edit export file type for registration: a concrete FileAssociation that fixes the
 * description, programmatic id and internal id, takes its extension from the shared export
 * constants, and keeps the base class's default icon.
 */
using System.Diagnostics.CodeAnalysis;

using Pelberia.Editor.Model;


namespace Pelberia.Editor.App.Services
{
    [SuppressMessage("Maintainability", "CA1515:Consider making public types internal", Justification = "Must be public for serialization")]
    [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "File exist only for macOS")]
    internal class DaltatoEditFileAssociation : FileAssociation
    {
        public override string Description => "Synergy Editor Edit file export";
        /// <summary>
        /// Read from the export constants, so the registered extension changes together with them.
        /// </summary>
        public override string Extension => Constants.ExportEdit.FileExtension;
        public override string ProgId => "Synergy.Editor.FileAssociation.daltato-edit";
        public override string InternalId => "{DE9F3FCA-C5FA-47B6-B29E-17F598E3A653}";
    }
}
