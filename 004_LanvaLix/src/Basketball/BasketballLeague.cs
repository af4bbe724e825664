/*
 * Shared league extended with a string group root id, a gender and a public flag; the attribute
 * only silences naming warnings.
 */
using LanvaLix.Sport;
using System.Diagnostics.CodeAnalysis;

namespace LanvaLix.Basketball {

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class BasketballLeague : League {
        public int StringGroupRootID { get; set; }

        public string Gender { get; set; }

        public bool IsPublic { get; set; }
    }


}
