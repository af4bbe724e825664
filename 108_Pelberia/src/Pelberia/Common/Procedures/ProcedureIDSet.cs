/*
 * Hands out and tracks prefixed IDs for the objects of a procedure. Each ID is a one-letter class
 * prefix, then '#', then a short part. Registry maps the full ID to the object and field that own
 * it, while NoPrefixRegistry holds the short parts so generated IDs skip any short part already
 * taken under any class. TraverseID walks the procedure and passes each ID field through a
 * callback whose return value is written back. RegisterAllIds runs it twice, first keeping valid
 * and upgraded IDs, then filling in missing or malformed ones, so new IDs avoid everything claimed
 * in the first pass.
 */
using Synergy.SynergyAppState;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using BelvoTo.ContentSystem.Viewers;
using StringDict = System.Collections.Generic.Dictionary<string, (object target, string fieldName)>;

namespace Pelberia.Common.Procedures
{
    public class ProcedureIDSet
    {
        /// <summary>
        /// Returns the value stored back into the visited ID field. oldId carries the object's
        /// older ID form (step or event ID, file name or alias) or null, and isLangId marks fields
        /// whose short part is also a language key.
        /// </summary>
        public delegate string IDUpdateFunc(
            ProcedureIDSet idSet, 
            object obj, string uid, string fieldName, string oldId, 
            IDClass prefixClass, bool isLangId);

        /// <summary>
        /// Works like IDUpdateFunc, but for fields that refer to an ID instead of owning one; the
        /// returned value replaces the reference.
        /// </summary>
        public delegate string ReferenceUpdateFunc(
            ProcedureIDSet idSet,
            object obj, string reference, string fieldName,
            IDClass prefixClass, bool isLangRef);

        /// <summary>
        /// The field name recorded in the registry for plain UID fields.
        /// </summary>
        public static string UidKey = "UID";

        /// <summary>
        /// LastID is the counter stepped by GetNextPrefixedID, and StartID keeps its seed so Clear
        /// can rewind it.
        /// </summary>
        private uint LastID;
        private uint StartID;
        /// <summary>
        /// Maps a full prefixed ID such as "F#..." to the object and field name that own it.
        /// </summary>
        private readonly StringDict Registry = new();
        /// <summary>
        /// Holds the short parts, with the prefix removed, of registered IDs, so generation never
        /// repeats a short part across classes.
        /// </summary>
        private readonly HashSet<string> NoPrefixRegistry = new();
        private readonly ProcedurePlayer _player;

        /// <summary>
        /// Shared by all instances and built once; the index is the IDClass value.
        /// </summary>
        private static string[] _classPrefixes = null;

        public ProcedureIDSet(Procedure procedure, ProcedurePlayer player)
        {
            _player = player;
            InitializePrefixes();
            // Seeds the counter from the hash of the procedure ID, cast to uint. After Clear, the
            // same seed gives the same run of generated IDs, apart from IDs skipped as taken.
            StartID = LastID = (uint)procedure.ID.GetHashCode();
        }
        
        static void InitializePrefixes()
        {
            // Only the first call builds the table.
            if (_classPrefixes != null) return;
            _classPrefixes = new string[5];
            for (var i = 0; i < _classPrefixes.Length; i++)
            {
                // Takes the first letter of the enum name, so GetPrefix(IDClass.F_File) is "F#";
                // only the values 0 to 4 get an entry.
                _classPrefixes[i] = $"{((IDClass)i).ToString()[0]}#";
            }
        }

        /// <summary>
        /// Generates a free ID and registers it at once, so a second call cannot hand out the same
        /// ID.
        /// </summary>
        public string RegisterNextIDFor(object target, IDClass prefixClass, string fieldName)
        {
            var id = GetNextPrefixedID(prefixClass);
            Debug.Log($"ProcedureID Registered LastID: {LastID} uid {id} target {target}");

            RegisterPrefixedId(id, target, fieldName);
            return id;
        }

        /// <summary>
        /// Steps LastID until the value is free both as a short part and as a full ID. The result
        /// is not registered here, and the caller must do that.
        /// </summary>
        public string GetNextPrefixedID(IDClass prefixClass)
        {
            var prefix = GetPrefix(prefixClass);
            String id;
            string prefixedId;
            do
            {
                LastID += 1;
                
                unchecked
                {
                    // Multiplies the counter by a fixed constant with 32-bit wraparound and writes
                    // the product as exactly eight lowercase hex digits; for example, a product of
                    // 255 becomes "000000ff".
                    id = ((uint)(LastID * 3039277261)).ToString("x8");
                    prefixedId = prefix + id;    
                }
            } while (NoPrefixRegistry.Contains(id) || Registry.ContainsKey(prefixedId));
            return prefixedId;
        }
        
        public void RegisterPrefixedId(string prefixedId, object target, string fieldName)
        {
            // Overwrites any earlier owner of the same full ID. The short part goes into a set, so
            // adding it twice has no effect.
            Registry[prefixedId] = (target, fieldName);
            NoPrefixRegistry.Add(RemovePrefix(prefixedId));
        }

        /// <summary>
        /// Static, so it builds the prefix table itself before use; ShortToPrefix("1a2b",
        /// IDClass.O_Operation) gives "O#1a2b".
        /// </summary>
        public static string ShortToPrefix(string id, IDClass prefixClass)
        {
            InitializePrefixes();
            return GetPrefix(prefixClass) + id;
        }
        /// <summary>
        /// Drops both the full ID and its short part.
        /// </summary>
        public void UnRegisterPrefixedId(string id)
        {
            Registry.Remove(id);
            NoPrefixRegistry.Remove(RemovePrefix(id));
        }

        public object GetTargetWithPrefixedId(string id, out string fieldName)
        {
            // An unknown ID yields the default tuple, so the method returns null and sets
            // fieldName to null.
            var target = Registry.GetValueOrDefault(id);
            fieldName = target.fieldName;
            return target.target;
        }
        
        /// <summary>
        /// Does the same lookup, but rebuilds the full ID from the class prefix and the short part
        /// first.
        /// </summary>
        public object GetTargetWithShortId(string id, IDClass prefixClass, out string fieldName)
        {
            var prefix = GetPrefix(prefixClass);
            var target = Registry.GetValueOrDefault(prefix + id);
            fieldName = target.fieldName;
            return target.target;
        }

        public void Clear()
        {
            Registry.Clear();
            NoPrefixRegistry.Clear();
            // Rewinds the counter so that generation restarts from the seed.
            LastID = StartID;
        }


        public void RegisterAllIds(Procedure procedure, bool editMode)
        {
            // Before any ID work, each content instance with no UID and a blank alias takes its
            // configuration's BackendFileID as its alias. Every alias is then passed through
            // ModelCleaner.GetCleanName, because the alias serves as the instance's old ID below.
            foreach (var contentConfig in procedure.ContentConfigurations)
            {
                foreach (var instance in contentConfig.Instances)
                {
                    if (instance.UID is null && string.IsNullOrWhiteSpace(instance.Alias))
                    {
                        instance.Alias = contentConfig.BackendFileID;
                    }

                    instance.Alias = ModelCleaner.GetCleanName(instance.Alias);
                }
            }
                        
            // 1. First pass, register things with existing ID's and convert old ID's to new ones
            TraverseID(procedure, (idSet, obj, uid, fieldName, oldId, prefixClass, isLangId) =>
            {
                var prefix = GetPrefix(prefixClass);
                bool hasPrefix = HasPrefix(uid);
                
                // A missing UID is filled here only when prefix plus oldId is not yet taken. For
                // example, two steps with old ID "7" both map to "F#7": the first keeps it, and
                // the second stays null for pass 2.
                if (uid == null)
                {
                    //upgrade from the previous int-based ID calculations for existing content
                    if (!string.IsNullOrWhiteSpace(oldId))
                    {
                        var upgradedUid = prefix + oldId;

                        if (Registry.ContainsKey(upgradedUid))
                        {
                            Debug.Log($"Duplicate old ID: {upgradedUid}");
                        }
                        else
                        {
                            uid = upgradedUid;
                            RegisterPrefixedId(uid, obj, fieldName);
                            Debug.Log($"Upgraded UID from old ID {uid}");
                        }
                    }
                    return uid;
                }

                //malformed, no id
                if (!hasPrefix)
                {
                    Debug.LogError($"Malformed UID: {uid}");
                    return uid;
                }

                // A UID that is already registered is not registered again. The object keeps the
                // UID, and pass 2 settles the clash.
                if (Registry.TryGetValue(uid, out var result))
                {
                    if (result.target == obj && result.fieldName == fieldName)
                    {
                        Debug.LogError($"Unexpected early registration of {uid} type {obj.GetType().Name} field {fieldName}");
                    }
                    else
                    {
                        Debug.LogError($"Duplicate UID: {uid} on type {obj.GetType().Name} Field {fieldName}");                    
                    }
                }
                else
                {
                    RegisterPrefixedId(uid, obj, fieldName);
                    Debug.Log($"Registered existing UID {uid}");
                }
                
                return uid;
            });
            //2: Second pass, assign IDs
            TraverseID(procedure, (idSet, obj, uid, fieldName, oldId, prefixClass, isLangId) =>
            {
                // Every field that is still null or malformed after pass 1 gets an ID here, and
                // clashes are settled.
                var prefix = GetPrefix(prefixClass);
                
                //no ID, make a new one
                if (uid == null)
                {
                    //upgrade from the previous int-based ID calculations for existing content
                    if (!string.IsNullOrEmpty(oldId))
                    {
                        uid = prefix + oldId;
                        if (obj is ContentInstance)
                        {
                            // For content instances, the candidate goes to
                            // GetAutoRenamedInstanceNameInDict together with the registry before
                            // the clash check.
                            uid = ProcedureReferenceManager.GetAutoRenamedInstanceNameInDict(Registry, uid);
                        }
                    }
                    else
                    {
                        uid = GetNextPrefixedID(prefixClass);
                    }
                }
            
                //malformed, no id
                if (!HasPrefix(uid))
                {
                    // A UID without '#' at index 1 is replaced by a freshly generated ID.
                    var newId = GetNextPrefixedID(prefixClass);
                    Debug.LogError($"Malformed UID: {uid} on type {obj.GetType().Name} Field {fieldName} Generating new {newId}");
                    uid = newId;
                }

                //found in registry
                if (Registry.TryGetValue(uid, out var result))
                {
                    //already delt with
                    if (result.target == obj && result.fieldName == fieldName)
                    {
                        // The same object and field means pass 1 already registered this ID, so
                        // nothing changes.
                        Debug.Log($"Found uid already registered to {obj.GetType().Name}");
                        return uid;
                    }
                    else if (editMode)
                    {
                        // In edit mode the clashing object gets a fresh ID. For language IDs, the
                        // localized entry is first copied from the old short key to the new one,
                        // so the copy keeps the same text.
                        Debug.LogError($"ID Collision {uid} type {result.target.GetType().Name} field {result.fieldName ?? "NULL"} and type {obj.GetType().Name} field {fieldName}");
                        //the editor only goes here in the case that a user is copying and pasting
                        //so now it's safe to make a new ID. make sure to make a new ID
                        var newId = GetNextPrefixedID(prefixClass);

                        if (isLangId)
                        {
                            Debug.Log($"Copying language key from {uid} to {newId}");
                            _player.LocalizedLoader.CopyLanguageKey(
                                RemovePrefix(uid),
                                RemovePrefix(newId));
                        }

                        uid = newId;
                        //register below
                    }
                    else
                    {
                        // Outside edit mode the clash is only logged. The ID is kept without
                        // registering, so the registry still points at the first owner.
                        Debug.Log($"ID Collision {uid} type {result.target.GetType().Name} field {result.fieldName ?? "NULL"} and type {obj.GetType().Name} field {fieldName}");

                        //ignore and move on
                        return uid;
                    }
                }
                // Reached for newly built IDs, renamed clashes and IDs left over from pass 1, so
                // each one is registered to this object and field.
                RegisterPrefixedId(uid, obj, fieldName);
                
                return uid;
            });

        }
        
        /// <summary>
        /// Indexes the static table, so InitializePrefixes must have run first; the constructor and
        /// ShortToPrefix see to that.
        /// </summary>
        public static string GetPrefix(IDClass idClass) => _classPrefixes[(int)idClass];

        public void TraverseID(object rootObj, IDUpdateFunc updateFunc)
        {
            // Each visited object that matches a case has its ID fields replaced by the callback's
            // return value, so the callback alone decides whether anything changes.
            TraverseInfo.SimpleTraverse(rootObj, o =>
            {
                switch (o)
                {
                    case Step step:
                        step.UID = updateFunc(this, step, step.UID, UidKey, step.ID, IDClass.F_File, isLangId: true);
                        break;
                    // QuizOperation is handled inside the Operation case, so it gets both its UID
                    // and its QuestionID.
                    case Operation operation:
                        // Operations, event groups, quiz questions and answers pass no old ID, so
                        // pass 2 generates a new ID whenever one is missing.
                        operation.UID = updateFunc(this, operation, operation.UID, UidKey, null, IDClass.O_Operation, isLangId: false);
                        if (operation is QuizOperation quizOp)
                        {
                            quizOp.QuestionID = updateFunc(this, quizOp, quizOp.QuestionID,       "QuestionID", null,   IDClass.F_File, isLangId: true);
                        }
                        break;
                    case QuizAnswer answer:
                        answer.AnswerID   = updateFunc(this, answer, answer.AnswerID,   "AnswerID", null,   IDClass.F_File, isLangId: true);
                        answer.FeedbackID = updateFunc(this, answer, answer.FeedbackID, "FeedbackID", null,   IDClass.F_File, isLangId: true);
                        break;
                    case EventGroup eventGroup:
                        eventGroup.UID = updateFunc(this, eventGroup, eventGroup.UID, UidKey, null,   IDClass.G_EventGroup, isLangId: false);
                        break;
                    case EventConfiguration eventConfig:
                        eventConfig.UID = updateFunc(this, eventConfig, eventConfig.UID,   UidKey, eventConfig.ID,  IDClass.E_Event, isLangId: false);
                        break;
                    case BaseContentConfiguration contentConfig:
                        // Only audio configurations generated from text mark their ID as a
                        // language key.
                        var hasTextId = contentConfig is AudioContentConfiguration {GenerateFromText: true} audioContentConfig;
                        contentConfig.UID = updateFunc(this, contentConfig, contentConfig.UID, "UID", contentConfig.FileName, IDClass.F_File, hasTextId);
                        break;
                    case ContentInstance instance:
                        instance.UID = updateFunc(this, instance, instance.UID, UidKey, instance.Alias, IDClass.I_Instance, isLangId: false);
                        break;
                }
            });
        }

        public void TraverseReferences(object obj, ReferenceUpdateFunc updateFunc)
        {
            TraverseInfo.SimpleTraverse(obj, o =>
                {
                    switch (o)
                    {
                        // Only AudioConfigurationAction.ClipName is visited, as a language
                        // reference of the file class.
                        case AudioConfigurationAction audioAction:
                            audioAction.ClipName = updateFunc(this, audioAction, audioAction.ClipName, "ClipName", IDClass.F_File,
                                isLangRef: true);
                            break;
                    }
                });
        }

        /// <summary>
        /// Collects, ignoring case, every short key that language content uses. These are ID fields
        /// flagged as language keys, with their prefix removed, plus clip name references exactly
        /// as stored. Both callbacks return their input, so the procedure is not modified, and
        /// nothing is added to the player's registry.
        /// </summary>
        public static HashSet<string> FindUsedShortKeys(Procedure procedure, ProcedurePlayer player)
        {
            var idSet = player.IDSet;
            HashSet<string> usedVoiceKeys = new(StringComparer.OrdinalIgnoreCase);
            idSet.TraverseID(procedure, (idset, obj, uid, fieldname, oldid, prefixclass, islangid) =>
            {
                if (islangid && !string.IsNullOrEmpty(uid))
                {
                    //this does not get added to registry and could be a duplicate
                    var id = RemovePrefix(uid);
                    usedVoiceKeys.Add(id);
                }

                return uid;
            });
            idSet.TraverseReferences(procedure, (idset, obj, reference, fieldname, prefixclass, islangref) =>
            {
                if (islangref && !string.IsNullOrEmpty(reference))
                {
                    var id = reference;
                    usedVoiceKeys.Add(id);
                }

                return reference;
            });
            return usedVoiceKeys;
        }

        /// <summary>
        /// True for any string of three or more characters with '#' in second place, such as
        /// "E#12"; the letter itself is not checked against a class.
        /// </summary>
        public static bool HasPrefix(string uid) => (uid is {Length: >= 3} && uid[1] == '#');
        
        public static string RemovePrefix(string prefixedId)
        {
            // Blank input gives null. A string that is too short, or has no '#' at index 1, is
            // logged and returned unchanged. Otherwise the first two characters are removed, so
            // "O#00ab12cd" becomes "00ab12cd".
            if (string.IsNullOrWhiteSpace(prefixedId)) return null;
            if (prefixedId.Length < 3)
            {
                Debug.LogError($"prefixedId {prefixedId} is too short");
                return prefixedId;
            }
            if (prefixedId[1] != '#')
            {
                Debug.LogError($"prefixedId {prefixedId} does not have a category prefix");
                return prefixedId;
            }
            return prefixedId[2..];
        }
        
        /// <summary>
        /// Returns every QuizOperation in the order the traversal visits them.
        /// </summary>
        public List<QuizOperation> CollectAllQuestions(Procedure procedure)
        {
            var quizOperations = new List<QuizOperation>();
            Debug.Log("Collecting all questions");
            TraverseInfo.SimpleTraverse(procedure, o =>
            {
                if (o is QuizOperation op)
                {
                    quizOperations.Add(op);
                }
            });
            return quizOperations;
        }
    }
}
