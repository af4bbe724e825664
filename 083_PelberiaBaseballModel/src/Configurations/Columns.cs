/*
 * Declares the contexts a saved column setup belongs to, one for each sport and session kind, and
 * the key strings for column and velocity-unit configuration.
 */
using Newtonsoft.Json;
using Pelberia.Baseball.Model.Base.Localization;

namespace Pelberia.Baseball.Model.Configurations
{
    public enum SavedColumnContext
    {
        SingleGameMyTeamBaseball,

        SingleGameMyTeamSoftball,

        SingleGameSyreLio,

        SingleGamePelberiaSoftball,

        SimGameBaseball,

        SimGameSoftball,

        BattingPracticeBaseball,

        BattingPracticeSoftball,

        BullpenBaseball,

        BullpenSoftball,

        // Named by the column helpers of 075 (practice sessions other than bullpen and batting practice).
        BaseballPractice,

        SoftballPractice,
    }

    public static class ConfigurationHelper
    { 
        /// <summary>
        /// nameof yields the member's own name, so this key is "Columns" and follows any rename.
        /// </summary>
        public const string Columns = nameof(Columns);

        public const string VelocityUnits = nameof(VelocityUnits);
    }
}
