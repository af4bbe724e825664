using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using ReactiveUI;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.Model.Configuration;

public class AppAction : ReactiveObject
{
    private HotKey _alternativeKey;
    private string _description;
    private HotKey _key;
    private bool _isSystemHotkey;
    private string _shortcutDisplayText;

    public AppAction(ActionKeys actionKey, Key? key = null, Key? alternativeKey = null)
        : this(actionKey, HotKeyMap.ToHotKey(key.GetValueOrDefault()), HotKeyMap.ToHotKey(alternativeKey.GetValueOrDefault()))
    {
    }

    public AppAction(ActionKeys actionKey)
        : this(actionKey, (HotKey?)null, null)
    {
    }

    [JsonIgnore]
    public IReadOnlyList<SystemHotkeySegment> SystemHotkeySegments { get; set; } = new List<SystemHotkeySegment>();

    public AppAction(ActionKeys actionKey, HotKey? key = null, HotKey? alternativeKey = null)
    {
        ActionKey = actionKey;
        _description = actionKey.Description();
        _key = key ?? HotKey.None;
        _alternativeKey = alternativeKey ?? HotKey.None;

        _ = this.WhenAnyValue(x => x.Key)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(KeyDescription)));

        _ = this.WhenAnyValue(x => x.AlternativeKey)
            .Subscribe(_ => this.RaisePropertyChanged(nameof(AlternativeKeyDescription)));
    }

    [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ActionKeys ActionKey { get; }

    [JsonProperty("ActionDescription")] 
    public string Description
    {
        get => _description;
        set => this.RaiseAndSetIfChanged(ref _description, value);
    }
    
    #region key & alternative key

    [JsonProperty]
    public HotKey Key
    {
        get => _key;
        set => this.RaiseAndSetIfChanged(ref _key, value);
    }

    [JsonIgnore]
    public bool HasKeyAssignment => Key != HotKey.None;

    [JsonProperty("UniKeyDescription")] 
    public string KeyDescription => Key.ToString();

    public HotKey AlternativeKey
    {
        get => _alternativeKey;
        set => this.RaiseAndSetIfChanged(ref _alternativeKey, value);
    }

    [JsonIgnore]
    public bool HasAlternativeKeyAssignment => AlternativeKey != HotKey.None;

    [JsonProperty("AlternateUniKeyDescription")]
    public string AlternativeKeyDescription => AlternativeKey.ToString();

    /// <summary>
    /// True if at least one assigned key is a Windows system hotkey (e.g. Win+L, Alt+Tab, Ctrl+Alt+Del).
    /// Transient UI state — not serialized.
    /// </summary>
    [JsonIgnore]
    public bool IsSystemHotkey
    {
        get => _isSystemHotkey;
        set => this.RaiseAndSetIfChanged(ref _isSystemHotkey, value);
    }

    /// <summary>
    /// Human-readable command description of the conflicting system shortcut, nullable if not a conflict. Transient UI state — not serialized.
    /// </summary>
    [JsonIgnore]
    public string ShortcutDisplayText
    {
        get => _shortcutDisplayText;
        set => this.RaiseAndSetIfChanged(ref _shortcutDisplayText, value);
    }

    /// <summary>
    /// Property-panel section heading: "Press and Hold" or "Toggle". Transient UI state.
    /// </summary>
    [JsonIgnore]
    public string HotkeySection { get; set; }

    /// <summary>
    /// Short tooltip shown next to the section header (i-circle icon). Shows the press-and-hold explanation
    /// only for Press-and-Hold actions. Transient UI state — not serialized.
    /// </summary>
    [JsonIgnore]
    public string InfoTooltip { get; set; }
    
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public bool IsKeyChanged
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }
    
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public bool IsAlternativeKeyChanged
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }
    
    #endregion key & alternative key

    [JsonIgnore]
    public bool IsPressAndHoldHotkey => ActionKey.IsPressAndHold();
    
    /// <summary>
    /// Clears assigned Key and AlternativeKey.
    /// </summary>
    public void ClearAssignedHotKeys()
    {
        Key = HotKey.None;
        AlternativeKey = HotKey.None;
    }
    
    /// <summary>
    /// Updates this shortcut with the specified other shortcut:
    /// Key, AlternativeKey are updated only if changed.
    /// </summary>
    /// <param name="other">specified Shortcut to update with.</param>
    public void UpdateWith(AppAction other)
    {
        if (other == null)
        {
            return;
        }
        if (Key != other.Key) 
        { 
            Key = other.Key; 
        }

        if (AlternativeKey != other.AlternativeKey)
        { 
            AlternativeKey = other.AlternativeKey; 
        }
    }

    /// <summary>
    /// Transient UI not serializable flag
    /// </summary>
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public bool IsKeyConflict
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Transient UI not serializable
    /// </summary>
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public string KeyConflictTooltip
    {
        get;
        [MemberNotNull("field")]
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Transient UI not serializable
    /// </summary>
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public bool IsAlternativeKeyConflict
    {
        get;
        set => this.RaiseAndSetIfChanged(ref field, value);
    }

    /// <summary>
    /// Transient UI not serializable
    /// </summary>
    [JsonIgnore]
    [GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
    [ExcludeFromCodeCoverage]
    public string AlternativeKeyConflictTooltip
    {
        get;
        [MemberNotNull("field")]
        set => this.RaiseAndSetIfChanged(ref field, value);
    }


    public AppAction DeepCopy() =>  
        new(ActionKey, Key, AlternativeKey)
        {
            Description = Description,
        };
    
    public static Comparer EqualComparer { get; } = new Comparer();

    #region equality-comparer
    
    public class Comparer : IEqualityComparer<AppAction>
    {
        public bool Equals(AppAction x, AppAction y)
        {
            return x!.ActionKey == y!.ActionKey
                   && x.Key == y.Key
                   && x.AlternativeKey == y.AlternativeKey;
        }

        public int GetHashCode(AppAction obj) => (obj.ActionKey, obj.Key, obj.AlternativeKey).GetHashCode();
    }
    #endregion

    #region V1 serialization back compatibility
    
    public AppAction.OldV1 ToV1() => 
        new(ActionKey)
        {
            UniKey = Key.Key,
            AlternateUniKey = AlternativeKey.Key, 
            ActionDescription = Description ?? string.Empty,
            AlternateUniKeyDescription = AlternativeKey.ToEnumIdListString(),
            UniKeyDescription = Key.ToEnumIdListString()
        };
    
    public sealed class OldV1 : IEquatable<OldV1>
    {
        public OldV1(ActionKeys actionKey)
        {
            ActionKey = actionKey;
        }
        
        [JsonConstructor]
        public OldV1(
            ActionKeys actionKey,
            Key defaultUniKey,
            Key uniKey,
            Key defaultAlternateUniKey,
            Key alternateUniKey)
            : this(actionKey)
        {
            DefaultUniKey = defaultUniKey;
            UniKey = uniKey;
            DefaultAlternateUniKey = defaultAlternateUniKey;
            AlternateUniKey = alternateUniKey;
        }

        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ActionKeys ActionKey{ get; }

        public string ActionDescription { get; set; }

        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Key DefaultUniKey { get; set; }

        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Key UniKey { get; set; }

        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Key DefaultAlternateUniKey { get; set; }

        [JsonProperty, JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Key AlternateUniKey { get; set; }
        
        /// <summary>
        /// Underlying for the computed rd-only UniKeyDescription.
        /// </summary>
        [JsonProperty]
        public string UniKeyDescription { get; set; }

        /// <summary>
        /// Underlying for the computed rd-only AlternateUniKeyDescription.
        /// </summary>
        [JsonProperty]
        public string AlternateUniKeyDescription { get; set; }

        /// <summary>
        /// Underlying for the computed rd-only DefaultUniKeyDescription.
        /// </summary>
        [JsonProperty]
        public string DefaultUniKeyDescription { get; set; }

        /// <summary>
        /// Underlying for the computed rd-only DefaultAlternateUniKeyDescription.
        /// </summary>
        [JsonProperty]
        public string DefaultAlternateUniKeyDescription { get; set; }

        public AppAction ToV2()
        {
            var separator = HotKey.Separator;
            var upgradedKey = UniKeyDescription != null && UniKeyDescription.Contains(separator)
                ? HotKey.FromString(UniKeyDescription) : HotKeyMap.ToHotKey(UniKey);
            var upgradedAlternativeKey = AlternateUniKeyDescription != null && AlternateUniKeyDescription.Contains(separator)
                ? HotKey.FromString(AlternateUniKeyDescription) : HotKeyMap.ToHotKey(AlternateUniKey);
            return new AppAction(ActionKey, upgradedKey, upgradedAlternativeKey);
        }

        #region equality

        public bool Equals(OldV1 other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return ActionKey == other.ActionKey
                   && UniKey == other.UniKey
                   && AlternateUniKey == other.AlternateUniKey
                   && UniKeyDescription == other.UniKeyDescription
                   && AlternateUniKeyDescription == other.AlternateUniKeyDescription;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OldV1)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ((int) ActionKey * 397) ^ (int) UniKey;
                hashCode = (hashCode * 397) ^ (int) AlternateUniKey;
                hashCode = (hashCode * 397) ^ (UniKeyDescription != null ? UniKeyDescription.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AlternateUniKeyDescription != null ? AlternateUniKeyDescription.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }

    #endregion
    
    public override string ToString() => Description;
}
