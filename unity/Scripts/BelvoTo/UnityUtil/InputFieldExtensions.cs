using TMPro;

namespace BelvoTo.UnityUtil
{
    public static class InputFieldExtensions
    {
        /// <summary>Scrolls the field back to the start of its text, with the caret and selection there.</summary>
        public static void MoveTextStartSynergy(this TMP_InputField inputField)
        {
            if (inputField == null) return;
            inputField.caretPosition = 0;
            inputField.selectionAnchorPosition = 0;
            inputField.selectionFocusPosition = 0;
        }
    }
}
