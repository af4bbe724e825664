/*
 * Base for helpers that commit a TextBox's text to one bound of a range facet taken from the box's
 * DataContext. A subclass chooses the role (Min or Max) and the text conversions. ApplyEditedText
 * parses, clamps, stores the bound and returns the text to show, which SetValueBack writes back
 * into the box.
 */
using Avalonia.Controls;
using Pelberia.Baseball.Model;
using System;

namespace Pelberia.Baseball.App.DataFilters;

public abstract class MinMaxTextBoxHelperBase<TValue> : IMinMaxTextBoxHelper
    where TValue : struct, IEquatable<TValue>, IComparable<TValue>
{
    protected abstract MinMaxHelperType HelperType { get; }

    protected abstract string ConvertValue(TValue value);

    protected abstract TValue ConvertValueBack(string text);

    /// <summary>
    /// Applied only when a parent bound is adopted as the clamped value; the comparison itself uses
    /// the unconverted parent bound.
    /// </summary>
    protected virtual TValue ConvertParentValue(TValue value) => value;

    protected enum MinMaxHelperType
    {
        None,
        Min,
        Max
    }

    protected virtual string FormatDisplay(TValue value, IChildRange<TValue> facet)
        => ConvertValue(value);

    public void SetValueBack(TextBox textBox)
    {
        ArgumentNullException.ThrowIfNull(textBox);

        var facet = (IChildRange<TValue>?)textBox.DataContext;
        // With no DataContext the text is left as typed.
        if (facet is null)
        {
            return;
        }

        textBox.Text = ApplyEditedText(facet, textBox.Text);
    }

    /// <summary>
    /// Parses <paramref name="text"/> on behalf of <paramref name="facet"/>, applies
    /// the clamped value to the facet's minimum or maximum, and returns the display
    /// string for this role. Parse failures fall back to the facet's current bound rendering.
    /// </summary>
    public string ApplyEditedText(IChildRange<TValue> facet, string text)
    {
        ArgumentNullException.ThrowIfNull(facet);

        TValue valueBack;

        try
        {
            valueBack = ConvertValueBack(text);
        }
        catch
        {
            // Any exception from parsing restores the display of the current bound for this role;
            // a None role returns the text unchanged.
            return HelperType switch
            {
                MinMaxHelperType.Min => FormatDisplay(facet.Minimum, facet),
                MinMaxHelperType.Max => FormatDisplay(facet.Maximum, facet),
                _ => text
            };
        }

        switch (HelperType)
        {
            case MinMaxHelperType.Min:
                // Example: with facet 10..50 and parent 0..100, typing 70 stores 50 and typing -5
                // stores the converted parent minimum, so Minimum never exceeds Maximum.
                if (valueBack.CompareTo(facet.Maximum) > 0)
                {
                    valueBack = facet.Maximum;
                }
                else if (valueBack.CompareTo(facet.Parent.Minimum) < 0)
                {
                    valueBack = ConvertParentValue(facet.Parent.Minimum);
                }

                facet.Minimum = valueBack;
                break;
            case MinMaxHelperType.Max:
                if (valueBack.CompareTo(facet.Minimum) < 0)
                {
                    valueBack = facet.Minimum;
                }
                else if (valueBack.CompareTo(facet.Parent.Maximum) > 0)
                {
                    valueBack = ConvertParentValue(facet.Parent.Maximum);
                }

                facet.Maximum = valueBack;
                break;
            default:
                // Reached only after a successful parse, since a failed parse with None returns
                // earlier.
                throw new NotSupportedException<MinMaxHelperType>(HelperType);
        }

        return FormatDisplay(valueBack, facet);
    }
}
