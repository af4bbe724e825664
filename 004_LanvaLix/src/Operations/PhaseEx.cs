/*
 * Converts in both directions between Phase values and display labels, for the three phases P1, P2
 * and P3.
 */
using LanvaLix.Operations;

namespace LanvaLix.Operations
{
    public static class PhaseEx
    {
        public static string AsString(this Phase phase)
        {
            switch (phase)
            {
                case Phase.P1:
                    return "Enter Level 1 Events";

                case Phase.P2:
                    return "Enter Level 2 Events";

                case Phase.P3:
                    return "Enter Level 3 Events";

                // Any other Phase, Undefined included, maps to an empty string, and AsPhase turns
                // that string back into Undefined.
                default:
                    return "";
            }
        }

        public static Phase AsPhase(this string phase)
        {
            switch (phase)
            {
                case "Enter Level 1 Events":
                    return Phase.P1;

                case "Enter Level 2 Events":
                    return Phase.P2;

                case "Enter Level 3 Events":
                    return Phase.P3;

                // Matching is exact and case-sensitive, so null, differently cased or padded text
                // returns Undefined instead of throwing.
                default:
                    return Phase.Undefined;
            }
        }
    }
}
