/*
 * Converts a stored list of version-1 app actions into the current AppAction list, keeping the
 * stored entity's Id and Name. A null entity gives null, and an entity with no list gets a copy of
 * the defaults. Otherwise each old action is converted with ToV2, a SetFavorite binding is moved
 * to MarkAsUsed when the list has no MarkAsUsed yet, defaults missing by ActionKey are appended,
 * and descriptionless actions absent from the defaults are dropped.
 */
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Configuration;

namespace Pelberia.Editor.Infrastructure.Services.Configuration.Migrations;

public static class AppActionsMigrateExtensions
{
    public static StorageEntity<List<AppAction>>? Migrate(
        this StorageEntity<List<AppAction.OldV1>>? oldCfg,
        IReadOnlyCollection<AppAction> defaultAppActions)
    {
        if (oldCfg is null)
            return null;

        var data = oldCfg.Data is null
            ? defaultAppActions.ToList()
            : MigrateAppActionsToV2(oldCfg.Data, defaultAppActions);

        return new StorageEntity<List<AppAction>>
        {
            Data = data,
            Id = oldCfg.Id,
            Name = oldCfg.Name
        };
    }


    private static List<AppAction> MigrateAppActionsToV2(
        List<AppAction.OldV1> data,
        IReadOnlyCollection<AppAction> defaultAppActions)
    {
        var actions = data.Select(a => a.ToV2()).ToList();

        var existingMarkAsUsed = actions.Find(a => a.ActionKey == ActionKeys.MarkAsUsed) is not null;
        var oldFavoriteMarkAsUsed = actions.Find(a => a.ActionKey == ActionKeys.SetFavorite);

        // Example: stored actions hold SetFavorite bound to key F and no MarkAsUsed; SetFavorite
        // is removed and a MarkAsUsed bound to F and its alternative key is added, so if the
        // defaults contain SetFavorite it comes back with its default binding at the next step.
        if (!existingMarkAsUsed && oldFavoriteMarkAsUsed is not null)
        {
            actions.Remove(oldFavoriteMarkAsUsed);
            actions.Add(new AppAction(ActionKeys.MarkAsUsed, oldFavoriteMarkAsUsed.Key,
                oldFavoriteMarkAsUsed.AlternativeKey));
        }

        // Appends each default whose ActionKey is not yet in the list, so user bindings win over
        // defaults for the same key.
        actions.AddRange(defaultAppActions.Where(da => actions.TrueForAll(ea => ea.ActionKey != da.ActionKey)));

        // Drops stored actions without a description that the default layout no longer has; the
        // defaults stay, as they do when nothing is stored.
        actions.RemoveAll(a => string.IsNullOrEmpty(a.Description) && defaultAppActions.All(da => da.ActionKey != a.ActionKey));
        return actions;
    }
}
