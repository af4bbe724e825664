/*
 * Flags that mark a table row's level: major row, first or second sub-row, a subtotal level,
 * total, or a hidden major row.
 */
namespace Pelberia.Baseball.Model.DataPanel;
[Flags]
public enum MajorRowAndSubRow
{
    None = 0,
    MajorRow = 0x01,
    FirstSubRow = 0x02,
    Major_FirstRow = MajorRow | FirstSubRow,
    SecondSubRow = 0x04,
    Major_SecondRow = MajorRow | FirstSubRow | SecondSubRow,

    SubTotal = FirstSubRow | SecondSubRow,
    Major_SubTotal = FirstSubRow | SecondSubRow,

    SubSubTotal = 0x08,
    Major_SubSubTotal = FirstSubRow | SecondSubRow | SubSubTotal,
    SubSubSubTotal = FirstSubRow | SubSubTotal,
    Major_SubSubSubTotal = FirstSubRow | SecondSubRow | SubSubTotal,

    /// <summary>
    /// Total is 12 and shares the SubSubTotal bit, so a HasFlag(SubSubTotal) test is also true for
    /// Total.
    /// </summary>
    Total = SecondSubRow | SubSubTotal,

    /// <summary>
    /// A major row kept in the table but not shown.
    /// </summary>
    MajorRowHidden = 0x10,
}
