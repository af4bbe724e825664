namespace Pelberia.Client.Reporting;

/// <summary>
/// Available page layouts for the report.
/// </summary>
public enum PaperLayout
{
    /// <summary>
    /// Values start at 1, so a default 0 is undefined and is treated as portrait where a fallback
    /// exists.
    /// </summary>
    Portrait = 1,
    Landscape = 2,
}
