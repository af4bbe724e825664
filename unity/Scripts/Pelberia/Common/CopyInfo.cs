using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Procedures;
using BelvoTo.UnityUtil;

namespace Pelberia.Common
{
    /// <summary>
    /// Elements of a procedure list on their way through the JSON editor's copy, cut, paste,
    /// insert and delete: their type, the objects and the list index of each. It travels as JSON
    /// (with type names), so every unpacking gives fresh objects.
    /// </summary>
    public class CopyInfo
    {
        public Type ObjectType;
        public List<object> Objects = new List<object>();
        public List<int> ObjectIndices = new List<int>();
        /// <summary>The language keys a paste gave new ids to, old key to new, so their texts go along.</summary>
        public Dictionary<string, string> CopiedLanguageKeys = new Dictionary<string, string>();

        private static JsonSerializerSettings Settings
        {
            get
            {
                var settings = Procedure.GetProcedureDeserializeSettings();
                settings.TypeNameHandling = TypeNameHandling.Auto;
                settings.NullValueHandling = NullValueHandling.Include;
                return settings;
            }
        }

        private string Pack() => JsonHelper.ToJson(this, false, TypeNameHandling.Auto, NullValueHandling.Include);

        public static CopyInfo UnpackInfo(string info)
        {
            return string.IsNullOrEmpty(info) ? null : JsonConvert.DeserializeObject<CopyInfo>(info, Settings);
        }

        /// <summary>The elements at the indices (in ascending order), to be pasted or put back later.</summary>
        public static string PrepareForCopyOrCut(IList list, Type type, List<int> indices, ProcedureViewer viewer)
        {
            var info = new CopyInfo { ObjectType = type };
            foreach (var index in indices.Distinct().OrderBy(i => i))
            {
                info.Objects.Add(list[index]);
                info.ObjectIndices.Add(index);
            }
            return info.Pack();
        }

        public static string PrepareInsertOfNewObject(int index, object newObject, Type type)
        {
            var info = new CopyInfo { ObjectType = type };
            info.Objects.Add(newObject);
            info.ObjectIndices.Add(index);
            return info.Pack();
        }

        /// <summary>
        /// Copied elements made ready to go into a list from the index on: one after the other,
        /// and every id the procedure already uses replaced by a new one (a language key keeps its
        /// texts under the new key). Null when there is nothing to paste.
        /// </summary>
        public static string PrepareForPaste(string copiedInfo, int toIndex, ProcedureIDSet idSet, out CopyInfo copyInfo, TypeInstanceTracker toList)
        {
            copyInfo = UnpackInfo(copiedInfo);
            if (copyInfo == null || copyInfo.Objects.Count == 0)
            {
                return null;
            }
            var pasted = copyInfo;
            var newIds = new HashSet<string>();
            foreach (var copied in pasted.Objects.Where(o => o != null))
            {
                idSet?.TraverseID(copied, (set, obj, uid, fieldName, oldId, prefixClass, isLangId) =>
                {
                    if (uid == null || (set.GetTargetWithPrefixedId(uid, out _) == null && !newIds.Contains(uid)))
                    {
                        return uid;
                    }
                    string newId;
                    do
                    {
                        newId = set.GetNextPrefixedID(prefixClass);
                    } while (newIds.Contains(newId));
                    newIds.Add(newId);
                    if (isLangId && ProcedureIDSet.HasPrefix(uid))
                    {
                        pasted.CopiedLanguageKeys[ProcedureIDSet.RemovePrefix(uid)] = ProcedureIDSet.RemovePrefix(newId);
                    }
                    return newId;
                });
            }
            pasted.ObjectIndices = Enumerable.Range(toIndex, pasted.Objects.Count).ToList();
            return pasted.Pack();
        }

        public int? LastIndex() => ObjectIndices.Count == 0 ? null : ObjectIndices.Max();

        public string LastIndexAsString() => LastIndex()?.ToString();

        /// <summary>
        /// Puts the objects into the list at their indices, lowest first, registering their ids
        /// with the player and copying the texts of renamed language keys.
        /// </summary>
        public void DoInsert(IList list, ProcedurePlayer player, ProcedureViewerState viewerState, Action<int, object> onPreInsert, Action<int, object> onPostInsert)
        {
            foreach (var (key, newKey) in CopiedLanguageKeys)
            {
                player?.LocalizedLoader?.CopyLanguageKey(key, newKey);
            }
            for (var i = 0; i < Objects.Count; i++)
            {
                var index = Math.Min(ObjectIndices[i], list.Count);
                var obj = Objects[i];
                onPreInsert?.Invoke(index, obj);
                list.Insert(index, obj);
                player?.IDSet?.TraverseID(obj, (set, target, uid, fieldName, oldId, prefixClass, isLangId) =>
                {
                    if (uid != null && set.GetTargetWithPrefixedId(uid, out _) == null)
                    {
                        set.RegisterPrefixedId(uid, target, fieldName);
                    }
                    return uid;
                });
                onPostInsert?.Invoke(index, obj);
            }
        }

        /// <summary>
        /// Takes the elements at the indices out of the list, highest first so the lower indices
        /// stay valid, and releases their ids.
        /// </summary>
        public void DoDelete(IList list, ProcedurePlayer player, ProcedureViewerState viewerState, Action<int, object> onPreDelete, Action<int, object> onPostDelete)
        {
            foreach (var index in ObjectIndices.OrderByDescending(i => i))
            {
                if (index < 0 || index >= list.Count)
                {
                    continue;
                }
                var obj = list[index];
                onPreDelete?.Invoke(index, obj);
                list.RemoveAt(index);
                player?.IDSet?.TraverseID(obj, (set, target, uid, fieldName, oldId, prefixClass, isLangId) =>
                {
                    if (uid != null && ReferenceEquals(set.GetTargetWithPrefixedId(uid, out _), target))
                    {
                        set.UnRegisterPrefixedId(uid);
                    }
                    return uid;
                });
                onPostDelete?.Invoke(index, obj);
            }
        }
    }
}
