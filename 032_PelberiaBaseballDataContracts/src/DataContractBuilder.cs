/*
 * Turns model EntityId values into DocumentRef contracts, and owner info into an OwnerRef that
 * nests a reference to the owner's team.
 */
using Pelberia.Baseball.Model;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Baseball.DataContracts
{
    public static class DataContractBuilder
    {
        public static DocumentRef CreateDocumentRef(EntityId entityId)
        {
            return CreateDocumentRef<DocumentRef>(entityId);
        }

        private static TDocumentRef CreateDocumentRef<TDocumentRef>(EntityId entityId) where TDocumentRef : DocumentRef, new()
        {
            // An empty EntityId yields default, which is null for these reference types, rather
            // than a ref with blank fields.
            if (entityId == EntityId.Empty)
                return default(TDocumentRef);

            return new TDocumentRef
            {
                Id = entityId.Id,
                Iid = entityId.Iid
            };
        }

        public static OwnerRef CreateOwnerRef(Datasource datasource,  Model.Games.OwnerInfo owner)
        {
            // Owner refs are built only for the Master data source; any other source, or empty
            // owner info, gives null.
            if (datasource != Datasource.Master || owner.IsEmpty)
                return null;

            var ownerRef = CreateDocumentRef<OwnerRef>(owner.User);
            ownerRef.Team = CreateDocumentRef(owner.Team);
            return ownerRef;
        }
    }
}
