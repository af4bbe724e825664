/*
 * Base display for single-element entries that copies the entry's title into an optional text
 * field. Without a text field, AssignValues changes nothing.
 */
#region Usings

using TMPro;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;

#endregion

namespace Pelberia.Common
{
    public class SingleElementDisplay<DataType> : BaseEntryUI where DataType : SingleElementData
    {
        [SerializeField]
        private TMP_Text _title;

        public virtual void AssignValues(DataType data, bool first = true)
        {
            if (_title != null)
            {
                _title.text = data.Title;
            }
        }
    }
}
