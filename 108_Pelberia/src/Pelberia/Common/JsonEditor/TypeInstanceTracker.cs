/*
 * Builds and maintains a tree of trackers that mirrors an object graph for a JSON editor window,
 * with one tracker per root value, field, list item, foldable group or extra row. Each tracker
 * holds its value, reflection data, the prefab that displays it, expansion and search state, and a
 * cached pixel height. CalcDisplayHeight first rebuilds children from the current value top-down,
 * reusing old trackers whose values are the same objects, and merges search matches upward. It
 * then sums heights bottom-up. DisplayContent relies on those cached heights to place pooled
 * display elements only where they overlap the visible range. Invalidation methods flag a tracker
 * and its ancestors so the next layout pass recomputes, and dragging temporarily inserts a
 * placeholder tracker into a list's children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Pelberia.Common.Highlighting;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    /// <summary>
    /// A tracker can act both as the drop placeholder shown during a drag and as the recipient that
    /// works out which list and index receive the drop.
    /// </summary>
    public class TypeInstanceTracker : IDragPlaceHolder, IDragRecipient
    {
        /// <summary>
        /// ChildAndSelfMatched is both bits together; later code compares with "&gt;", so
        /// SearchState &gt; Matched holds exactly when the ChildMatched bit is set (values 2 or 3).
        /// </summary>
        [Flags]
        public enum SearchMatchState
        {
            None = 0,
            Matched = 1 << 0,
            ChildMatched = 1 << 1,
            ChildAndSelfMatched = Matched | ChildMatched
        }
        
        // ReSharper disable once InconsistentNaming
        public SearchMatchState SearchState = SearchMatchState.None;

        /// <summary>
        /// Used to look up the cached display info; it changes only through UpdateWithNewData with
        /// changeType set.
        /// </summary>
        public Type ValueType;
        public Type DisplayType => _typeInfo.DisplayType;
        /// <summary>
        /// Current object; re-read from ValueGetter whenever one is set, otherwise only replaced
        /// explicitly.
        /// </summary>
        public object Value;
        /// <summary>
        /// Starts as localId (null if empty) and is replaced by an un-camel-cased field or type
        /// name for field and list children.
        /// </summary>
        public string FieldTag;
        /// <summary>
        /// Key of this tracker inside its parent: a field name, a list index as text, a group id,
        /// "AdditionalTracker_" plus an index, or "-1" for the drag placeholder; used in undo id
        /// chains, display paths and FindChildNamed.
        /// </summary>
        public string LocalId;
        /// <summary>
        /// Segments placed before the parent's chain in GetUndoIdChain; usually only the root sets
        /// them.
        /// </summary>
        public List<string> AddressPrefix;
        public FieldInfo FieldInfo;
        public bool HideNullOption;
        public bool HideDeleteButton;
        public bool HidePlusButton;
        public string GroupInFoldableDisplayTitle;

        /// <summary>
        /// Only Expanded and TemporarilyExpanded satisfy this check; ExpandedPerm is not among the
        /// values tested.
        /// </summary>
        public bool IsExpanded =>
            _expandedState == ExpansionState.Expanded || _expandedState == ExpansionState.TemporarilyExpanded;

        /// <summary>
        /// True when the prefab is always expanded, when it does not hide the expander for empty
        /// content, or when at least one child exists; e.g. a HideExpandIfEmpty prefab with
        /// NestedTrackers null gives false.
        /// </summary>
        public bool CanBeExpanded =>
            Prefab?.AlwaysExpanded == true || (Prefab?.HideExpandIfEmpty != true || (NestedTrackers != null && NestedTrackers.Count > 0));

        /// <summary>
        /// An always-expanded prefab can never collapse; otherwise the same emptiness rule as
        /// CanBeExpanded applies.
        /// </summary>
        public bool CanBeCollapsed =>
            Prefab?.AlwaysExpanded != true && (Prefab?.HideExpandIfEmpty != true || (NestedTrackers != null && NestedTrackers.Count > 0));

        public ExpansionState ExpandedState
        {
            get => _expandedState;
            set
            {
                if (value == _expandedState) {
                    return;
                }

                // Only moves into or out of Collapsed change the laid-out height, so
                // TemporarilyExpanded to Expanded changes the state without invalidating any
                // heights.
                var shouldUpdateParents = (_expandedState == ExpansionState.Collapsed || value == ExpansionState.Collapsed);
                _expandedState = value;
                if (shouldUpdateParents) {
                    InvalidateHeightForThisAndParents();
                }
            }
        }

        /// <summary>
        /// Visits the already built children in pre-order and post-order; either action may be
        /// null, and no children are rebuilt.
        /// </summary>
        public void DoRecursive(Action<TypeInstanceTracker> actionParentFirst, Action<TypeInstanceTracker> actionParentLast)
        {
            actionParentFirst?.Invoke(this);

            if (NestedTrackers != null) {
                foreach (var tracker in NestedTrackers) {
                    tracker.DoRecursive(actionParentFirst, actionParentLast);
                }
            }

            actionParentLast?.Invoke(this);
        }

        /// <summary>
        /// Walks up to the root, reverting only temporary states so that permanent expansions the
        /// user chose stay open.
        /// </summary>
        public void CollapseTemporaryExpansion()
        {
            if (ExpandedState == ExpansionState.TemporarilyExpanded) {
                ExpandedState = ExpansionState.Collapsed;
            }

            if (ShowAdvanced == ExpansionState.TemporarilyExpanded) {
                ShowAdvanced = ExpansionState.Collapsed;
            }

            Parent?.CollapseTemporaryExpansion();
        }

        /// <summary>
        /// Walks up to the root, turning temporary expansion of the node and of its advanced fields
        /// into Expanded.
        /// </summary>
        public void MakeTemporaryExpansionPermanent()
        {
            if (ExpandedState == ExpansionState.TemporarilyExpanded) {
                ExpandedState = ExpansionState.Expanded;
            }

            if (ShowAdvanced == ExpansionState.TemporarilyExpanded) {
                ShowAdvanced = ExpansionState.Expanded;
            }

            Parent?.MakeTemporaryExpansionPermanent();
        }

        /// <summary>
        /// Set for fields listed in the type's AdvancedFields; the parent's RefreshHiddenState may
        /// hide such children while its ShowAdvanced is Collapsed.
        /// </summary>
        private bool _advanced;

        /// <summary>
        /// When true, the next DisplayIfVisible runs a full Setup on the display element instead of
        /// QuickUpdate.
        /// </summary>
        private bool _displayInvalid;
        /// <summary>
        /// When true, the next UpdateStructureAndSearchState rebuilds the children from the current
        /// value.
        /// </summary>
        private bool _childStructureInvalid;
        public string ErrorMsg;
        /// <summary>
        /// Number of children built in the last rebuild, extra trackers included; zero when Value
        /// is null.
        /// </summary>
        public int ChildCount;
        private ExpansionState _showAdvanced = ExpansionState.Collapsed;
        /// <summary>
        /// The order matters because ExpandThisAndParents and CalcDisplayHeightRecursive use "&lt;"
        /// so that a state is only ever raised.
        /// </summary>
        public enum ExpansionState { Collapsed = 0, TemporarilyExpanded = 1, Expanded = 2, ExpandedPerm = 3 };

        public ExpansionState ShowAdvanced
        {
            get => _showAdvanced;
            set
            {
                if (value == _showAdvanced) {
                    return;
                }

                _showAdvanced = value;
                // Showing or hiding advanced fields changes which children count toward height, so
                // every ancestor must be measured again.
                InvalidateHeightForThisAndParents();
            }
        }

        private bool _shouldHighlight;

        public bool ShouldHighlight
        {
            get => _shouldHighlight;
            set
            {
                if (_shouldHighlight == value) {
                    return;
                }

                _shouldHighlight = value;
                // Only switching the highlight on forces a full display setup.
                if (_shouldHighlight) {
                    _displayInvalid = true;
                }
            }
        }

        private bool _shouldSignalChange;

        public bool ShouldSignalChange
        {
            get => _shouldSignalChange;
            set
            {
                if (_shouldSignalChange == value) {
                    return;
                }

                _shouldSignalChange = value;
                if (_shouldSignalChange) {
                    _displayInvalid = true;
                }
            }
        }

        private bool _freshSelection;

        public bool FreshSelection
        {
            get => _freshSelection;
            set => _freshSelection = value;
        }

        /// <summary>
        /// Selection is not stored here but read from the window's manager, so the window must be
        /// set first.
        /// </summary>
        public bool IsSelected => _window.Manager.CurrentlySelectedItem == this;
        public bool IsSecondarySelected => _window.Manager.IsSecondarySelected(this);
        public bool IsInspectorSelected { get; set; }

        public bool IsAnySelected => IsSelected || IsSecondarySelected;
        /// <summary>
        /// Asks the window on each read; the result is stored in SearchState during the structure
        /// pass.
        /// </summary>
        public bool IsASearchMatch => _window.CheckForSearchMatch(this);

        public List<TypeInstanceTracker> NestedTrackers;
        private ValidationErrorState _validationErrorState;
        
        private ExpansionState _expandedState = ExpansionState.Collapsed;
        /// <summary>
        /// While true and the manager's layout level is Scroll or lower, the structure and height
        /// passes return early and reuse the cached result.
        /// </summary>
        private bool _heightKnown;
        /// <summary>
        /// Set by the parent's RefreshHiddenState and by search filtering; hidden trackers add no
        /// height and are skipped by DisplayContent.
        /// </summary>
        private bool _hidden;
        /// <summary>
        /// True when the parent's prefab has a custom child holder whose name equals this LocalId;
        /// such children are drawn into that holder and never add to the parent's height.
        /// </summary>
        private bool _custom;
        //This is cached bit that *contains* our height
        private float _height;

        public TypeInstanceTracker Parent;

        public Vector3 DragTestPoint;

        /// <summary>
        /// Issue: When invalidating our value, we would like to have ValueGetter as well, otherwise we
        /// don't know how to get the new value. But ValueGetter requires FuncHolder, which in turn requires our LocalID... and the
        /// we need ValueGetter to get our value... chicken and egg.... Fixable with with intricate dependency chaining using lambdas... ugh
        /// So we take the shortcut: Giving a func holder along, and rebuilding the value getter from it, including the info that it needs.
        /// Other fields we also need to rebuild from what we know about our lists, though Are they really needed?
        /// Question maybe: Can we in some way store the "Value Getter", including all information, independent of the tracker?
        /// </summary>
        public IndexAndFuncHolder FuncHolder;
        /// <summary>
        /// Called with the parent tracker to obtain this tracker's value: a field child reads its
        /// field from the parent's Value, a list item calls FuncHolder.Perform.
        /// </summary>
        public ValueGetterFunc ValueGetter;
        private DisplayTypeInfo _typeInfo;
        /// <summary>
        /// Template used to display this value; with no prefab the tracker gets height 0 and no
        /// structure update.
        /// </summary>
        public DisplayBase Prefab;
        public delegate object ValueGetterFunc(TypeInstanceTracker parent);

        public delegate void TrackerInitFunc(TypeInstanceTracker t);
        private JsonWindow _window;
        private JsonWindowFrame _frame;
        private string _displayName;
        public CustomAttributes CustomAttributes;

        /// <summary>
        /// Binds a list index to an item accessor so a list child can re-read its item from the
        /// parent's current list; index 2 calls func(parent.Value, 2).
        /// </summary>
        public class IndexAndFuncHolder
        {
            private readonly int _i;
            private readonly Func<object, int, object> _func;

            public IndexAndFuncHolder(int i, Func<object, int, object> func)
            {
                _i = i;
                _func = func;
            }

            public object Perform(TypeInstanceTracker parent)
            {
                return _func(parent.Value, _i);
            }
        }

        /// <summary>
        /// Re-reads the value through the getter, which reads from the parent, so the parent's
        /// Value must already be current; then it marks height, display and child structure as
        /// stale.
        /// </summary>
        public void InvalidateValue()
        {
            if (ValueGetter != null) {
                Value = ValueGetter(Parent);
            }

            InvalidateHeightForThisAndParents();
            _displayInvalid = true;
            _childStructureInvalid = true;
        }

        /// <summary>
        /// Reflection item access wraps out-of-range errors in TargetInvocationException; with
        /// ignoreIndexOut set such an error returns false (for instance after the item left the
        /// list), and any other failure is rethrown. Without a getter the result is true.
        /// </summary>
        public bool RefreshValue(bool ignoreIndexOut = false)
        {
            try
            {
                if (ValueGetter != null) {
                    Value = ValueGetter(Parent);
                }

                return true;
            }
            catch (TargetInvocationException inv)
            {
                if (inv.InnerException is ArgumentOutOfRangeException)
                {
                    if (ignoreIndexOut) {
                        return false;
                    }
                }

                throw;
            }
        }

        public void InvalidateDisplay()
        {
            _displayInvalid = true;
        }

        /// <summary>
        /// Starts with this tracker itself and also flags each ancestor's display for a full setup.
        /// </summary>
        public void InvalidateHeightForThisAndParents()
        {
            var parent = this;
            do
            {
                parent.HeightKnown = false;
                parent._displayInvalid = true;
                parent = parent.Parent;
            } while (parent != null);
        }

        /// <summary>
        /// Only raises states, so an ancestor already Expanded stays so when a temporary expansion
        /// is asked for; changes go through the setter, which invalidates heights when leaving
        /// Collapsed.
        /// </summary>
        public void ExpandThisAndParents(bool permanent = false)
        {
            ExpansionState target = permanent ? ExpansionState.Expanded : ExpansionState.TemporarilyExpanded;
            var parent = this;
            do
            {
                if (parent.ExpandedState < target) {
                    parent.ExpandedState = target;
                }

                parent = parent.Parent;
            } while (parent != null);
        }

        /// <summary>
        /// Same as ExpandThisAndParents, but leaves this tracker's own state untouched.
        /// </summary>
        public void ExpandParents(bool permanent = false)
        {
            ExpansionState target = permanent ? ExpansionState.Expanded : ExpansionState.TemporarilyExpanded;
            TypeInstanceTracker current = Parent;
            while (current != null)
            {
                if (current.ExpandedState < target) {
                    current.ExpandedState = target;
                }

                current = current.Parent;
            }
        }

        public bool HeightKnown
        {
            get => _heightKnown;
            set => _heightKnown = value;
        }

        /// <summary>
        /// Valid only after CalcDisplayHeightRecursive has set HeightKnown; the assertion checks
        /// this precondition.
        /// </summary>
        public float Height
        {
            get
            {
                Debug.Assert(_heightKnown);
                return _height;
            }
        }

        /// <summary>
        /// This needs to be a fully valid and usable ID-chain which can later be used to re-find an item.
        /// It is used by the UndoStack too (to remember changes). If we return partial chains, this will lead
        /// to subtle un-doability problems
        /// </summary>
        /// <returns></returns>
        public string GetCompactIDChain()
        {
            // For example, a root with prefix ["Level"], a child "items" and its item "2" gives
            // "Level.items.2".
            return string.Join('.', GetUndoIdChain());
        }

        /// <summary>
        /// Positions from the root down within each parent's NestedTrackers; [0, 3] means the
        /// fourth child of the root's first child. Positions count extra trackers and groups, and
        /// IndexOf yields -1 if a tracker is not in its parent's list.
        /// </summary>
        public List<int> GetIndexAddress()
        {
            if (Parent == null) {
                return new List<int>();
            }

            var addr = Parent.GetIndexAddress();
            addr.Add(Parent.NestedTrackers.IndexOf(this));
            return addr;
        }

        /// <summary>
        /// Own prefix first, then the parent's full chain, then the own LocalId; the root adds only
        /// its prefix, never its LocalId, so its children start right after that prefix.
        /// </summary>
        public List<string> GetUndoIdChain()
        {
            var list = new List<string>();
            if (!AddressPrefix.IsNullOrEmpty()) {
                list.AddRange(AddressPrefix);
            }

            if (Parent != null)
            {
                list.AddRange(Parent.GetUndoIdChain());
                list.Add(LocalId);
            }

            return list;
        }

        public JsonWindow Window => _window;

        public void SetWindow(JsonWindow window)
        {
            _window = window;
        }
        public bool NeverDisplayed { get; set; }

        public DisplayTypeInfo TypeInfo => _typeInfo;

        public JsonWindowFrame Frame => _frame;

        /// <summary>
        /// Group trackers get this prefix plus a 1-based count as LocalId;
        /// RemoveGroupInFoldableFromAddress strips such segments again.
        /// </summary>
        public static string GroupInFoldableLocalIdPrefix = "GroupInFoldable_";

        /// <summary>
        /// Falls back from the explicit display name to FieldTag and then to the type's display
        /// name.
        /// </summary>
        public string DisplayName => _displayName ?? FieldTag ?? _typeInfo.TypeDisplayName;

        public bool Hidden => _hidden;

        public bool CachedSearch { get; set; }

        /// <summary>
        /// Static counter incremented on each construction, giving every tracker a distinct Counter
        /// shown by ToString.
        /// </summary>
        private static long _trackerCounter = 0;
        public long Counter = -1;

        /// <summary>
        /// Order matters here: the parent prefix is built before the prefab lookup that needs it,
        /// and the value is fetched before the prefab is chosen; a given parent must already have a
        /// prefab, because its custom child holders are queried.
        /// </summary>
        public TypeInstanceTracker(JsonWindowFrame frame, Type valueType, object value, 
            FieldInfo fieldInfo, IndexAndFuncHolder funcHolder, ValueGetterFunc valueGetter, TypeInstanceTracker parent,
            string localId,
            List<string> addressPrefix = null, string displayName = null, DisplayBase overridePrefab = null)
        {
            Counter = _trackerCounter++;
            _frame = frame;
            _window = _frame.Window;
            ValueType = valueType;
            FieldInfo = fieldInfo;
            FieldTag = string.IsNullOrEmpty(localId) ? null : localId;
            AddressPrefix = addressPrefix;
            LocalId = localId;
            _displayName = displayName;

            Parent = parent;

            _typeInfo = DisplayTypeInfo.GetCachedInfoForType(valueType);

            if (Parent != null && fieldInfo != null) {
                CustomAttributes = Parent.TypeInfo.GetCustomAttributesForField(fieldInfo);
            }
            else {
                CustomAttributes = CustomAttributes.Default;
            }

            if (Parent != null)
            {
                // The static builder is reused; it receives the parent's segment (when the parent
                // is not the root) and then this tracker's own segment, so the prefix spans at
                // most two levels.
                _sharedStringBuilder.Clear();
                // Example: root type Level with field "enemy" of type Enemy, whose field is "hp";
                // the "enemy" tracker gets "Level.enemy" and the "hp" tracker gets
                // "Level.enemy.Enemy.hp".
                if (Parent.Parent != null) {
                    Parent.ConstructParentPrefix(_sharedStringBuilder);
                }
                ConstructParentPrefix(_sharedStringBuilder);
                ParentPrefix = _sharedStringBuilder.ToString();
                // Marks this child as drawn into a named custom holder of the parent instead of
                // the parent's regular child list.
                _custom = Parent.Prefab.GetCustomChildHolders()?.Any(r => r.name == LocalId) == true;
            }
            else if (localId != null)
            {
                // A root tracker uses its LocalId as the whole prefix.
                ParentPrefix = LocalId;
            }

            FuncHolder = funcHolder;
            ValueGetter = valueGetter;
            // A getter takes precedence over the passed value, so the tracker starts from the
            // parent's current data.
            if (ValueGetter != null) {
                this.Value = ValueGetter(Parent);
            }
            else {
                this.Value = value;
            }

            Prefab = overridePrefab;
            if (Prefab == null) {
                Prefab = _frame.GetPrefabForTypeAndPrefix(DisplayType, ParentPrefix);
            }

            // Always-expanded prefabs start expanded, since they cannot be collapsed.
            if (Prefab != null && Prefab.AlwaysExpanded) {
                _expandedState = ExpansionState.Expanded;
            }

            RefreshListItemAttributes();
        }

        /// <summary>
        /// A list field takes HideNullOption from its own attributes; children of a parent whose
        /// prefab is a list (or missing, since "!= false" also holds for null) then take all three
        /// hide flags from the parent's field attributes, overriding the first assignment.
        /// </summary>
        private void RefreshListItemAttributes()
        {
            if (Prefab != null && Prefab.IsList && FieldInfo != null)
            {
                HideNullOption = CustomAttributes.HideNullOption;
            }
            if (Parent != null && Parent.Prefab?.IsList != false && Parent.FieldInfo != null) {
                HideNullOption = Parent.CustomAttributes.HideNullOption;
                HideDeleteButton = Parent.CustomAttributes.HideDelete;
                HidePlusButton = Parent.CustomAttributes.HidePlus;
            }
        }

        /// <summary>
        /// Appends one segment; items of a list, or any numeric LocalId, become "(List)" so that
        /// all items share one prefix regardless of their index.
        /// </summary>
        private void ConstructParentPrefix(StringBuilder stringBuilder)
        {
            if (stringBuilder.Length > 0) {
                stringBuilder.Append(".");
            }

            if (Parent.TypeInfo.IsList || int.TryParse(LocalId, out _)) {
                stringBuilder.Append("(List)");
            }
            else {
                stringBuilder.Append(Parent.DisplayType.Name);
                stringBuilder.Append(".");
                stringBuilder.Append(LocalId);
            }
        }

        public override string ToString()
        {
            StringBuilder stri = new StringBuilder();
            stri.Append("TypeInstanceTracker (" + Counter + ")");
            stri.Append(", value: " + (Value?.ToString() ?? "NULL"));
            stri.Append(", valueType: " + ValueType + " ");
            if (_typeInfo != null) {
                stri.Append(", displayType: " + DisplayType);
            }
            stri.Append(", localID: " + (LocalId ?? "NULL") + " ");
            stri.Append(", Exp " + ExpandedState + " ");
            return stri.ToString();
        }

        public string ParentPrefix = "";

        /// <summary>
        /// With changeType the new data must be non-null; type info and prefab are looked up again
        /// using the existing ParentPrefix. This subtree is measured right away, while ancestors'
        /// cached heights are left as they are.
        /// </summary>
        public void UpdateWithNewData(object newData, bool changeType = false)
        {
            Value = newData;
            if (changeType)
            {
                ValueType = newData.GetType();
                _typeInfo = DisplayTypeInfo.GetCachedInfoForType(ValueType);
                Prefab = _frame.GetPrefabForTypeAndPrefix(DisplayType, ParentPrefix);
            }

            HeightKnown = false;
            _displayInvalid = true;
            _childStructureInvalid = true;
            CalcDisplayHeight();
        }

        public int SearchGenerationUpdated = -1;

        /// <summary>
        /// Top-down pass: skips the dragged tracker and, during scroll-level layout, trackers with
        /// a known height; otherwise it recomputes its own match, rebuilds children if needed,
        /// refreshes hidden flags, then recurses and merges the children's matches.
        /// </summary>
        public void UpdateStructureAndSearchState()
        {
            if (this == _window.Drag.CurrentlyDragged) {
                return;
            }

            if (HeightKnown == true && Window.Manager.LayoutLevel <= JsonWindow.LayoutLevel.Scroll) {
                return;
            }

            if (Prefab == null)
                return;

            // Reset on every full pass so a match from an earlier search does not persist.
            SearchState = SearchMatchState.None;

            if (IsASearchMatch) {
                SearchState = SearchMatchState.Matched;
            }

            // A null value cannot have children, so any old children are dropped.
            if (Value == null)
            {
                NestedTrackers = null;
                ChildCount = 0;
            }
            else if (NestedTrackers == null || _childStructureInvalid)
            {
                UpdateNestedTrackers();
            }

            RefreshHiddenState();

            // Cleared after the rebuild so later passes reuse the children until something
            // invalidates them again.
            _childStructureInvalid = false;

            if (NestedTrackers != null) {
                foreach (var tracker in NestedTrackers) {
                    // Extra expand rules run before the child's own pass so its expansion is
                    // settled before it builds its children.
                    tracker.Prefab?.ApplyExtraExpandRules(tracker);
                    tracker.UpdateStructureAndSearchState();
                    // Any matching child adds ChildMatched, and every hidden advanced match opens
                    // the advanced fields temporarily.
                    if (tracker.SearchState > SearchMatchState.None) {
                        SearchState |= SearchMatchState.ChildMatched;
                        if (tracker._advanced && tracker._hidden && ShowAdvanced == ExpansionState.Collapsed) {
                            ShowAdvanced = ExpansionState.TemporarilyExpanded;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the structure and search pass first so that the height pass sees final children and
        /// SearchState; returns this tracker's height.
        /// </summary>
        public float CalcDisplayHeight()
        {
            UpdateStructureAndSearchState();

            return CalcDisplayHeightRecursive();
        }

        /// <summary>
        /// Children are measured even when this tracker is collapsed, so their heights stay known.
        /// When expanded, the height is the prefab's initial height plus every visible, non-custom
        /// child; e.g. 20 plus children of 30 and 40, with the 40 hidden, gives 50. When collapsed
        /// it is the prefab's CollapsedHeight.
        /// </summary>
        private float CalcDisplayHeightRecursive()
        {
            // The dragged tracker takes no space while it follows the pointer.
            if (this == _window.Drag.CurrentlyDragged) {
                return 0;
            }
            if (HeightKnown == true && Window.Manager.LayoutLevel <= JsonWindow.LayoutLevel.Scroll) {
                return _height;
            }

            if (Prefab == null) {
                return 0;
            }

            float height = Prefab?.GetInitialExpandedHeight(this) ?? 0f;

            // Hidden flags must be current before summing, because hidden children contribute
            // nothing.
            RefreshHiddenState();

            if (NestedTrackers != null) {

                foreach (var tracker in NestedTrackers) {
                    tracker.Prefab?.ApplyExtraExpandRules(tracker);
                    float trackerHeight = tracker.CalcDisplayHeightRecursive();
                    // After the child's own pass, a filterable child with no match in itself or
                    // below is hidden from this sum.
                    if (Window.FilterSearchResults) {
                        if (tracker.Prefab?.SearchFiltered == true && tracker.SearchState == SearchMatchState.None)
                        {
                            tracker._hidden = true;
                        }
                    }
                    if (!tracker._hidden && !tracker._custom) {
                        height += trackerHeight;
                    }
                }
            }

            // Opens a tracker that has a matching descendant; a match on itself alone does not
            // expand it. Because IsExpanded is read afterwards, the expanded sum is used in this
            // same pass.
            if (Window.ExpandSearchResults && CanBeExpanded && SearchState > SearchMatchState.Matched && ExpandedState < ExpansionState.TemporarilyExpanded) {
                ExpandedState = ExpansionState.TemporarilyExpanded;
            }

            // A filterable tracker with no match anywhere hides itself, so its parent skips it.
            if (Prefab.SearchFiltered && Window.FilterSearchResults) {
                if (Prefab.SearchFiltered && SearchState == SearchMatchState.None) {
                    _hidden = true;
                    height = 0;
                }
            }

            // Validation runs after the children have been measured because it collects their
            // nested errors.
            UpdateValidationState();

            if (!IsExpanded) {
                _height = Prefab?.CollapsedHeight ?? 0;
            }
            else {
                _height = height;
            }

            HeightKnown = true;

            return _height;
        }

        /// <summary>
        /// Builds a fresh list, then puts back old tracker objects for values that are the same
        /// objects, so expansion, children and selection survive a rebuild; ChildCount counts the
        /// new list.
        /// </summary>
        private void UpdateNestedTrackers()
        {
            var newTrackers = GetNestedTrackersFromCurrentValue(true);
            ChildCount = newTrackers?.Count ?? 0;
            if (NestedTrackers != null) {
                ReplaceNewTrackersWithOldOnes(newTrackers, NestedTrackers);
            }

            NestedTrackers = newTrackers;
        }

        /// <summary>
        /// A child is hidden when never displayed, when its prefab's SpecialHide says so, or, while
        /// ShowAdvanced is Collapsed, when it is advanced and its value is default or the type
        /// keeps advanced fields separate. Since "&amp;&amp;" binds tighter than "||", the
        /// Collapsed check applies only to the advanced clause.
        /// </summary>
        private void RefreshHiddenState()
        {
            if (NestedTrackers != null) {
                bool keepAdvancedSeparate = TypeInfo.KeepAdvancedSeparate;
                foreach (var tracker in NestedTrackers) {
                    tracker._hidden = tracker.NeverDisplayed
                             || tracker.Prefab?.SpecialHide(tracker) == true
                             || (tracker._advanced && (IsDefaultValue(tracker.Value) || keepAdvancedSeparate)) && ShowAdvanced == ExpansionState.Collapsed;
                }
            }
        }

        /// <summary>
        /// Highlight settings use their own default test; any other value counts as default only
        /// when null, so a zero number is not default.
        /// </summary>
        private static bool IsDefaultValue(object val)
        {
            if (val is HighlightOverrideSettings highSettings) {
                return highSettings.IsDefault();
            }

            return val == null;
        }
        /// <summary>
        /// Matches old and new children through the values' own equality. A matched old tracker
        /// takes over the new tracker's position-dependent data (ids, getter, attributes, stale
        /// flags) but keeps its expansion, its children and its identity; old trackers left
        /// unmatched are dropped.
        /// </summary>
        private void ReplaceNewTrackersWithOldOnes(List<TypeInstanceTracker> newTrackers,
            List<TypeInstanceTracker> oldTrackers)
        {
            var dictionary = new Dictionary<object, TypeInstanceTracker>();
            foreach (var oldTracker in oldTrackers) {
                // Only non-null reference values are keyed; boxed value types would produce fresh
                // objects each time and cannot identify a child.
                if (oldTracker.Value != null && oldTracker.TypeInfo.IsNullable == false && oldTracker.ValueType.IsValueType == false) {
                    dictionary[oldTracker.Value] = oldTracker;
                }
            }

            for (int i = 0; i < newTrackers.Count; i++) {
                if (newTrackers[i].Value != null && dictionary.TryGetValue(newTrackers[i].Value, out var oldTracker)) {
                    oldTracker.FieldInfo = newTrackers[i].FieldInfo;
                    oldTracker.FieldTag = newTrackers[i].FieldTag;
                    oldTracker.LocalId = newTrackers[i].LocalId;
                    oldTracker.ValueGetter = newTrackers[i].ValueGetter;
                    // These flags come from the new tracker, which the builder marked stale, so
                    // the reused tracker is measured and rebuilt as well.
                    oldTracker.HeightKnown = newTrackers[i]._heightKnown;
                    oldTracker._childStructureInvalid = newTrackers[i]._childStructureInvalid;
                    oldTracker._displayInvalid = newTrackers[i]._displayInvalid;
                    oldTracker._advanced = newTrackers[i]._advanced;
                    oldTracker.NeverDisplayed = newTrackers[i].NeverDisplayed;
                    oldTracker._displayName = newTrackers[i]._displayName;
                    oldTracker.HideNullOption = newTrackers[i].HideNullOption;
                    oldTracker.HideDeleteButton = newTrackers[i].HideDeleteButton;
                    oldTracker.HidePlusButton = newTrackers[i].HidePlusButton;
                    oldTracker.GroupInFoldableDisplayTitle = newTrackers[i].GroupInFoldableDisplayTitle;
                    oldTracker.CustomAttributes = newTrackers[i].CustomAttributes;
                    oldTracker.ParentPrefix = newTrackers[i].ParentPrefix;
                    oldTracker.FuncHolder = newTrackers[i].FuncHolder;
                    oldTracker.AddressPrefix = newTrackers[i].AddressPrefix;
                    // Removing the key lets each old tracker be reused only once; a second list
                    // slot holding the same object keeps its new tracker.
                    dictionary.Remove(newTrackers[i].Value);
                    newTrackers[i] = oldTracker;
                }
            }
        }

        /// <summary>
        /// The resulting order is: Top extras, then either custom children or list items followed
        /// by fields (with AdvancedToggle extras before the first advanced field), then Bottom
        /// extras. This order sets the display order and the index addresses.
        /// </summary>
        private List<TypeInstanceTracker> GetNestedTrackersFromCurrentValue(bool markChildrenInvalid)
        {
            var list = new List<TypeInstanceTracker>();
            list.AddRange(GetAdditionalTrackers(DisplayBase.AdditionalTrackerPosition.Top));

            // When the prefab supplies its own child list, list items and fields are not built at
            // all.
            var customChildList = Prefab.GetCustomChildList(Value, this, out var trackerInitFunc);

            if (customChildList != null)
            {
                for (var i = 0; i < customChildList.Count; i++)
                {
                    var child = customChildList[i];
                    var childType = child.GetType();
                        
                    // Custom children get no getter, so their value stays fixed until the next
                    // rebuild; their LocalId is their index in the custom list.
                    var t = new TypeInstanceTracker(_frame, childType, child, null, null, null, this, i.ToString(),
                        null, null);
                    trackerInitFunc?.Invoke(t);

                    list.Add(t);
                }
            }
            else
            {
                // Null items are skipped, yet each tracker keeps its list index as LocalId; the
                // list [a, null, b] gives children "0" and "2".
                if (Prefab.IsList && Value != null && GetListCountAndItemAccess(Value, out var count, out var itemFunc))
                {
                    for (int i = 0; i < count; i++)
                    {
                        var item = itemFunc(Value, i);
                        if (item == null) continue;
                        var type = item.GetType();

                        var shortDisplayName = DisplayTypeInfo.GetCachedInfoForType(type).TypeDisplayName;

                        var funcHolder = new IndexAndFuncHolder(i, itemFunc);
                        // The item's getter re-reads index i from the parent's list, so
                        // RefreshValue can follow in-place changes to the list.
                        var t = new TypeInstanceTracker(_frame, type, item, null, funcHolder, funcHolder.Perform, this, i.ToString(), null, shortDisplayName);

                        if (t.Prefab == null)
                        {
                            Debug.Log("No prefab found for list type " + type);
                            // Skips an item with no prefab; later items are still shown.
                            continue;
                        }

                        if (NeverDisplayed) {
                            t.NeverDisplayed = true;
                        }

                        // Item labels come from the type name, e.g. "EnemySpawner" becomes "Enemy
                        // spawner".
                        t.FieldTag = UnCamelCase(t.TypeInfo.DisplayType.Name);

                        // count is the full list length including null items, so a list holding
                        // one item and one null does not qualify.
                        if (Prefab.ExpandSingleChildByDefault && count == 1) {
                            t._expandedState = ExpansionState.Expanded;
                        }

                        list.Add(t);
                    }
                }

                // These extras are held back and inserted just before the first advanced field
                // that gets a tracker; without such a field they are not added.
                var advancedFieldsToGo = GetAdditionalTrackers(DisplayBase.AdditionalTrackerPosition.AdvancedToggle);
                var hasAdvancedFields = advancedFieldsToGo.Any();
                // A tracker with a group title is itself a foldable group and lists only the
                // fields belonging to that title.
                bool isGroupedInFoldable = GroupInFoldableDisplayTitle != null;

                // Simple prefabs get no field children; for a non-simple list prefab the fields
                // follow the list items.
                if (!Prefab.IsSimple)
                {
                    HashSet<string> knownGroupInFoldables = new HashSet<string>();
                    foreach (var info in _typeInfo.NestedFields) {
                        // Children of a never-displayed tracker are never displayed either;
                        // excluded names still get a hidden tracker when the prefab allows
                        // undisplayed children, and are skipped otherwise.
                        bool never = false;
                        if (NeverDisplayed) {
                            never = true;
                        }

                        if (Prefab.ExcludeByName(info.Name)) {
                            if (Prefab.AllowUndisplayedChildren) {
                                never = true;
                            }
                            else {
                                continue;
                            }
                        }

                        var customAttributes = TypeInfo.GetCustomAttributesForField(info);

                        // A field belongs here only if its group title equals this tracker's
                        // title; inside a group tracker all other fields are skipped.
                        bool childshouldnotBeHere = customAttributes.GroupInFoldableDisplayTitle != GroupInFoldableDisplayTitle;
                        if (isGroupedInFoldable && childshouldnotBeHere) {
                            continue;
                        }

                        // The first field with a given title creates one group tracker sharing
                        // this tracker's type, value and field info, with LocalId
                        // "GroupInFoldable_1", "GroupInFoldable_2" and so on in order of first
                        // appearance; later fields with that title are shown inside the group.
                        if (customAttributes.GroupInFoldable && !isGroupedInFoldable) {
                            if (!(knownGroupInFoldables.Contains(customAttributes.GroupInFoldableDisplayTitle))) {
                                var groupInFoldableTracker = new TypeInstanceTracker(_frame, ValueType, Value, FieldInfo, null, ValueGetter, this, GroupInFoldableLocalIdPrefix + (knownGroupInFoldables.Count + 1), null, customAttributes.GroupInFoldableDisplayTitle, _frame.GetGroupInFoldablePrefab());
                                if (groupInFoldableTracker.Prefab == null) {
                                    Debug.Log($"No prefab found for groupInFoldableTracker {ValueType}");
                                    continue;
                                }

                                groupInFoldableTracker.GroupInFoldableDisplayTitle = customAttributes.GroupInFoldableDisplayTitle;
                                groupInFoldableTracker.NeverDisplayed = never;
                                list.Add(groupInFoldableTracker);
                                knownGroupInFoldables.Add(customAttributes.GroupInFoldableDisplayTitle);
                            }
                        }
                        else {
                            //We cannot trust the field info passed in by the field information we have because we might be in a list
                            Type type = info.FieldType;
                            // Inside a group tracker, the fields are read from the parent's value,
                            // the object that owns them.
                            object newValue = info.GetValue(isGroupedInFoldable && Parent != null ? Parent.Value : Value);
                            string displayTitle = customAttributes.DisplayTitle;

                            var tracker = new TypeInstanceTracker(_frame, type, newValue, info, null, p => info.GetValue(p.Value), this, info.Name, null, displayTitle);
                            tracker.NeverDisplayed = never;
                            // A field whose type has no prefab gets no child.
                            if (tracker.Prefab != null) {
                                var prefab = tracker.Prefab;
                                // List and simple fields start expanded unless their prefab blocks
                                // it.
                                if (prefab.IsList || prefab.IsSimple) {
                                    if (!prefab.BlockDefaultExpand) {
                                        tracker._expandedState = ExpansionState.Expanded;
                                    }
                                }

                                tracker.FieldTag = UnCamelCase(info.Name);

                                bool isAdvancedField = _typeInfo.AdvancedFields.Contains(info);

                                // The flag is cleared after the insertion, so the held-back extras
                                // appear only once.
                                if (isAdvancedField && hasAdvancedFields == true) {
                                    list.AddRange(advancedFieldsToGo);
                                    hasAdvancedFields = false;
                                } 
                                tracker._advanced = isAdvancedField;

                                tracker.HideNullOption = customAttributes.HideNullOption;
                                tracker.HideDeleteButton = customAttributes.HideDelete;
                                tracker.HidePlusButton = customAttributes.HidePlus;

                                list.Add(tracker);
                            }

                        }
                    }
                }
            }
            list.AddRange(GetAdditionalTrackers(DisplayBase.AdditionalTrackerPosition.Bottom));

            // Every new child starts with an unknown height; the stale flags are also copied onto
            // any old tracker reused in its place.
            foreach (var t in list) {
                t._childStructureInvalid = markChildrenInvalid;
                t._displayInvalid = markChildrenInvalid;
                t.HeightKnown = false;
            }

            return list;
        }

        /// <summary>
        /// The prefab returns (object, position) pairs or null, and only pairs at the requested
        /// position are kept. A tracker object is used as it is; any other object is wrapped in a
        /// tracker whose value is its ToString text and whose LocalId uses the pair's index in the
        /// full list.
        /// </summary>
        private List<TypeInstanceTracker> GetAdditionalTrackers(
            DisplayBase.AdditionalTrackerPosition position)
        {
            var additionalTrackers = Prefab.GetAdditionalTrackers(this);
            if (additionalTrackers == null) {
                return new List<TypeInstanceTracker>();
            }

            var toRet = new List<TypeInstanceTracker>();
            for (var i = 0; i < additionalTrackers.Count; i++) {
                var (obj, pos) = additionalTrackers[i];
                if (pos != position) continue;

                if (obj is TypeInstanceTracker typeInstanceTracker)
                {
                    toRet.Add(typeInstanceTracker);
                }
                else
                {
                    var t = new TypeInstanceTracker(_frame, obj.GetType(), obj.ToString(), null, null, null, this,
                        "AdditionalTracker_" + i, null);
                    toRet.Add(t);
                }
            }

            return toRet;
        }

        /// <summary>
        /// Static caches shared by all trackers.
        /// </summary>
        private static readonly Dictionary<string, string> _unCamelCaseCache = new();
        private static readonly StringBuilder _sharedStringBuilder = new();

        /// <summary>
        /// Splits before each non-lowercase character that follows a lowercase one; the first word
        /// keeps its case, later words are lowercased and joined with spaces. "maxHitPoints" splits
        /// into "max ", "hit ", then "points", giving "max hit points".
        /// </summary>
        private static string UnCamelCase(string camelName)
        {
            if (_unCamelCaseCache.TryGetValue(camelName, out var found)) {
                return found;
            }

            _stringBuilder.Clear();
            bool sawLower = false;
            int start = 0;
            for (var index = 0; index < camelName.Length; index++) {
                char ch = camelName[index];
                bool isLower = char.IsLower(ch);
                if (sawLower && !isLower) {
                    var substring = camelName.Substring(start, index - start);
                    if (start > 0)
                        substring = substring.ToLower();
                    _stringBuilder.Append(substring);
                    _stringBuilder.Append(" ");
                    start = index;
                }

                sawLower = isLower;
            }

            // No split point was found, so the name is copied unchanged, e.g. "HPValue".
            if (start == 0) {
                _stringBuilder.Append(camelName);
            }
            else if (start < camelName.Length) {
                _stringBuilder.Append(camelName.Substring(start, camelName.Length - start).ToLower());
            }

            found = _stringBuilder.ToString();
            _unCamelCaseCache[camelName] = found;
            return found;

        }
        private static readonly StringBuilder _stringBuilder = new StringBuilder();

        /// <summary>
        /// Value must implement IList; the result is -1 when the entry is absent.
        /// </summary>
        internal int GetIndexOf(object entry)
        {
            var list = (IList) Value;
            return list.IndexOf(entry);
        }

        /// <summary>
        /// Uses reflection on a public Count and an indexer named Item, so any type with both, such
        /// as List&lt;T&gt;, works; an out-of-range index through itemFunc surfaces wrapped in
        /// TargetInvocationException. An array logs an error and yields count 0.
        /// </summary>
        public static bool GetListCountAndItemAccess(object list, out int count, out Func<object, int, object> itemFunc)
        {
            if (list == null) {
                count = 0;
                itemFunc = null;
                return false;
            }

            var type = list.GetType();
            if (type.IsArray)
            {
                Debug.LogError("Arrays no longer supported. Use List<T> instead");

                count = 0;
                itemFunc = null;
            }
            else
            {
                count = 0;
                itemFunc = null;
                var prop = type.GetProperty("Count", BindingFlags.Public | BindingFlags.Instance);
                if (prop == null) {
                    return false;
                }

                count = (int) prop.GetValue(list);

                var itemInfo = type.GetProperty("Item", BindingFlags.Public | BindingFlags.Instance);
                if (itemInfo == null) {
                    return false;
                }

                itemFunc = (o, i) => { return itemInfo.GetValue(o, new object[] {i}); };
            }

            return true;
        }

        /// <summary>
        /// Logs an out-of-range index before reading it; Array.GetValue then throws for that index.
        /// </summary>
        private static object ArrayGetter(object o, int i)
        {
            var arr = (Array) o;
            if (i < 0 || i >= arr.Length) {
                Debug.LogError("Trying to get " + i + " from " + arr.Length + " elements of type " + o.GetType());
            }

            return arr.GetValue(i);
        }

        /// <summary>
        /// Needs known heights, since Height asserts them. start and stop bound the visible range
        /// in contentParent's coordinates, and offset is this tracker's top. It returns true when
        /// the tracker occupies space, even off-screen, and false when it is dragged or hidden, so
        /// the caller advances its running offset only on true.
        /// </summary>
        public bool DisplayContent(DisplayBase parent, RectTransform contentParent, float start, float stop,
            List<string> displayPath, float offset = 0, int nestedLevel = 0)
        {
            if (this == _window.Drag.CurrentlyDragged) {
                return false;
            }

            if (_hidden) {
                return false;
            }

            var checkedOverlap = DisplayIfVisible(parent, contentParent, displayPath, start, stop, offset);
            // Off-screen (or without a pool) the tracker is not drawn but still counts as
            // occupying space.
            if (checkedOverlap == null) return true;
            
            _window.Drag.TestIfDragOverThis(this, checkedOverlap, _window);

            checkedOverlap.SetupBackgroundStyle(nestedLevel);

            var childHolder = checkedOverlap as DisplayChildHolder;
            if (childHolder == null) return true;
            
            // Shifts the range into the child holder's coordinates; with range 100 to 400, a
            // prefab child offset of 30 and a holder top of 10, the children are tested against 80
            // to 380.
            float childHolderPos = Prefab.GetChildOffset();
            float elementChildPos = childHolder.GetTopPos();
            float offsetChildOffset = childHolderPos - elementChildPos;
            float orgStart = start;
            float orgStop = stop;

            start -= offsetChildOffset;
            stop -= offsetChildOffset;

            // When collapsed, only children whose prefab is a simple line asking to stay visible
            // are drawn, all at the margin offset, with no running offset.
            if (!IsExpanded)
            {
                //If we're not full expanded, we still might want to show some simple displays (which can decide to do so)
                foreach (var child in NestedTrackers ?? Enumerable.Empty<TypeInstanceTracker>())
                {
                    DisplaySimpleLine simpleLine = child.Prefab.GetComponent<DisplaySimpleLine>();
                    if (simpleLine != null && simpleLine.PresentWhenCollapsed())
                    {
                        // Pushing and popping keeps displayPath equal to the LocalIds from the
                        // root down to the child, for comparison with the inspector path.
                        displayPath.Add(child.LocalId);
                        child.DisplayContent(checkedOverlap, childHolder.GetChildHolder(), start, stop, displayPath, Prefab.DisplayElementMargin, nestedLevel);
                        displayPath.Pop();
                    }
                }

                return true;
            }

            var childHolderDisplayPos = childHolder.GetChildHolder();
            var customChildHolders = childHolder.GetCustomChildHolders();
            if (NestedTrackers != null)
            {
                // Prefabs can opt out of adding a nesting level, so their children keep the same
                // background style.
                if (!checkedOverlap.SkipNestedLevelIncrement) {
                    nestedLevel++;
                }

                float nestedDispOffset = 0;
                foreach (var entryTracker in NestedTrackers) {
                    displayPath.Add(entryTracker.LocalId);
                    
                    // Custom children use the original range shifted by their named holder's
                    // offset, start at offset 0, and never advance the running offset.
                    if (entryTracker._custom)
                    {
                        var rect = customChildHolders.FirstOrDefault(r => r.name == entryTracker.LocalId);

                        float nestedCustomOffset = Prefab.GetChildRectOffset(rect.name) - elementChildPos;
                        entryTracker.DisplayContent(checkedOverlap, rect, orgStart - nestedCustomOffset, orgStop - nestedCustomOffset,
                        displayPath, 0, nestedLevel: nestedLevel);
                    }
                    else if (entryTracker.DisplayContent(checkedOverlap, childHolderDisplayPos, start, stop,
                             displayPath,
                             nestedDispOffset + Prefab.DisplayElementMargin, nestedLevel))
                    {
                        // The running offset grows by each drawn child's cached height; every
                        // child is placed at that offset plus the prefab's margin.
                        nestedDispOffset += entryTracker.Height;
                    }
                    displayPath.Pop();
                }
            }

            return true;

        }

        /// <summary>
        /// Uses the same coordinates as the range; the test is inclusive, so with range 100 to 400
        /// an element at 380 with height 50 is shown, one at 401 is not.
        /// </summary>
        private DisplayBase DisplayIfVisible(DisplayBase parent, RectTransform contentParent, List<string> displayPath,
            float start, float stop, float pos)
        {
            float bottom = pos + Height; // also 0-based
            float top = pos; // also 0-based
            if (bottom < start || top > stop) {
                return null;
            }

            var pool = _frame.GetPoolForPrefab(Prefab);
            if (pool == null) {
                Debug.Log("Could not find pool for displaytype " + _typeInfo.DisplayType);
                return null;
            }

            //only compare actual inspector pos
            var inspectorSelected = IsInspectorSelected;
            // The root never counts as inspector-selected; the path must match exactly.
            IsInspectorSelected = displayPath.SequenceEqual(Window.Manager.InspectorPath) && Parent != null;
            if (inspectorSelected != IsInspectorSelected) {
                Debug.Log($"IsInspectorSelected: {IsInspectorSelected} for {displayPath.ToStringList()} against {Window.Manager.InspectorPath.ToStringList()}");
            }

            // A reused pooled element, or a stale display, gets a full Setup; an element still
            // bound to this tracker only gets a QuickUpdate.
            bool wasReused = pool.UseInstance(this, out DisplayBase newElement, contentParent);

            if (wasReused || _displayInvalid) {
                newElement.Setup(_frame, this, DisplayName, _typeInfo.IsNullable, parent, wasReused);
                _displayInvalid = false;
            }
            else {
                newElement.QuickUpdate();
            }

            // Selectables are chained in drawing order, so keyboard navigation follows the
            // on-screen order.
            Frame.LastSelectable = newElement.ChainSelectables(Frame.LastSelectable);

            // The element is placed at -pos with a width of 5000 and a height equal to the
            // tracker's cached height.
            newElement.SetPosition(new Vector2(0, -pos), new Vector2(5000, bottom - pos));

            return newElement;
        }

        /// <summary>
        /// Goes through the window's undo stack so the change is recorded and can be undone;
        /// chainToPrevious is passed on unchanged.
        /// </summary>
        public void RecordAndPerformSetAction(object newValue, bool chainToPrevious = false)
        {
            Debug.Log("RecordAndPerformSetAction " + newValue);
            _window.UndoStack.RecordAndPerformAction(new SetActionRecord(this, newValue), chainToPrevious);
        }

        /// <summary>
        /// Tells the pool of each ancestor's prefab to keep that tracker's element; every ancestor
        /// must have a prefab with a pool.
        /// </summary>
        public void MarkThisAndParentsUsed()
        {
            TypeInstanceTracker par = this;
            while (par != null) {
                par.MarkUsed();
                par = par.Parent;
            }
        }

        private void MarkUsed()
        {
            _frame.GetPoolForPrefab(Prefab).KeepUsing(this);
        }

        /// <summary>
        /// If this is an item of a list whose child type accepts the dragged type, the index is
        /// this item's position among the siblings, skipping the placeholder: over the third item,
        /// a factor of 0.7 gives 2 (before) and 0.3 gives 3 (after). Otherwise, if this is itself a
        /// compatible list, the drop goes after the last item.
        /// </summary>
        public bool FindListToDropIn(out TypeInstanceTracker placeList, out int placeIndex, Type currentlyDraggedValueType, float dragOverVerticalHitFactor)
        {
            placeList = null;
            placeIndex = -1;

            if (Parent != null && Parent.Prefab != null && Parent.Prefab.IsList && Parent.TypeInfo != null && Parent.TypeInfo.ChildType != null && Parent.TypeInfo.ChildType.IsAssignableFrom(currentlyDraggedValueType)) {
                placeList = Parent;
                int currIndex = 0;
                foreach (var child in Parent.NestedTrackers) {
                    if (child == _window.Drag.DragPlaceHolder)
                        continue;

                    if (child == this) {
                        if (dragOverVerticalHitFactor > .5) {
                            placeIndex = currIndex;
                        }
                        else {
                            placeIndex = currIndex + 1;
                        }

                        return true;
                    }

                    currIndex++;
                }
                Debug.LogError("Should not be able to not find child in its parent ");
            }
            else if (Prefab != null && Prefab.IsList && TypeInfo.ChildType != null && TypeInfo.ChildType.IsAssignableFrom(currentlyDraggedValueType)) {
                placeList = this;
                GetListCountAndItemAccess(Value, out var currentCount, out _);
                placeIndex = currentCount;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hovering the placeholder keeps it. Otherwise a new placeholder is inserted into an
        /// expanded target list's children at the found index; a collapsed list or one with no
        /// children yields null. RemoveTemporaryDragRecipient removes it again.
        /// </summary>
        public IDragPlaceHolder GetDragPlaceHolder(TypeInstanceTracker payload, float dragOverVerticalFactor)
        {
            if (ValueType == typeof(DragTargetPlaceHolder.DummyDragClass))
                return this;

            if (FindListToDropIn(out var placeList, out var placeIndex, payload.ValueType, dragOverVerticalFactor) && placeList.IsExpanded) {
                if (placeList.NestedTrackers == null) {
                    return null;
                }

                var dragPlaceHolder = new TypeInstanceTracker(_frame, typeof(DragTargetPlaceHolder.DummyDragClass), null, null, null,
                    null, placeList, "-1");

                placeList.NestedTrackers.Insert(placeIndex, dragPlaceHolder);
                dragPlaceHolder.Parent = placeList;
                return dragPlaceHolder;
            }

            return null;
        }

        public string GetName()
        {
            return DisplayType.Name + " " + LocalId;
        }

        /// <summary>
        /// Only a placeholder removes itself, and its parent's heights up to the root are
        /// invalidated first.
        /// </summary>
        public void RemoveTemporaryDragRecipient()
        {
            if (ValueType == typeof(DragTargetPlaceHolder.DummyDragClass)) {
                Parent.InvalidateHeightForThisAndParents();

                Parent.NestedTrackers.Remove(this);
            }
        }

        public void ApplyDrag(TypeInstanceTracker dragged)
        {
            DragHandler.ListDrag(dragged, this);
        }

        /// <summary>
        /// Searches only the direct children that are already built; the result is null when there
        /// are none.
        /// </summary>
        public TypeInstanceTracker FindChildNamed(string localId)
        {
            if (localId == null) {
                return null;
            }

            return NestedTrackers?.Find(t => t.LocalId == localId);
        }

        /// <summary>
        /// Depth-first search by reference equality, starting with this tracker and covering only
        /// trackers already built.
        /// </summary>
        public TypeInstanceTracker FindChildWithValue(object value)
        {
            if (Value == value) {
                return this;
            }

            if (NestedTrackers != null) {
                foreach (var tracker in NestedTrackers) {
                    var found = tracker.FindChildWithValue(value);
                    if (found != null) {
                        return found;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pre-order search that includes this tracker and accepts subclasses of childType.
        /// </summary>
        public List<TypeInstanceTracker> FindChildrenOfType(Type childType)
        {
            var list = new List<TypeInstanceTracker>();
            if (childType.IsInstanceOfType(Value)) {
                list.Add(this);
            }

            if (NestedTrackers != null) {
                foreach (var tracker in NestedTrackers) {
                    list.AddRange(tracker.FindChildrenOfType(childType));
                }
            }

            return list;
        }

        /// <summary>
        /// Checks ancestors only, nearest first; this tracker is not tested.
        /// </summary>
        public TypeInstanceTracker FindAncestorOfType<T>()
        {
            for (var current = Parent; current != null; current = current.Parent) {
                if (current.Value is T) {
                    return current;
                }

            }

            return null;
        }

        /// <summary>
        /// Creates the state lazily, collects errors from the current children, then stores this
        /// tracker's own cached errors from the validation handler.
        /// </summary>
        public void UpdateValidationState()
        {
            if (_validationErrorState == null) {
                _validationErrorState = new ValidationErrorState();
            }

            var (state, descriptions) = _window.Manager.ValidationHandler.GetCachedErrorDescriptions(this);
            _validationErrorState.CollectNestedErrors(NestedTrackers);
            _validationErrorState.Set(state, descriptions);
        }

        public void ClearValidationState()
        {
            _window.Manager.ValidationHandler?.DeleteCachedErrors(this);
        }

        /// <summary>
        /// Computes the state on first access so callers never get null.
        /// </summary>
        public ValidationErrorState GetValidationErrorState()
        {
            if (_validationErrorState == null) {
                UpdateValidationState();
            }

            return _validationErrorState;
        }

        /// <summary>
        /// The state must already exist, through UpdateValidationState or GetValidationErrorState.
        /// </summary>
        public void SetCustomValidationError(ValidationErrorLevel level, string message = null)
        {
            _validationErrorState.SetCustom(level, message);
        }

        /// <summary>
        /// Collapses the subtree where allowed, writing the field directly instead of using the
        /// setter, and marks every node stale. It returns true when any descendant (not this
        /// tracker) is selected, so the caller can move the selection.
        /// </summary>
        public bool CollapseRecursively(JsonEditorManager manager)
        {
            bool needsReselect = false;
            if (CanBeCollapsed) {
                _expandedState = ExpansionState.Collapsed;
            }
            _displayInvalid = true;
            HeightKnown = false;
            _childStructureInvalid = true;
            if (NestedTrackers != null) {
                foreach (var child in NestedTrackers) {
                    if (manager.IsPrimaryOrSecondarySelected(child)) {
                        needsReselect = true;
                    }

                    if (child.CollapseRecursively(manager)) {
                        needsReselect = true;
                    }
                }
            }

            return needsReselect;

        }

        /// <summary>
        /// Drops group segments and keeps null entries; ["Level", "GroupInFoldable_1", "hp"]
        /// becomes ["Level", "hp"].
        /// </summary>
        public static List<string> RemoveGroupInFoldableFromAddress(List<string> address)
        {
            return address.Where(a => a == null || !a.StartsWith(GroupInFoldableLocalIdPrefix)).ToList();
        }
    }
}
