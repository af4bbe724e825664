/*
 * Destroys linked Unity objects when a source GameObject is destroyed. Link puts one ChainDestroy
 * on the source and records the target in its set. If the source already has a ChainDestroy, Link
 * reuses it. Unlink removes the target again. When the source dies, OnDestroy destroys every
 * target that is still alive.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ChainDestroy : MonoBehaviour
    {
        /// <summary>
        /// A set, so linking the same target twice stores it once, and a single Unlink removes it.
        /// </summary>
        private readonly HashSet<Object> _targetsOfDestruction = new HashSet<Object>();

        public static ChainDestroy Link(GameObject sourceOfDestruction, Object targetOfDestruction)
        {
            if (sourceOfDestruction == null)
                return null;
            
            // EnsureComponent reuses an existing ChainDestroy, so all links from one source share
            // this one set.
            var chainDestroy = Microsoft.MixedReality.Toolkit.ComponentExtensions.EnsureComponent<ChainDestroy>(sourceOfDestruction);
            chainDestroy.AddDestructionTarget(targetOfDestruction);

            return chainDestroy;
        }

        public static void Unlink(GameObject sourceOfDestruction, Object targetOfDestruction)
        {
            if (sourceOfDestruction == null)
                return;
            
            var chainDestroy = sourceOfDestruction.GetComponent<ChainDestroy>();
            if (chainDestroy == null)
                return;
            
            chainDestroy.RemoveDestructionTarget(targetOfDestruction);
        }

        private void RemoveDestructionTarget(Object targetOfDestruction)
        {
            _targetsOfDestruction.Remove(targetOfDestruction);   
        }

        private void AddDestructionTarget(Object targetOfDestruction)
        {
            _targetsOfDestruction.Add(targetOfDestruction);
        }

        private void OnDestroy()
        {
            foreach (var o in _targetsOfDestruction)
            {
                // Unity's overloaded null check also skips targets that were already destroyed
                // elsewhere.
                if (o == null)
                    continue;
                
                Destroy(o);
            }
        }
    }
}
