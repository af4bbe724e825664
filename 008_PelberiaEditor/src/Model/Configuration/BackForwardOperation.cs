/*
 * Describes one navigation button's step: its action key, direction, unsigned amount and unit. It
 * is deserialized with Newtonsoft.Json through the annotated constructor, and the key is written
 * as its enum name. Equality compares all four values, and ==, Equals and GetHashCode agree on
 * that set.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pelberia.Editor.Model.Configuration;

public class BackForwardOperation
{
    [JsonConstructor]
    public BackForwardOperation(ActionKeys actionKey, bool isForwardOperation, int operationAmount, BackForwardUnit unit)
    {
        ActionKey = actionKey;
        IsForwardOperation = isForwardOperation;
        OperationAmount = operationAmount;
        Unit = unit;
    }
    
    [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
    public ActionKeys ActionKey { get; init; }
    
    [JsonProperty]
    public bool IsForwardOperation { get; init; }
    
    [JsonProperty]
    public int OperationAmount { get; init; }
    
    /// <summary>
    /// Folds the direction into the sign. Amount 3 backward reads as -3. Initialising with -3
    /// stores amount 3 and backward. Zero counts as forward.
    /// </summary>
    public int SignedValue
    {
        get => OperationAmount * (IsForwardOperation ? 1 : -1);
        init
        {
            OperationAmount = Math.Abs(value);
            IsForwardOperation = value >= 0;
        }
    }
    
    [JsonProperty]
    public BackForwardUnit Unit { get; init; }

    /// <summary>
    /// Copies the four values into a new instance through the copy constructor, so changing the
    /// clone's key description target or identity does not touch the source object.
    /// </summary>
    public BackForwardOperation Clone() => new(this);

    public BackForwardOperation(BackForwardOperation op) : this(
        op.ActionKey,
        op.IsForwardOperation,
        op.OperationAmount,
        op.Unit) {
    }

    /// <summary>
    /// Field-by-field comparison that the public Equals and the == operator both rely on.
    /// </summary>
    private bool Equals(BackForwardOperation other)
    {
        if (other is null) 
            return false;
        return 
            ActionKey == other.ActionKey
            && IsForwardOperation == other.IsForwardOperation
            && OperationAmount == other.OperationAmount
            && Unit == other.Unit;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null) 
            return false;
        if (ReferenceEquals(this, obj)) 
            return true;
        // The exact runtime type must match, so an instance of a derived type never equals a base
        // instance even with equal fields.
        if (obj.GetType() != GetType()) 
            return false;
        return Equals((BackForwardOperation) obj);
    }

    // ReSharper disable NonReadonlyMemberInGetHashCode
    public override int GetHashCode() => HashCode.Combine(ActionKey, IsForwardOperation, OperationAmount, Unit);
    // ReSharper restore NonReadonlyMemberInGetHashCode

    public override string ToString() =>
        $"{(IsForwardOperation ? "+" : "-")}{OperationAmount}{(Unit == BackForwardUnit.Frames ? "f" : "s")}";

    /// <summary>
    /// Two nulls are equal and a single null is unequal. Otherwise the four fields decide.
    /// </summary>
    public static bool operator ==(BackForwardOperation? obj1, BackForwardOperation? obj2)
    {
        if (obj1 is null && obj2 is null) 
            return true;
        if (obj1 is null || obj2 is null)
            return false;
        return obj1.Equals(obj2);
    }
    public static bool operator !=(BackForwardOperation obj1, BackForwardOperation obj2) => !(obj1 == obj2);
}
