namespace TelvaRia.Core.Services.Tags.BuiltinReports;

/// <summary>The games report's tag factory, asked for by its own contract.</summary>
public interface IGamesReportTagFactory : ICustomReportTagFactory
{
}

/// <summary>The lineups report's tag factory, asked for by its own contract.</summary>
public interface ILineupsReportTagFactory : ICustomReportTagFactory
{
}
