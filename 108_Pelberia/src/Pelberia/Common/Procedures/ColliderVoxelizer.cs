/*
 * Approximates a model's mesh shape with a set of box colliders. GenerateColliders puts a
 * temporary MeshCollider on each mesh object and samples a grid over their combined bounds with
 * sphere overlaps to mark occupied cells. It then repeatedly merges occupied cells into the
 * largest solid box it can find, adding one BoxCollider per box to a child object named from the
 * prefix and the model's name. GetBounds reads the boxes' world bounds and deletes that child,
 * while GetColliders keeps the child and returns its colliders.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ColliderVoxelizer
    {
        private const string ColliderObjectPrefix = "cells_";
        /// <summary>
        /// Reused hit buffer for the overlap queries; its length of 12 caps how many colliders a
        /// single cell query reports.
        /// </summary>
        private Collider[] _preAllocColliders;

        public ColliderVoxelizer()
        {
            _preAllocColliders = new Collider[12]; // "12" is number of edges of BoxCollider.
        }

        ~ColliderVoxelizer()
        {
            _preAllocColliders = null;
        }

        /// <summary>
        /// cellSize is a fraction of the model's longest bounds side, not a world length. Returns
        /// null when the model has no MeshFilter, since no collider child is made in that case.
        /// </summary>
        public async Task<Bounds[]> GetBounds(GameObject rootGameObj, float cellSize = 0.5f)
        {
            await GenerateColliders(rootGameObj, cellSize);

            var colliderObjectName = ColliderObjectPrefix + rootGameObj.name;
            var bounds = GetColliderBounds(rootGameObj, colliderObjectName);

            RemoveOldColliders(rootGameObj, colliderObjectName);

            return bounds;
        }

        /// <summary>
        /// Awaits between merge steps and leaves the generated child object in the scene. Returns
        /// that child's BoxColliders, or null when the model has no MeshFilter.
        /// </summary>
        public async Task<BoxCollider[]> GetColliders(GameObject rootGameObj, float cellSize = 0.5f)
        {
            await GenerateColliders(rootGameObj, cellSize, true);

            var colliderObjectName = ColliderObjectPrefix + rootGameObj.name;
            return GetColliders(rootGameObj, colliderObjectName);
        }

        private async Task GenerateColliders(GameObject gameObject, float cellSize, bool addDelay = false)
         {
            // Remove collider if exists.
            string colliderObjectName = ColliderObjectPrefix + gameObject.name;
            // Removing the earlier child first means only one object carries this name when it is
            // looked up by Find afterwards.
            RemoveOldColliders(gameObject, colliderObjectName);

            var meshFilters = gameObject.GetComponentsInChildren<MeshFilter>();
            if (meshFilters.Length == 0)
            {
                return;
            }

            var meshColliders = new MeshCollider[meshFilters.Length];

            // The temporary MeshColliders give both the combined world bounds and something for
            // the overlap queries to hit; they are destroyed at the end.
            meshColliders[0] = meshFilters[0].gameObject.AddComponent<MeshCollider>();
            var totalBounds = meshColliders[0].bounds;
            for (int i = 1; i < meshFilters.Length; i++)
            {
                meshColliders[i] = meshFilters[i].gameObject.AddComponent<MeshCollider>();
                totalBounds.Encapsulate(meshColliders[i].bounds);
            }

            var boundsLength = GetBoundsLength(totalBounds);
            // Example: cellSize 0.5 on a model whose longest side is 4 gives cells 2 units wide.
            cellSize = cellSize * boundsLength;
            CellDivider.Divide(totalBounds, cellSize, out var cellPositions, out var xDivisionCount, out var yDivisionCount, out var zDivisionCount);
            var cellNumber = cellPositions.Length;

            bool[] hasColliders = new bool[xDivisionCount * yDivisionCount * zDivisionCount];
            // Each grid point is probed with a sphere of radius half a cell, which fits inside the
            // cell around that point. hasColliders uses the same indexing as cellPositions.
            for (int i = 0; i < cellNumber; i++)
            {
                // OverlapBoxNonAlloc is not allowed in Oculus Quest 2 for some reasons. 
                var count = Physics.OverlapSphereNonAlloc(cellPositions[i], cellSize / 2f, _preAllocColliders);

                if (count == 0)
                {
                    continue;
                }

                for (int j = 0; j < count; j++)
                {
                    // Only hits on one of this model's mesh objects count,
                    // so other colliders in the scene are ignored.
                    if (meshColliders.Any(c => c.gameObject == _preAllocColliders[j].gameObject) is false)
                    {
                        continue;
                    }

                    hasColliders[i] = true;
                    break;
                }
            }

            // All boxes go onto this one child, so the whole set can be found, returned or removed
            // by its name.
            var parentGameObject = new GameObject(colliderObjectName)
            {
                transform =
                {
                    parent = gameObject.transform,
                }
            };

            // Each pass picks the largest all-occupied box anchored at any occupied cell, clears
            // its cells and emits one BoxCollider. A 1x1x1 box at an occupied cell always
            // qualifies, so every pass clears at least one cell and the loop ends once all
            // occupied cells are covered.
            while (hasColliders.Any(p => p))
            {
                if (addDelay)
                {
                    // Only GetColliders asks for this pause between boxes; GetBounds runs the
                    // merge without awaiting.
                    await Task.Delay(1);
                }

                var maxIndex = 0;
                // Starting at int.MinValue lets the first occupied cell win the first comparison,
                // since its box volume is at least 1.
                var maxCount = int.MinValue;
                var maxXEdges = 0;
                var maxYEdges = 0;
                var maxZEdges = 0;
                for (int i = 0; i < cellNumber; i++)
                {
                    if (hasColliders[i] is false)
                    {
                        continue;
                    }

                    // Calculate how many Cells x, y, z axis has continuously.
                    var xEdgeCount = 0;
                    // Steps follow CellDivider's layout: one x step moves yCount*zCount entries,
                    // one y step moves zCount entries and one z step moves one entry.
                    var index = i;
                    // The runs below count consecutive occupied cells along each axis from cell i;
                    // a test stops a run where it would wrap into the next row or leave the grid.
                    while (index >= 0 && index < cellNumber && hasColliders[index])
                    {
                        index += yDivisionCount * zDivisionCount; // Move one Cell to positive X
                        xEdgeCount += 1;
                        if (index / (yDivisionCount * zDivisionCount) >= xDivisionCount) // Next Index is past the last x
                        {
                            break;
                        }
                    }

                    var yEdgeCount = 0;
                    index = i;
                    while (index >= 0 && index < cellNumber && hasColliders[index])
                    {
                        index += zDivisionCount; // Move one Cell to Positive Y
                        yEdgeCount += 1;
                        if (index % (yDivisionCount * zDivisionCount) / zDivisionCount == 0) // Next Index has negative Y
                        {
                            break;
                        }
                    }

                    var zEdgeCount = 0;
                    index = i;
                    while (index >= 0 && index < cellNumber && hasColliders[index])
                    {
                        index += 1; // Move one Cell to Positive Z
                        zEdgeCount += 1;
                        if (index % zDivisionCount == 0) // Next Index has negative Z
                        {
                            break;
                        }
                    }

                    // The three runs bound the search from cell i: every box up to xEdgeCount by
                    // yEdgeCount by zEdgeCount is tried. Because each run stops at a grid edge,
                    // IsValidCubes never reads outside the array.
                    var maxSize = 0;
                    int xEdge = 0, yEdge = 0, zEdge = 0;
                    // Calculate how many Cells has Collider in every combination.
                    for (int xEdgeIndex = 1; xEdgeIndex <= xEdgeCount; xEdgeIndex++)
                    {
                        for (int yEdgeIndex = 1; yEdgeIndex <= yEdgeCount; yEdgeIndex++)
                        {
                            for (int zEdgeIndex = 1; zEdgeIndex <= zEdgeCount; zEdgeIndex++)
                            {
                                if (IsValidCubes(hasColliders, i, xEdgeIndex, yEdgeIndex, zEdgeIndex, yDivisionCount, zDivisionCount) is false)
                                {
                                    continue;
                                }

                                var size = xEdgeIndex * yEdgeIndex * zEdgeIndex;
                                // Equal volumes are not skipped, so among equal-volume shapes for
                                // one cell, the one found last in x, y, z loop order wins.
                                if (size < maxSize)
                                {
                                    continue;
                                }

                                maxSize = size;
                                xEdge = xEdgeIndex;
                                yEdge = yEdgeIndex;
                                zEdge = zEdgeIndex;
                            }
                        }
                    }

                    xEdgeCount = xEdge;
                    yEdgeCount = yEdge;
                    zEdgeCount = zEdge;
                    var possibleCubeCount = xEdgeCount * yEdgeCount * zEdgeCount;
                    // Here ties keep the earlier cell, so the lowest-index cell with the largest
                    // box is chosen.
                    if (possibleCubeCount <= maxCount)
                    {
                        continue;
                    }

                    maxIndex = i;
                    maxXEdges = xEdgeCount;
                    maxYEdges = yEdgeCount;
                    maxZEdges = zEdgeCount;
                    maxCount = possibleCubeCount;
                }

                // Remove Cells which are combined.
                for (int x = 0; x < maxXEdges; x++)
                {
                    for (int y = 0; y < maxYEdges; y++)
                    {
                        for (int z = 0; z < maxZEdges; z++)
                        {
                            // Uses the same strides as the run counting. The chosen box already
                            // passed IsValidCubes, so each index here is an occupied cell inside
                            // the grid.
                            var index = maxIndex + zDivisionCount * yDivisionCount * x + zDivisionCount * y + z;
                            hasColliders[index] = false;
                        }
                    }
                }

                var collider = parentGameObject.AddComponent<BoxCollider>();
                // Grid points act as cell centers, so the box center is the anchor point moved by
                // half of (count - 1) cells on each axis. Example: cellSize 1, anchor at the
                // origin and a 2x1x1 box give center (0.5, 0, 0) and size (2, 1, 1), spanning -0.5
                // to 1.5 on x.
                collider.center = cellPositions[maxIndex] + (new Vector3(maxXEdges, maxYEdges, maxZEdges) * cellSize / 2) - (Vector3.one * cellSize / 2);
                collider.size = new Vector3(maxXEdges, maxYEdges, maxZEdges) * cellSize;
            }

            // Removes only the temporary MeshColliders added above; the merged boxes stay on the
            // child object.
            for (int i = meshColliders.Length - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(meshColliders[i]);
            }
        }

        /// <summary>
        /// Transform.Find with a plain name looks only at direct children.
        /// </summary>
        private void RemoveOldColliders(GameObject gameObject, string colliderObjectName)
        {
            var oldColliderGameObject = gameObject.transform.Find(colliderObjectName);

            if (oldColliderGameObject != null)
            {
                Object.DestroyImmediate(oldColliderGameObject.gameObject);
            }
        }

        private BoxCollider[] GetColliders(GameObject gameObject, string colliderObjectName)
        {
            var colliderGameObject = gameObject.transform.Find(colliderObjectName);

            if (colliderGameObject != null)
            {
                return colliderGameObject.gameObject.GetComponents<BoxCollider>();
            }

            return null;
        }

        /// <summary>
        /// Bounds are read while the colliders still exist, because GetBounds deletes the child
        /// right after this call.
        /// </summary>
        private Bounds[] GetColliderBounds(GameObject gameObject, string colliderObjectName)
        {
            var colliderGameObject = gameObject.transform.Find(colliderObjectName);

            if (colliderGameObject != null)
            {
                var colliders = colliderGameObject.gameObject.GetComponents<BoxCollider>();
                var bounds = new Bounds[colliders.Length];
                for (int i = 0; i < colliders.Length; i++)
                {
                    bounds[i] = colliders[i].bounds;
                }

                return bounds;
            }

            return null;
        }

        /// <summary>
        /// Check if collider exists within provided superCube (xEdgeCount * yEdgeCount * zEdgeCount)
        /// </summary>
        private bool IsValidCubes(bool[] hasCollider, int index, int xEdgeCount, int yEdgeCount, int zEdgeCount, int yDivisionCount, int zDivisionCount)
        {
            // Walks the box from the anchor index with the grid strides and returns false at the
            // first empty cell.
            for (int x = 0; x < xEdgeCount; x++)
            {
                for (int y = 0; y < yEdgeCount; y++)
                {
                    for (int z = 0; z < zEdgeCount; z++)
                    {
                        var calculatedIndex = index + x * yDivisionCount * zDivisionCount + y * zDivisionCount + z;
                        if (hasCollider[calculatedIndex] is false)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the largest of the three sides; for example, size (3, 2, 1) gives 3. On ties the
        /// comparison falls through to y or z, which hold the same value.
        /// </summary>
        private float GetBoundsLength(Bounds bounds)
        {
            var size = bounds.size;
            if (size.x > size.y)
            {
                if (size.x > size.z)
                {
                    return size.x;
                }
            }
            else
            {
                if (size.y > size.z)
                {
                    return size.y;
                }
            }

            return size.z;
        }
    }
}
