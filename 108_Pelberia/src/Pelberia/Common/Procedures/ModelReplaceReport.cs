/*
 * Compares two model hierarchies, collects the differences as issues grouped under Missing, Added
 * and Change, and renders them as a rich-text report. Compare walks children matched by name:
 * names found on one side only become Missing or Added entries. Matched pairs have their local
 * position, rotation and scale compared, and their mesh and skinned mesh renderers checked for
 * material and texture changes. Transform changes carry a scaled error size, which FilterReport
 * uses to hide changes below a chosen number of significant digits.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// This class accepts 2 asset models and generates a comparison list of differences.
    /// Missing, Added, or Changed transforms, renderers, etc.
    /// </summary>
    public class ModelReplaceReport
    {
        public enum ReportKey
        {
            Missing,
            Change,
            Added,
        }
        public class Issue
        {
            public string ParentPath;
            public string Name;
            public string Text;
            public float ErrorSize;
        }

        /// <summary>
        /// Lists are created on first use by AddReportLine, so the dictionary only holds keys with
        /// at least one issue.
        /// </summary>
        private Dictionary<ReportKey, List<Issue>> _precisionIssues = new();
        private ModelReplaceReport() { }

        /// <summary>
        /// True once any issue is recorded, since empty lists are never stored.
        /// </summary>
        public bool HasContent { get { return _precisionIssues.Count > 0; } }

        /// <summary>
        /// Generates a ModelReplaceReport for the new and old models, using only the 2nd level down in the model's hierarchy
        /// The intent is that the top-level objects are the root of the models
        /// </summary>
        public static ModelReplaceReport Generate(GameObject oldGo, GameObject newGo, bool compareRoots)
        {
            var report = new ModelReplaceReport();
            report.Compare(oldGo.transform, newGo.transform, compareRoots);
            return report;
        }
        /// <summary>
        /// Matches any text from '&lt;' up to the next '&gt;', such as the &lt;b&gt; tags
        /// FilterReport writes, so RemoveTags yields a plain-text form of the report.
        /// </summary>
        static Regex _tagMatch = new Regex("<[^>]*>");
        public static string RemoveTags(string s)
        {
            return _tagMatch.Replace(s, "");
        }

        private void Compare(Transform oldTransform, Transform newTransform, bool compareRoots)
        {
            _precisionIssues.Clear();
            // With compareRoots the given transforms act as roots and only their descendants are
            // compared. Otherwise the first child of each is taken as the model root and compared,
            // including its own properties, under the name ModelRoot.
            if (compareRoots)
            {
                RecursiveCompare(oldTransform, newTransform, string.Empty);
            }
            else if(oldTransform.childCount > 0 && newTransform.childCount > 0)
            {
                var oldFirst = oldTransform.GetChild(0);
                var newFirst = newTransform.GetChild(0);
                var rootPath = "ModelRoot/";
                CompareTransformProperties(oldFirst, newFirst, rootPath, "ModelRoot");
                RecursiveCompare(oldFirst, newFirst, rootPath);
            }
            else
            {
                // Reached when either side has no child to use as its root.
                AddReportLine(ReportKey.Missing, "ModelRoot", "ModelRoot", $"failed to load one of the models");
            }
        }

        public string FilterReport(float significantDigits)
        {
            // Example: significantDigits 3 gives 0.001, so adjusted entries with a scaled error
            // below 0.001 are counted as hidden rather than listed.
            float maxError = Mathf.Pow(10, -significantDigits);

            if (_precisionIssues.Count > 0)
            {
                var sb = new StringBuilder();
                // Only the Adjusted section is filtered: Removed and Added pass a threshold of 0.
                // Sections with no issues are left out.
                AddReportSection(sb, "<b>Removed</b> elements", ReportKey.Missing, "#ff3333");
                AddReportSection(sb, "\n<b>Added</b> elements", ReportKey.Added, "#00ff00");
                AddReportSection(sb, "\n<b>Adjusted</b> elements", ReportKey.Change, "#ffff00", maxError);
                return sb.ToString();
            }
            else
            {
                // Returns null, not an empty string, when nothing was recorded.
                return null;
            }
        }

        // Recursively compare children
        private void RecursiveCompare(Transform oldT, Transform newT, string prefix)
        {
            // Children are matched only by name, so with duplicate sibling names each of them
            // pairs with the first same-named child on the other side.
            var oldChildren = GetChildren(oldT);
            var newChildren = GetChildren(newT);

            FindNotThere(oldChildren, newChildren, prefix, ReportKey.Missing);
            FindNotThere(newChildren, oldChildren, prefix, ReportKey.Added);

            // Only matched pairs are compared and descended into; an unmatched subtree appears
            // once, as a single Missing or Added path.
            foreach (var child in oldChildren)
            {
                var name = child.name;
                var match = FindMatch(newChildren, name);
                if (match == null) continue;

                CompareTransformProperties(child, match, prefix, name);

                var newPrefix = prefix + name + "/";
                RecursiveCompare(child, match, newPrefix);
            }
        }

        private void CompareTransformProperties(Transform oldT, Transform newT, string parentPath, string name)
        {
            // Local values are compared, so a change shows on the node where it happens rather
            // than on all of its descendants. Rotation is compared as Euler angles.
            AddPrecisionLine(oldT.localPosition, newT.localPosition, parentPath, name, "position");
            AddPrecisionLine(oldT.localEulerAngles, newT.localEulerAngles, parentPath, name, " rotation");
            AddPrecisionLine(oldT.localScale, newT.localScale, parentPath, name, "scale");
            // Renderer pairs go to RenderCompare; a renderer present on only one side is recorded
            // as removed or added.
            AddComponentLine<MeshRenderer>(oldT, newT, parentPath, name, "mesh renderer", RenderCompare);
            AddComponentLine<SkinnedMeshRenderer>(oldT, newT, parentPath, name, "skinned mesh renderer", RenderCompare);
        }

        private void RenderCompare(Renderer oldR, Renderer newR, string parentPath, string name)
        {
            var oldMat = oldR.sharedMaterials;
            var newMat = newR.sharedMaterials;
            // A null material array counts as zero materials.
            int oldCount = oldMat != null ? oldMat.Length : 0;
            int newCount = newMat != null ? newMat.Length : 0;
            if (oldCount != newCount)
            {
                AddReportLine(ReportKey.Change, parentPath, name, $"Material count from {oldCount} to {newCount}");
            }
            else
            {
                if (oldCount == 0) return;
                for (int i = 0; i < oldCount; ++i)
                {
                    var oldM = oldMat[i];
                    var newM = newMat[i];
                    // A slot that is empty on only one side is reported with none in place of the
                    // missing name; a slot empty on both sides is no change.
                    if (oldM == null || newM == null)
                    {
                        if (oldM != newM)
                            AddReportLine(ReportKey.Change, parentPath, name, $"Material {i} from {(oldM != null ? oldM.name : "none")} to {(newM != null ? newM.name : "none")}");
                        continue;
                    }
                    // Materials are matched by name, and a differing name skips the texture check
                    // for that slot.
                    if (oldM.name != newM.name)
                        AddReportLine(ReportKey.Change, parentPath, name, $"Material {i} name from {oldM.name} to {newM.name}");
                    else // Check for textures that are different
                    {
                        // We are checking all of the textures that we find in the first material.
                        foreach (var textureName in oldM.GetTexturePropertyNames())
                        {
                            // Only texture properties of the old material are checked, and only an
                            // old texture that is unset in the new material is reported. It is
                            // recorded under Missing, so it is listed in the Removed section.
                            Texture oldTexture = null;
                            // There is an old texture that isn't in the aligning material, this is considered a change.
                            if ((oldTexture = oldM.GetTexture(textureName)) != null && newM.GetTexture(textureName) == null)
                            {
                                AddReportLine(ReportKey.Missing, parentPath, name, "Texture " + textureName + "(" + oldTexture.name + ") in " + oldM.name + " removed");
                            }
                        }
                    }
                }
            }
        }
        private void AddComponentLine<T>(Transform oldChild, Transform newChild, string parentPath, string name, string text, System.Action<T, T, string, string> compare = null)
       where T : Component
        {
            // Both components present runs compare when one is given; old only is Missing, new
            // only is Added, and neither records nothing.
            var oldComp = oldChild.GetComponent<T>();
            var newComp = newChild.GetComponent<T>();

            if (oldComp != null)
            {
                if (newComp == null)
                {
                    AddReportLine(ReportKey.Missing, parentPath, name, text + " removed");
                    return;
                }
                // Comparison of 2 T types
                if (compare != null)
                {
                    compare(oldComp, newComp, parentPath, name);
                    return;
                }
            }
            else if (newComp != null)
            {
                AddReportLine(ReportKey.Added, parentPath, name, text + " added");
            }
        }

        private void AddPrecisionLine(Vector3 a, Vector3 b, string parentPath, string name, string text)
        {
            // Unity's Vector3 equality is approximate, so vectors closer than about 1e-5 count as
            // equal and produce no line.
            if (a == b)
                return;
            AddReportLine(ReportKey.Change, parentPath, name, $"{text} from {a} to {b}", GetPrecisionDiff(a, b));
        }

        private static float GetPrecisionDiff(Vector3 a, Vector3 b)
        {
            // The error is the largest per-component difference, taken relative to the larger
            // magnitude, or absolute when both the difference and the magnitudes are under 1e-3.
            // Example: 2 to 2.01 gives 0.01 / 2.01, about 0.005, while 0.0002 to 0.0005 gives
            // 0.0003. The relative branch never divides by zero, because it is only taken when the
            // difference or the larger magnitude is at least 1e-3.
            float maxError = 0;
            for (int i = 0; i < 3; ++i)
            {
                float ar = a[i];
                float br = b[i];
                float diff = Mathf.Abs(ar - br);
                float maxVal = Mathf.Max(Mathf.Abs(ar), Mathf.Abs(br));
                float scaledError = 1;
                if (diff < 1e-3f && maxVal < 1e-3f)//use absolute for small values
                    scaledError = diff;
                else
                    scaledError = diff / maxVal;//relative precision that is unitless
                maxError = Mathf.Max(maxError, scaledError);
            }
            return maxError;
        }

        // Find nodes that matched in search, but don't exist in another list
        private void FindNotThere(List<Transform> list, List<Transform> matchList, string parentPath, ReportKey key)
        {
            foreach (var t in list)
            {
                var name = t.name;
                var match = FindMatch(matchList, name);
                if (match == null)
                {
                    // The path is stored with a null name, which AddReportSection prints as the
                    // path alone.
                    AddReportLine(key, parentPath + name, null, "");
                }
            }
        }

        private Transform FindMatch(List<Transform> matchList, string name)
        {
            foreach (var c in matchList)
            {
                if (c.name == name)
                {
                    return c;
                }
            }
            return null;
        }

        private List<Transform> GetChildren(Transform t)
        {
            var list = new List<Transform>();
            foreach (Transform child in t)
                list.Add(child);
            return list;
        }
        /// <summary>
        /// errorSize defaults to 1000, so lines other than transform changes stay above any
        /// threshold from a non-negative significantDigits.
        /// </summary>
        private void AddReportLine(ReportKey key, string parentPath, string name, string text, float errorSize = 1000)
        {
            if (!_precisionIssues.TryGetValue(key, out List<Issue> reportLines))
            {
                reportLines = new List<Issue>();
                _precisionIssues[key] = reportLines;
            }
            reportLines.Add(new Issue() { ParentPath = parentPath, Name = name, Text = text, ErrorSize = errorSize });
        }
        private void AddReportSection(StringBuilder sb, string title, ReportKey key, string colorTag, float maxError = 0.0f)
        {
            if (_precisionIssues.TryGetValue(key, out var set))
            {
                sb.Append(title + "\n");
                int hiddenCount = 0;
                foreach (var line in set)
                {
                    // Lines at or above the threshold are written; the rest are only counted.
                    if (line.ErrorSize >= maxError)
                    {
                        // Entries with a name print the name and an indented description;
                        // path-only entries from FindNotThere print just the path.
                        var toAdd = line.Name != null ? $"  {line.Name}\n    {line.Text}\n" : $"  {line.ParentPath}\n";
                        sb.Append(toAdd);
                    }
                    else
                    {
                        ++hiddenCount;
                    }
                }
                if (hiddenCount > 0)
                {
                    sb.Append($"  {hiddenCount} issues filtered out as insignificant differences\n");
                }
            }
        }

    }
}
