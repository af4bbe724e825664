using System;
using System.Collections.Generic;

namespace LanvaLix.Operations.PlayerTracking;

/// <summary>
/// Metrics are name and value pairs, so new KPIs need no schema change. Names are not checked for
/// duplicates.
/// </summary>
public class LoggedDataExportDynamicKpis
{
    /// <summary>
    /// Job ID of the Argos pipeline run that generated the data.
    /// </summary>
    public string RunId { get; set; }

    /// <summary>
    /// Represents some dynamic metric values in the player tracking system.
    /// </summary>
    public List<LoggedDataExportDynamicMetric> Metrics { get; set; }
    
    /// <summary>
    /// Date and time when the possessions was created.
    /// </summary>
    public DateTime DateCreated { get; set; }
}

/// <summary>
/// Value is a double, unlike the decimal values in MetricModel.
/// </summary>
public class LoggedDataExportDynamicMetric
{
    public string Name { get; set; }
    
    public double Value { get; set; }
}
