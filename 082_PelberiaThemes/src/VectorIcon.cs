namespace Pelberia.Themes;

/// <summary>
/// Path data looked up by Key through Theme.GetVectorData.
/// </summary>
public class VectorIcon
{
    public string Key { get; set; }

    public string Data { get; set; }
}
