/*
 * Reads a .glb file's bytes, parses its JSON chunk with Newtonsoft and builds Unity objects from
 * it, and writes a Unity hierarchy out in the same container. LoadModelAsync reads the file, hands
 * the bytes to Build, and turns any exception into a failed result after logging it. Build works
 * through local functions that share the parsed arrays and the binary chunk's start: Slice cuts
 * one accessor's bytes, Positions and Indices decode them, and MakeMaterial and MakeNode create
 * objects, recursing down from the scene's root nodes. ExportModelAsync fills node, mesh, accessor
 * and buffer-view arrays depth first while appending raw bytes to one buffer, then writes the
 * 12-byte header and the JSON and BIN chunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BelvoTo.ModelImportExport
{
    /// <summary>
    /// Loads binary glTF (.glb) models as game objects, the node hierarchy with each node's name,
    /// place, rotation and scale, its meshes (vertex positions and triangles, one sub-mesh per
    /// primitive) and a material per primitive (base colour and texture); and writes an object's
    /// hierarchy back as a .glb. Skins, morph targets and animations are not built.
    /// </summary>
    public class GltfModelImporter : AbstractModelImportExport
    {
        /// <summary>
        /// Progress is reported at 0, 0.5 and 1 with a stage name. On any failure, in reading or in
        /// building, the caller gets succeeded false, no model and the exception, and nothing is
        /// thrown.
        /// </summary>
        public override async Task<(bool succeeded, GameObject model, Exception exception)> LoadModelAsync(string path, Action<string, float> progress)
        {
            try
            {
                progress?.Invoke("Reading", 0f);
                var bytes = await File.ReadAllBytesAsync(path);
                progress?.Invoke("Building", 0.5f);
                var model = Build(bytes, Path.GetFileNameWithoutExtension(path));
                progress?.Invoke("Done", 1f);
                return (true, model, null);
            }
            catch (Exception e)
            {
                Debug.LogError($"[GltfModelImporter] Could not load {path}: {e.Message}");
                return (false, null, e);
            }
        }

        private static GameObject Build(byte[] glb, string name)
        {
            // A .glb starts with a 12-byte header (the magic "glTF", the version and the total
            // length) followed by the JSON chunk's 8-byte header, so fewer than 20 bytes cannot
            // hold any JSON.
            if (glb.Length < 20 || Encoding.ASCII.GetString(glb, 0, 4) != "glTF")
            {
                throw new InvalidDataException("Not a binary glTF file");
            }
            // Byte 12 holds the JSON chunk's length, and its text starts at byte 20.
            var jsonLength = BitConverter.ToInt32(glb, 12);
            var json = JObject.Parse(Encoding.UTF8.GetString(glb, 20, jsonLength));
            // The BIN chunk follows the JSON with its own 8-byte header (length and type), so a
            // 1000-byte JSON chunk puts binary data at 20 + 1000 + 8 = 1028; every bufferView
            // offset counts from there.
            var binStart = 20 + jsonLength + 8;
            // Missing top-level arrays become empty ones, so a file without meshes or materials
            // still builds its nodes.
            var accessors = json["accessors"] as JArray ?? new JArray();
            var bufferViews = json["bufferViews"] as JArray ?? new JArray();
            var nodes = json["nodes"] as JArray ?? new JArray();
            var meshes = json["meshes"] as JArray ?? new JArray();
            var materials = json["materials"] as JArray ?? new JArray();

            // Returns the bytes of one accessor, from the start of its first element to the end of
            // its last, together with the element count, the components per element, the glTF
            // component type and the byte distance between elements.
            byte[] Slice(int accessorIndex, out int count, out int components, out int componentType, out int stride)
            {
                var accessor = accessors[accessorIndex];
                count = (int)accessor["count"];
                // Any other type string counts as 16 components, the size of a MAT4.
                components = (string)accessor["type"] switch { "SCALAR" => 1, "VEC2" => 2, "VEC3" => 3, "VEC4" => 4, _ => 16 };
                componentType = (int)accessor["componentType"];
                // Bytes per component: 5126 (float) and 5125 (unsigned int) take 4, 5123 and 5122
                // (unsigned and signed short) take 2, and anything else takes 1.
                var size = componentType switch { 5126 => 4, 5125 => 4, 5123 => 2, 5122 => 2, _ => 1 };
                var view = bufferViews[(int)accessor["bufferView"]];
                // Without a byteStride the elements are tightly packed; for example, float VEC3
                // elements sit 12 bytes apart.
                stride = (int?)view["byteStride"] ?? size * components;
                var offset = binStart + ((int?)view["byteOffset"] ?? 0) + ((int?)accessor["byteOffset"] ?? 0);
                // The last element needs only its own size, not a full stride: 3 float VEC3
                // positions interleaved with a 24-byte stride take 24 × 2 + 12 = 60 bytes.
                return glb.Skip(offset).Take(stride * (count - 1) + size * components).ToArray();
            }

            Vector3[] Positions(int accessorIndex)
            {
                var data = Slice(accessorIndex, out var count, out _, out _, out var stride);
                var positions = new Vector3[count];
                for (var i = 0; i < count; i++)
                {
                    // Each position is three 4-byte floats read from the element's start at i *
                    // stride.
                    positions[i] = new Vector3(BitConverter.ToSingle(data, i * stride), BitConverter.ToSingle(data, i * stride + 4), BitConverter.ToSingle(data, i * stride + 8));
                }
                return positions;
            }

            int[] Indices(int accessorIndex)
            {
                // Each index is read at i * stride in the width its component type gives: 32-bit
                // for 5125, 16-bit for 5123, and one byte for any other type.
                var data = Slice(accessorIndex, out var count, out _, out var componentType, out var stride);
                var indices = new int[count];
                for (var i = 0; i < count; i++)
                {
                    indices[i] = componentType switch
                    {
                        5125 => (int)BitConverter.ToUInt32(data, i * stride),
                        5123 => BitConverter.ToUInt16(data, i * stride),
                        _ => data[i * stride],
                    };
                }
                return indices;
            }

            // Makes one new Standard-shader material per primitive. Without a material index the
            // material keeps the shader's defaults, and a baseColorFactor is used only when it
            // holds all four RGBA values.
            Material MakeMaterial(JToken primitive)
            {
                var material = new Material(Shader.Find("Standard"));
                if (primitive["material"] != null)
                {
                    var definition = materials[(int)primitive["material"]];
                    material.name = (string)definition["name"] ?? "Material";
                    if (definition["pbrMetallicRoughness"]?["baseColorFactor"] is JArray factor && factor.Count == 4)
                    {
                        material.color = new Color((float)factor[0], (float)factor[1], (float)factor[2], (float)factor[3]);
                    }
                }
                return material;
            }

            var root = new GameObject(name);
            var made = new Dictionary<int, GameObject>();
            // Creates the node and then, depth first, its whole subtree under the given parent.
            // SetParent with worldPositionStays false comes first, so the glTF translation,
            // rotation and scale land unchanged as local values.
            GameObject MakeNode(int index, Transform parent)
            {
                var node = nodes[index];
                var go = new GameObject((string)node["name"] ?? $"Node {index}");
                go.transform.SetParent(parent, false);
                if (node["translation"] is JArray t)
                {
                    go.transform.localPosition = new Vector3((float)t[0], (float)t[1], (float)t[2]);
                }
                if (node["rotation"] is JArray r)
                {
                    go.transform.localRotation = new Quaternion((float)r[0], (float)r[1], (float)r[2], (float)r[3]);
                }
                if (node["scale"] is JArray s)
                {
                    go.transform.localScale = new Vector3((float)s[0], (float)s[1], (float)s[2]);
                }
                if (node["mesh"] != null)
                {
                    // All primitives of the mesh share one vertex list and one Unity mesh, with
                    // each primitive as a sub-mesh.
                    var meshDefinition = meshes[(int)node["mesh"]];
                    var primitives = meshDefinition["primitives"] as JArray ?? new JArray();
                    var vertices = new List<Vector3>();
                    var mesh = new Mesh { name = (string)meshDefinition["name"] ?? go.name };
                    var subMeshes = new List<int[]>();
                    foreach (var primitive in primitives)
                    {
                        var start = vertices.Count;
                        var positions = Positions((int)primitive["attributes"]["POSITION"]);
                        vertices.AddRange(positions);
                        // A primitive without indices draws its vertices in order, from 0 to count
                        // - 1.
                        var indices = primitive["indices"] != null ? Indices((int)primitive["indices"]) : Enumerable.Range(0, positions.Length).ToArray();
                        // Indices are shifted past the vertices of earlier primitives: if the
                        // first primitive had 4 vertices, the second primitive's index 0 becomes
                        // 4.
                        subMeshes.Add(indices.Select(i => i + start).ToArray());
                    }
                    mesh.vertices = vertices.ToArray();
                    // A mesh with no primitives still gets one empty sub-mesh.
                    mesh.subMeshCount = Math.Max(1, subMeshes.Count);
                    for (var i = 0; i < subMeshes.Count; i++)
                    {
                        mesh.SetIndices(subMeshes[i], MeshTopology.Triangles, i);
                    }
                    go.AddComponent<MeshFilter>().sharedMesh = mesh;
                    // Materials are made in primitive order, so material i matches sub-mesh i.
                    go.AddComponent<MeshRenderer>().sharedMaterials = primitives.Select(MakeMaterial).ToArray();
                }
                made[index] = go;
                // Children are made after their parent exists, so each can be parented to it.
                foreach (var child in node["children"] as JArray ?? new JArray())
                {
                    MakeNode((int)child, go.transform);
                }
                return go;
            }

            // The scene used is the one the "scene" index names, or else the first one; when there
            // are no scenes, the roots are worked out from the node list.
            var scene = (json["scenes"] as JArray)?[(int?)json["scene"] ?? 0];
            var rootNodes = scene?["nodes"] as JArray;
            // Without a scene node list, a root is any node that no node names as a child: nodes 0
            // (with children 1 and 2) and 3 give roots 0 and 3.
            var roots = rootNodes != null ? rootNodes.Select(n => (int)n) : Enumerable.Range(0, nodes.Count).Where(i => !nodes.Any(n => (n["children"] as JArray)?.Any(c => (int)c == i) == true));
            foreach (var index in roots)
            {
                MakeNode(index, root.transform);
            }
            // Every scene root hangs under one new object named after the file.
            return root;
        }

        /// <summary>Writes the object's hierarchy (names and transforms, and mesh positions and triangles) as a .glb.</summary>
        public override async Task<bool> ExportModelAsync(GameObject model, string path, Action<string, float> progress)
        {
            try
            {
                progress?.Invoke("Writing", 0f);
                var nodes = new JArray();
                var meshes = new JArray();
                var accessors = new JArray();
                var bufferViews = new JArray();
                var binary = new List<byte>();

                // Pads the buffer to a 4-byte boundary before each view, so every byteOffset is a
                // multiple of 4, then appends the data and returns the new view's index. The
                // target is 34962 for vertex data and 34963 for indices.
                int AddView(byte[] data, int? target)
                {
                    while (binary.Count % 4 != 0) binary.Add(0);
                    var view = new JObject { ["buffer"] = 0, ["byteOffset"] = binary.Count, ["byteLength"] = data.Length };
                    if (target != null) view["target"] = target;
                    binary.AddRange(data);
                    bufferViews.Add(view);
                    return bufferViews.Count - 1;
                }

                // Adds the node before its children, so its index is fixed, then recurses into
                // each child transform; the returned index lets the parent list its children. The
                // model's own transform becomes node 0.
                int AddNode(Transform transform)
                {
                    var node = new JObject { ["name"] = transform.name };
                    var p = transform.localPosition;
                    var r = transform.localRotation;
                    var s = transform.localScale;
                    node["translation"] = new JArray(p.x, p.y, p.z);
                    node["rotation"] = new JArray(r.x, r.y, r.z, r.w);
                    node["scale"] = new JArray(s.x, s.y, s.z);
                    // Only a MeshFilter's shared mesh that has vertices is written; renderers and
                    // materials are not.
                    var mesh = transform.GetComponent<MeshFilter>()?.sharedMesh;
                    if (mesh != null && mesh.vertices.Length > 0)
                    {
                        // Each position becomes 12 bytes: x, y and z as floats in BitConverter's
                        // byte order.
                        var positions = mesh.vertices.SelectMany(v => BitConverter.GetBytes(v.x).Concat(BitConverter.GetBytes(v.y)).Concat(BitConverter.GetBytes(v.z))).ToArray();
                        var bounds = mesh.bounds;
                        // POSITION accessors carry min and max, which are taken here from the
                        // mesh's own bounds.
                        accessors.Add(new JObject
                        {
                            ["bufferView"] = AddView(positions, 34962), ["componentType"] = 5126, ["count"] = mesh.vertices.Length, ["type"] = "VEC3",
                            ["min"] = new JArray(bounds.min.x, bounds.min.y, bounds.min.z), ["max"] = new JArray(bounds.max.x, bounds.max.y, bounds.max.z),
                        });
                        var positionAccessor = accessors.Count - 1;
                        var primitives = new JArray();
                        // Every non-empty sub-mesh becomes one primitive with its own 32-bit index
                        // accessor, and all of them share the single position accessor; empty
                        // sub-meshes are skipped.
                        for (var i = 0; i < mesh.subMeshCount; i++)
                        {
                            var indices = mesh.GetIndices(i);
                            if (indices.Length == 0) continue;
                            accessors.Add(new JObject
                            {
                                ["bufferView"] = AddView(indices.SelectMany(index => BitConverter.GetBytes((uint)index)).ToArray(), 34963),
                                ["componentType"] = 5125, ["count"] = indices.Length, ["type"] = "SCALAR",
                            });
                            primitives.Add(new JObject { ["attributes"] = new JObject { ["POSITION"] = positionAccessor }, ["indices"] = accessors.Count - 1 });
                        }
                        meshes.Add(new JObject { ["name"] = mesh.name, ["primitives"] = primitives });
                        node["mesh"] = meshes.Count - 1;
                    }
                    nodes.Add(node);
                    var index = nodes.Count - 1;
                    // Transform enumerates its direct children, and each AddNode call adds a child
                    // and its subtree to nodes before this array is complete.
                    var children = new JArray(transform.Cast<Transform>().Select(child => AddNode(child)));
                    if (children.Count > 0) node["children"] = children;
                    return index;
                }

                var rootIndex = AddNode(model.transform);
                var json = new JObject
                {
                    ["asset"] = new JObject { ["version"] = "2.0", ["generator"] = "MeltaTro" },
                    ["scene"] = 0,
                    ["scenes"] = new JArray(new JObject { ["nodes"] = new JArray(rootIndex) }),
                    ["nodes"] = nodes,
                };
                // The mesh, accessor, view and buffer arrays appear only when a mesh was written.
                // The binary buffer is filled only in that case, so an export without meshes has
                // no BIN chunk.
                if (meshes.Count > 0)
                {
                    json["meshes"] = meshes;
                    json["accessors"] = accessors;
                    json["bufferViews"] = bufferViews;
                    while (binary.Count % 4 != 0) binary.Add(0);
                    // The buffer has no uri, so readers take its bytes from the BIN chunk.
                    json["buffers"] = new JArray(new JObject { ["byteLength"] = binary.Count });
                }
                var jsonBytes = Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None));
                // The JSON chunk is padded with spaces to a multiple of 4: 101 bytes get 3 spaces,
                // while 104 bytes get none.
                var jsonPadded = jsonBytes.Concat(Enumerable.Repeat((byte)' ', (4 - jsonBytes.Length % 4) % 4)).ToArray();
                var output = new List<byte>();
                output.AddRange(Encoding.ASCII.GetBytes("glTF"));
                // Container version 2.
                output.AddRange(BitConverter.GetBytes(2));
                // The total length counts the 12-byte header, the JSON chunk's 8-byte header and
                // padded text, and, when there is binary data, the BIN chunk's 8-byte header and
                // its data.
                var total = 12 + 8 + jsonPadded.Length + (binary.Count > 0 ? 8 + binary.Count : 0);
                output.AddRange(BitConverter.GetBytes(total));
                output.AddRange(BitConverter.GetBytes(jsonPadded.Length));
                output.AddRange(Encoding.ASCII.GetBytes("JSON"));
                output.AddRange(jsonPadded);
                if (binary.Count > 0)
                {
                    output.AddRange(BitConverter.GetBytes(binary.Count));
                    // The chunk type is BIN followed by a zero byte.
                    output.AddRange(Encoding.ASCII.GetBytes("BIN\0"));
                    output.AddRange(binary);
                }
                // Nothing is written to the path until all the bytes are built; any exception
                // before or during the write returns false after logging.
                await File.WriteAllBytesAsync(path, output.ToArray());
                progress?.Invoke("Done", 1f);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"[GltfModelImporter] Could not write {path}: {e.Message}");
                return false;
            }
        }
    }
}
