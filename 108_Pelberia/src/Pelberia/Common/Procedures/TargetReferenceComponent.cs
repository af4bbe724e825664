/*
 * Empty MonoBehaviour: it has no members, so attaching it only marks a GameObject.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
public class TargetReferenceComponent : MonoBehaviour
{        
}
}
