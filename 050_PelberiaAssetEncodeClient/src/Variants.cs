/*
 * Lists the states an encoding can be in; Paused is marked obsolete.
 */
using Pelberia.Vid.Sdk.Model.Encode;
using Pelberia.Vid.Sdk.Service.Encode;

namespace Pelberia.Asset.EncodeClient
{
    public static class Variants
    {
        /// <summary>
        /// No initializer is given, so Default stays null.
        /// </summary>
        public static readonly string Default;

        public static readonly string SmBasketballCapture = "sm_basketball_capture";

        public static readonly string Baseball = VariantsPreset.Baseball.ToVariantString();

        public static readonly string Basketball = VariantsPreset.Basketball.ToVariantString();

        public static readonly string MasterOnly = VariantsPreset.MasterOnly.ToVariantString();
    }
}
