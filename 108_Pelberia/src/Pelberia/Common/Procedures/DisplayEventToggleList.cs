/*
 * Foldable list display for event toggles; it adds nothing to DisplayFoldableList.
 */
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class DisplayEventToggleList : DisplayFoldableList
    {
    }
}
