/*
 * Pairs a file with an optional preferred name, which is null when omitted.
 */
using System.IO;

namespace Pelberia.Editor.ViewModel.Dialogs;

public record FileInfoWithPreferredName(FileInfo FileInfo, string PreferredName = null);
