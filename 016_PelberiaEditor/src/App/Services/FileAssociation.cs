/*
 * Abstract description of a file type the app registers: subclasses supply the extension and
 * identifiers, and may replace the description and icon, which otherwise default.
 */
using System.Diagnostics.CodeAnalysis;

using Pelberia.Editor.Model;


namespace Pelberia.Editor.App.Services
{
    [SuppressMessage("Maintainability", "CA1515:Consider making public types internal", Justification = "Must be public for serialization")]
    [SuppressMessage("Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "File exist only for macOS")]
    internal abstract class FileAssociation
    {
        public abstract string Extension { get; }
        public abstract string InternalId { get; }
        public abstract string ProgId { get; }

        internal static readonly string AppIconFile = "appIcon.ico";

        /// <summary>
        /// Virtual, so a subclass may give its own icon; otherwise the shared app icon file is
        /// used.
        /// </summary>
        public virtual string DefaultIcon => AppIconFile;
        /// <summary>
        /// Get-only auto-property with no initializer, so it is null unless a subclass overrides
        /// it.
        /// </summary>
        public virtual string Description { get; }
    }
}
