using LanvaLix;

namespace Pelberia.Baseball.Data.Provider.Web
{
    internal abstract partial class WebDataProviderBase<T>
    {
        /// <summary>
        /// Gives an entity without an id a new one from the id factory before it is sent; an id
        /// that is already set is kept. Overrides fill their own ids as well.
        /// </summary>
        protected virtual void FillMissingIds(T entity)
        {
            if (string.IsNullOrEmpty(entity.Id))
            {
                entity.Id = _idFactory.CreateId();
            }
        }

        /// <summary>
        /// Takes the server-assigned values of an inserted entity from the server's copy: Iid by
        /// default; every other field keeps its local value.
        /// </summary>
        protected virtual void UpdateInsertedFromServer(T insertedEntity, T serverEntity)
        {
            insertedEntity.Iid = serverEntity.Iid;
        }
    }

    internal static class ApiEntityIdExtensions
    {
        /// <summary>
        /// True when the entity already carries its id.
        /// </summary>
        internal static bool IsFullyFilled(this IApiEntity entity) => !string.IsNullOrEmpty(entity.Id);
    }
}
