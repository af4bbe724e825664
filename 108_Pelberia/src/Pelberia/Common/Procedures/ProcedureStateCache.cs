/*
 * Holds the guidance state and the per-submesh material states that a procedure builds up,
 * creating each on demand, and pushes them to the scene. Material states are keyed by renderer
 * object and submesh index, so repeated requests for the same pair share one MaterialState.
 * ApplyAllStates applies the guidance, drops entries whose object has been destroyed, starts every
 * remaining material apply together, and logs the non-null messages once all have finished.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.Procedures
{

  public class ProcedureStateCache
  {
    public GuidanceState _guidance;
    public Dictionary<(GameObject rendererHolder, int submesh), MaterialState> _materialStates = new();

    public void Clear()
    {
      _guidance = null;
      _materialStates.Clear();
    }

    public void GetGuidance(out GuidanceState guidance)
    {
      if (_guidance == null)
        _guidance = new GuidanceState();

      guidance = _guidance;
    }

    public void SetGuidance(ProcedurePlayer player, string guidanceName, RevertRecord revertRecord)
    {
      // Null or empty names are ignored, so no revert entry is recorded for them.
      if (string.IsNullOrEmpty(guidanceName)) return;

      GetGuidance(out var guidance);
      guidance.UpdateWithNewGuidanceName(player, guidanceName, revertRecord);
    }

    /// <summary>
    /// targetName is used only when the entry is created; an existing entry keeps the name it was
    /// given first.
    /// </summary>
    public void GetMaterialState(string targetName, GameObject targetObject, int subMesh, out MaterialState materialState)
    {
      if (!_materialStates.TryGetValue((targetObject, subMesh), out materialState))
      {
        materialState = new MaterialState();
        materialState.TargetName = targetName;
        materialState.RendererHolder = targetObject;
        materialState.SubmeshIndex = subMesh;
        _materialStates[(targetObject, subMesh)] = materialState;
      }
    }

    /// <summary>
    /// Static, so every cache shares it. It is cleared before and after each use. Removal is
    /// deferred to a second loop because a dictionary cannot be changed while it is being
    /// enumerated.
    /// </summary>
    private static List<(GameObject rendererHolder, int submesh)> _toDelete = new List<(GameObject rendererHolder, int submesh)>();
    public async Task ApplyAllStates(ProcedurePlayer player)
    {
      var messages = new List<Task<string>>();
      if (_guidance != null)
      {
        _guidance.Apply(player);
      }

      _toDelete.Clear();

      foreach (var kvp in _materialStates)
      {
        var materialState = kvp.Value;
        // Unity's overloaded null check is also true for a destroyed GameObject, so states for
        // removed objects are dropped.
        if (materialState.RendererHolder == null)
        {
          _toDelete.Add(kvp.Key);
          continue;
        }

        messages.Add(materialState.Apply(player));
      }

      foreach (var key in _toDelete)
      {
        _materialStates.Remove(key);
      }
      _toDelete.Clear();

      // All material applies run concurrently; messages are logged only after every one has
      // returned.
      var results = await Task.WhenAll(messages);

      foreach (var result in results)
      {
        if (result != null)
        {
          Debug.Log(result);
        }
      }
    }
  }
}
