namespace TelvaRia.Data.Legacy.Services;

/// <summary>
/// The serializer that reads states saved in the legacy (V1) format, with its full type names and
/// reference ids.
/// </summary>
public interface ILegacyDataProviderSerializer : IDataProviderSerializer
{
}
