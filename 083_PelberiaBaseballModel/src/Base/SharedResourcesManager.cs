/*
 * Global, mutable holders for resource managers, all null until assigned elsewhere, and
 * SafeGetString on a null one just returns the key. The two strings are resource keys, not display
 * text.
 */
using System.Resources;

namespace Pelberia.Baseball.Model.Base
{
    public static class SharedResourcesManager
    {
        public static readonly string BaseRunnerSeparator = "BaseRunnerSeparator";
        public static readonly string Hyphen = "Hyphen";
        public static ResourceManager Master = null;
        public static ResourceManager Symbols = null;
        public static ResourceManager VideoAngles = null;
        public static ResourceManager FieldPosition = null;
        public static ResourceManager FieldPositionAbbr = null;
        public static ResourceManager BaseRunningTypeAbbr = null;
        public static ResourceManager HandAbbr = null;
    }
}
