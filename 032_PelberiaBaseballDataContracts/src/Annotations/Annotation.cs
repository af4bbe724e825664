/*
 * Abstract annotation root with no members beyond ApiEntity, so only its subclasses can be
 * created.
 */
using LanvaLix.Baseball;

namespace Pelberia.Baseball.DataContracts.Annotations
{
    public abstract class Annotation : ApiEntity
    {
    }
}
