/*
 * MonoBehaviour that stores an Animation reference for other code to set and read.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class AnimationReference : MonoBehaviour
    {
        public Animation Animation { get; set; }
    }
}
