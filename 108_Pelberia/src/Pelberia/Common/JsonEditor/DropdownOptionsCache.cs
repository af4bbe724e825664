using System;
using System.Collections.Generic;
using System.Linq;

using TMPro;

using BelvoTo.CSharpUtil.Reflection;
using BelvoTo.ContentSystem.DataManagement;

namespace Pelberia.Common.JsonEditor
{
    // Reuse options lists when list is generated for the same data type
    public static class DropdownOptionsCache
    {
        /*
         * Cache for GetSubClassesOf results, using the main Type as the key.
         * (Value) Type[] is an array of the type and all classes and structs that derive from it.
         * (Value) TMP_Dropdown.OptionData is a matching List<> of TMP_Dropdown.OptionData references based on the Type[].
         */
        private static readonly Dictionary<Type, (Type[], List<TMP_Dropdown.OptionData>)> TypeCache = new Dictionary<Type, (Type[], List<TMP_Dropdown.OptionData>)>();

        /// <summary>
        /// Cache to store the reflection results of enums.
        /// </summary>
        private static readonly Dictionary<Type, (object[], Dictionary<string, int>, List<TMP_Dropdown.OptionData>)> EnumCache = new Dictionary<Type, (object[], Dictionary<string, int>, List<TMP_Dropdown.OptionData>)>();

        /// <summary>
        /// Subclasses listed here are dropped from the options for the keyed base type, so they
        /// cannot be picked for new data while older data that uses them still loads.
        /// </summary>
        private static readonly Dictionary<Type, Type[]> DeprecatedClasses = new Dictionary<Type, Type[]>
        {
            [typeof(Procedures.Operation)] = new[]
            {
                typeof(Procedures.TransformOperation),
                typeof(Procedures.OverrideSettingsOperation),
            },
        };

        /// <summary>
        /// Get Type array and OptionData list corresponding to Type 'type'
        /// </summary>
        /// <param name="type">Data type to get option/type data for</param>
        /// <param name="startListWithEmpty">Whether to add an empty first option representing null</param>
        /// <returns></returns>
        public static (Type[] typeArray, List<TMP_Dropdown.OptionData> optionDataList) GetOptionDataList(Type type, bool startListWithEmpty = true)
        {
            // Return existing data if possible
            if (TypeCache.TryGetValue(type, out (Type[], List<TMP_Dropdown.OptionData>) cacheResult))
            {
                // The cached list object itself is returned, and the cache key ignores
                // startListWithEmpty. Whichever call comes first decides whether the empty option
                // is there, and callers that change the list change it for every later caller.
                return cacheResult;
            }

            // Per its summary this holds the type itself as well as every class and struct that
            // derives from it, so the base type is offered as an option too.
            Type[] allSubclasses = ReflectionHelper.GetSubClassesOf(type);
            if (DeprecatedClasses.TryGetValue(type, out Type[] deprecatedChildClasses))
            {
                // Except also removes duplicates, so a type is never listed twice.
                allSubclasses = allSubclasses.Except(deprecatedChildClasses).ToArray();
            }

            // Arrays can only be initialised with a fixed rank
            Type[] typeArray = new Type[allSubclasses.Length];
            List<TMP_Dropdown.OptionData> optionDataList = new List<TMP_Dropdown.OptionData>();
            if (startListWithEmpty)
            {
                // The blank entry stands for null. When it is there, option indexes are one higher
                // than typeArray indexes. For example, option 3 maps to typeArray[2].
                optionDataList.Add(new TMP_Dropdown.OptionData(" "));
            }

            // Sort types by their names
            List<(Type type, string name, UnityEngine.Sprite icon)> typeTuples = new List<(Type, string, UnityEngine.Sprite)>(allSubclasses.Length);
            foreach (Type subclass in allSubclasses)
            {
                // Display info is cached per type, so building a type's info here also fills that
                // cache for later field lookups.
                DisplayTypeInfo displayTypeInfo = DisplayTypeInfo.GetCachedInfoForType(subclass);
                typeTuples.Add((subclass, displayTypeInfo.TypeDisplayName, displayTypeInfo.IconSprite));
            }

            int index = 0;
            // OrderBy is a stable sort, so types with equal display names keep the order
            // reflection returned them in.
            foreach ((Type sortedType, string name, UnityEngine.Sprite icon) in typeTuples.OrderBy(tuple => tuple.name))
            {
                typeArray[index++] = sortedType;

                // Every type option is drawn in the same fixed dark grey, 56/56/56 at full alpha.
                optionDataList.Add(new TMP_Dropdown.OptionData(name, icon, new UnityEngine.Color32(56, 56, 56, 255)));
            }

            // Add the uncached results to the cache and return them
            (Type[] typeArray, List<TMP_Dropdown.OptionData> optionDataList) tupleData = (typeArray, optionDataList);
            // Add throws if the key is already present. The check and the insert are not locked,
            // so this must only be called from one thread.
            TypeCache.Add(type, tupleData);
            return tupleData;
        }

        /// <summary>
        /// Get raw enum array and OptionData list corresponding to Type 'type'. Type must be an enum.
        /// </summary>
        /// <param name="type">Enum data type to get option/type data for</param>
        /// <returns>EnumArray, Dictionary of Enum IDs to Indexes (along with order of ID to Index), OptionDataList</returns>
        public static (object[] enumArray, Dictionary<string, int> enumIDToIndexes, List<TMP_Dropdown.OptionData> optionDataList) GetEnumOptionDataList(Type type)
        {
            // Return existing data if possible
            if (EnumCache.TryGetValue(type, out (object[], Dictionary<string, int>, List<TMP_Dropdown.OptionData>) cacheResult))
            {
                // The returned lists and dictionary are shared with every caller and must not be
                // changed.
                return cacheResult;
            }

            // Enum.GetValues throws when the type is not an enum. It returns values sorted by
            // their underlying number, not in declaration order.
            Array rawEnumValues = Enum.GetValues(type);
            object[] enumArray = new object[rawEnumValues.Length];
            List<TMP_Dropdown.OptionData> optionDataList = new List<TMP_Dropdown.OptionData>();

            // The enum's fields are read through DisplayTypeInfo so that each member's
            // DisplayTitle attribute can be looked up by name.
            var displayTypeInfo = DisplayTypeInfo.GetCachedInfoForType(type);

            // No need to sort, as rawEnumValues will already be in the order of the enum values
            // Dictionary with capacity and comparer as this will be read from much more often than it is written, and this avoids unnecessary reallocations.
            Dictionary<string, int> enumIDToIndexes = new Dictionary<string, int>(capacity: rawEnumValues.Length, comparer: StringComparer.InvariantCultureIgnoreCase);

            // Index int, as we need to know the upcoming index of the next new item to add
            int index = 0;
            foreach (object rawValue in rawEnumValues)
            {
                // After this increment, index points one past the current value, so the entry for
                // this value is stored at index - 1.
                enumArray[index++] = rawValue;

                // Convert value to string using System.Enum's logic so that we can get the field attributes
                string enumIDString = Enum.GetName(type, rawValue);

                // Get the display name attribute if it exists
                string displayName = displayTypeInfo.GetCustomAttributesForField(enumIDString).DisplayTitle;

                // A member with no display title, or an empty one, falls back to its name turned
                // into sentence case.
                if (string.IsNullOrEmpty(displayName))
                {
                    //  If display name was not set in the attribute, try converting it to sentence case.
                    displayName = InputLimiter.EnforceSentenceCase(enumIDString);
                }

                // Save the dict of enum id to index int in the options list
                enumIDToIndexes.Add(enumIDString, index - 1);

                // Add display name to options list
                optionDataList.Add(new TMP_Dropdown.OptionData(displayName));
            }

            // Add the uncached results to the cache and return them
            (object[] enumArray, Dictionary<string, int> enumIDToIndexes, List<TMP_Dropdown.OptionData> optionDataList) tupleData = (enumArray, enumIDToIndexes, optionDataList);
            // Aliased members share one value, so Enum.GetName returns the same name for both.
            // Adding that name to enumIDToIndexes a second time then throws.
            EnumCache.Add(type, tupleData);
            return tupleData;
        }
    }
}
