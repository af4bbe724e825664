/*
 * Holds fixed log area names as static readonly strings, each spelled the same as its field name,
 * so callers can tag log entries by area without repeating the literal.
 */
using Pelberia.Baseball.Core;

namespace Pelberia.Baseball.Core;
public static class LogAreaBaseballClient
{
    public static readonly string PDFSendTo = "PDFSendTo";
    public static readonly string CSVSendTo = "CSVSendTo";
    public static readonly string SavedReports = "SavedReports";
    public static readonly string SendPlaylistToEditor = "SendPlaylistToEditor";
    public static readonly string Reports = "Reports";
    public static readonly string MultiGame = "MultiGame";
    public static readonly string MultiSession = "MultiSession";
    public static readonly string Single = "Single";
    public static readonly string DataFilter = "DataFilter";
    public static readonly string VisualFilter = "VisualFilter";
}
