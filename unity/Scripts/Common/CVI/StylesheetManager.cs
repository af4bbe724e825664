using BelvoTo.Utilities;
using UnityEngine;

namespace Common.CVI
{
    /// <summary>Holds the style sheet the stylable components read; without one set, the built-in colours are used.</summary>
    public class StylesheetManager : MonoSingleton<StylesheetManager>
    {
        [SerializeField] private Stylesheet _stylesheet;

        public Stylesheet Current
        {
            get
            {
                if (_stylesheet == null) _stylesheet = ScriptableObject.CreateInstance<Stylesheet>();
                return _stylesheet;
            }
        }

        public static Stylesheet GetStylesheet()
        {
            return Instance.Current;
        }
    }
}
