/*
 * Reads and writes a user's preferred velocity unit as text in the configuration store, in an
 * entry for this app, the user's id and the "VelocityUnits" directory. Reads fall back to MPH when
 * the user is null, when no entry exists, or when the stored text does not parse. Writes update
 * the first matching entry, or insert a new one when none exists.
 */
using Pelberia.Baseball.Model;
using Pelberia.Common;
using LanvaLix.Config;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Baseball.Data.Service
{
    public class PelberiaVelocityUnitsConfigurationDataService : IVelocityUnitsConfigurationDataService
    {
        Provider.IBaseballDataProvider dataProvider;
        public PelberiaVelocityUnitsConfigurationDataService(Provider.IBaseballDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
        }

        public async Task<MeasureVelocity> GetUserStoredVelocityUnit(User user)
        {
            if (user is null)
                return MeasureVelocity.MPH;

            var associatedStorage = await GetAppStorage(user);

            if (associatedStorage is null)
                return MeasureVelocity.MPH;

            // This TryParse overload is case-sensitive and also accepts numeric text, so stored
            // text of a different case gives MPH.
            return Enum.TryParse(associatedStorage.Data, out MeasureVelocity userPreferveVelocity) ? userPreferveVelocity : MeasureVelocity.MPH;
        }

        private async Task<AppStorage> GetAppStorage(User user)
        {
            var storage = await dataProvider.Configuration.GetByOwner(App.AppId, user.Id, "VelocityUnits");
            if (storage is null)
                return null;

            var all = storage.ToArray();
            // When several entries match, only the first one is read or updated.
            return all.Any() ? all[0] : null;
        }

        public async Task SetUserStoredVelocityUnit(User user, MeasureVelocity velocityUnit)
        {
            // A null user is ignored without an error and nothing is stored.
            if (user is null)
                return;

            var associatedStorage = await GetAppStorage(user);

            if (associatedStorage is null)
            {
                // Stores the enum name via ToString, which is the text GetUserStoredVelocityUnit
                // parses back.
                await dataProvider.Configuration.Insert(new[] {
                    new AppStorage()
                    {
                        Appid = App.AppId,
                        Userid = user.Id,
                        Directoryname = "VelocityUnits",
                        Data = velocityUnit.ToString()
                    } });
                return;
            }

            associatedStorage.Data = velocityUnit.ToString();
            await dataProvider.Configuration.Update(new[] { associatedStorage });
        }
    }
}
