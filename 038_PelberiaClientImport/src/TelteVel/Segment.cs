/*
 * An empty base type that lets ReadSegment return every record kind.
 */
namespace Pelberia.Client.Import.TelteVel;

public abstract class Segment
{

}
