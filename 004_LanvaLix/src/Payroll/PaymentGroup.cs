/*
 * Names a payment group, holds its logger rates and defines fixed numeric group ids as constants.
 * IsSouthAmerica tests a raw group number against eight of those constants.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaLix.Payroll
{
    public class PaymentGroup : ApiEntity
    {
        
        // Payment groups for North America are pretty scattered for no reason
        // so going to reference as a const here for reuse
        [JsonIgnore]
        public const uint NorthAmericaDefault = 1;
        
        /// <summary>
        /// Returns true only for Brazil, Peru, Argentina, Chile, Columbia, Ecuador, Mexico and
        /// Venezuela (16, 21, 23 through 27, and 29). Any other value returns false, including
        /// NorthAmericaDefault, Croatia, Bosnia, QA and Russia.
        /// </summary>
        public static bool IsSouthAmerica(uint group)
        {
            // The case labels can use these names because they are const, so changing a constant's
            // value changes which group numbers match.
            switch (group)
            {
                case Brazil:
                case Peru:
                case Argentina:
                case Chile:
                case Columbia:
                case Ecuador:
                case Mexico:
                case Venezuela:
                    return true;
                default:
                    return false;
            }
        }
        
        // Payment groups for the following regions are fixed
        [JsonIgnore]
        public const uint Croatia = 9;
        [JsonIgnore]
        public const uint Bosnia = 14;
        [JsonIgnore]
        public const uint Brazil = 16;
        [JsonIgnore]
        public const uint Peru = 21;
        [JsonIgnore]
        public const uint QA = 22;
        [JsonIgnore]
        public const uint Argentina = 23;
        [JsonIgnore]
        public const uint Chile = 24;
        [JsonIgnore]
        public const uint Columbia = 25;
        [JsonIgnore]
        public const uint Ecuador = 26;
        [JsonIgnore]
        public const uint Mexico = 27;
        [JsonIgnore]
        public const uint Venezuela = 29;
        [JsonIgnore]
        public const uint Russia = 34;

        public string Name { get; set; }
        public List<LoggerRate> Rates { get; set; }
    }
}
