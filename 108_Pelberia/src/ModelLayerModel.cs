/*
 * Holds a tree of model layers for JSON storage, starting from the root entry. The lookup
 * dictionary, the flat list and the renderer references are marked JsonIgnore and exist only at
 * runtime.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class ModelLayerModel
{
    public ModelLayerEntry rootLayerEntry = new ModelLayerEntry();
    [JsonIgnore]
    public Dictionary<string, ModelLayerEntry> EntriesDict = new Dictionary<string, ModelLayerEntry>();
    [JsonIgnore]
    public List<ModelLayerEntry> EntriesList = new List<ModelLayerEntry>();
}

[System.Serializable]
public class ModelLayerEntry
{
    [JsonIgnore] public GameObject RendererGameObject = null;
    [JsonIgnore] public Renderer Renderer = null;
    
    public ModelLayerEntry Parent { get; set; } = null;
    public List<ModelLayerEntry> Children { get; set; } = new List<ModelLayerEntry>();
    public string Name { get; set; } = "";
    public bool Visible { get; set; } = true;
    public string Id { get; set; }

    public string GetDebugString(int indent = 0)
    {
        // Dumps the tree recursively, adding four spaces per depth: the root at 0, its children at
        // 4 and grandchildren at 8; V tells whether a Renderer is set.
        string result = new string(' ', indent) + Id + ": " + Name + "(V: " + (Renderer != null) + ", ID: " + Id + ")\n";
        foreach (ModelLayerEntry e in Children)
        {
            result += e.GetDebugString(indent + 4);
        }
        return result;
    }
}
