// The camera angle names the localization service shows (the set has no .resx in the tree: the
// texts come from their names).
namespace Pelberia.Baseball.Resources.Core;

public static class AngleNames
{
    public static string Broadcast => "Broadcast";
    public static string OtherBroadcast => "Other Broadcast";
    public static string CF => "CF";
    public static string LHPOpen => "LHP Open";
    public static string RHHOpen => "RHH Open";
    public static string RHPOpen => "RHP Open";
    public static string LHHOpen => "LHH Open";
    public static string HighHome => "High Home";
    public static string AboveHomePlate => "Above Home Plate";
    public static string LowHome => "Low Home";
    public static string Baserunners => "Baserunners";
    public static string Defense => "Defense";
    public static string Other1BSide => "Other 1B Side";
    public static string Other3BSide => "Other 3B Side";
    public static string Other1 => "Other 1";
    public static string Other2 => "Other 2";
    public static string Other3 => "Other 3";
}
