using Newtonsoft.Json;
using SynergyXR.ContentProcessingModule.Validation;

namespace SynergyXR.ContentProcessingModule.Util
{
    public static class ValidationConstantsParser
    {
        /// <summary>
        /// The constants from the backend's JSON; what it leaves out keeps the values of
        /// ValidationConstants. Bad JSON throws.
        /// </summary>
        public static ValidationConstants ParseValidationConstants(string json)
        {
            var constants = new ValidationConstants();
            JsonConvert.PopulateObject(json, constants, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            return constants;
        }
    }
}
