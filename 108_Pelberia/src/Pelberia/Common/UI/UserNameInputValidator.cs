using TMPro;

namespace Pelberia.Common.UI
{
    /// <summary>
    /// Character validator for user-name input fields.
    /// </summary>
    public class UserNameInputValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            //https://docs.unity3d.com/Packages/com.unity.textmeshpro@1.0/api/TMPro.TMP_InputValidator.html
            //Validate each character entered into the field
            return '\uFFFF';
        }
    }
}
