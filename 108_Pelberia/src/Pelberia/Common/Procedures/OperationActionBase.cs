/*
 * Provides the shared base for operations and configuration actions. Each object carries its own
 * guidance override settings, and a static table records which override options each concrete
 * class name supports. The static constructors of Operation and ConfigurationAction fill that
 * table through AddGuidanceOverrides. It creates one instance of each class and turns that
 * instance's relevant settings into option names. GetOverridenSettings combines the
 * procedure-level settings with the object's own overrides.
 */
using System;
using System.Collections.Generic;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using Newtonsoft.Json;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public abstract class OperationActionBase
    {
        /// <summary>
        /// Keyed by the simple class name, so two classes with the same Name in different
        /// namespaces map to one key.
        /// </summary>
        protected static Dictionary<string, List<string>> _nameToRelevantOverrides = new Dictionary<string, List<string>>();

        /// <summary>
        /// Does this actions or operation type support all of these guidance overrides?
        /// </summary>
        protected virtual HighlightOverrideSettings GetRelevantOverrides()
        {
            return new HighlightOverrideSettings();
        }

        /// <summary>
        /// Called after _typeMapping in Operation and ConfigurationAction
        /// </summary>
        /// <param name="typeList"></param>
        protected static void AddGuidanceOverrides(IEnumerable<Type> typeList)
        {
            foreach (var type in typeList)
            {
                var obj = InsertOrDeleteAction.CreateObjectOfType(type) as OperationActionBase;
                HighlightOverrideSettings hl = obj.GetRelevantOverrides();
                List<string> overrides = HighlightOverrideSettings.GetTrueOptionNames(hl);

                // Dictionary.Add throws ArgumentException if the name is already registered.
                _nameToRelevantOverrides.Add(type.Name, overrides);
                Debug.Log($"For type {type.Name} found {_nameToRelevantOverrides[type.Name].ToStringList()}");
            }
        }

        /// <summary>
        /// Returns the stored list itself for a known name, so changing it changes the table; an
        /// unknown name gets a new empty list.
        /// </summary>
        public static List<string> GetRelevantOverrides(string typeName)
        {
            if (_nameToRelevantOverrides.TryGetValue(typeName, out var overrides))
            {
                return overrides;
            }

            return new List<string>();
        }

        [HideNullOption]
        [HideDelete]
        [Advanced]
        [UnityEngine.Tooltip("Override a selection of guidance settings. Only the options relevant here are displayed")]
        [SortOrder(3)]
        public HighlightOverrideSettings GuidanceOverrideSettings = new HighlightOverrideSettings();
        
        /// <summary>
        /// Not serialized; decides which procedure-level settings GetOverridenSettings starts from.
        /// </summary>
        [JsonIgnore] public Procedure.ProcedureContext Context;


        public HighlightOverrideSettings GetOverridenSettings(Procedure procedure)
        {
            // Event context takes GuidanceEventSettings; any other context takes
            // GuidanceStepSettings, and this object's GuidanceOverrideSettings is passed as the
            // second argument.
            return HighlightOverrideSettings.OvershadowFirstBySecond(
                this.Context == Procedure.ProcedureContext.Event
                    ? procedure.GuidanceEventSettings
                    : procedure.GuidanceStepSettings,
                this.GuidanceOverrideSettings);
        }
    }
}
