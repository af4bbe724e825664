using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.OfflineSupport;

/// <summary>
/// A specialized query interface for change entities. Its main purpose is to filter and retrieve
/// entity changes based on entity id and change set. This interface contains only reading
/// operations. 
/// </summary>
/// <typeparam name="T">The entity type</typeparam>
public interface IChangesFilter<T>
{
	/// <summary>
	/// Returns the changes needed to be applied to the online storage for a specific entity
	/// identified by changedEntityId already stored in offline DB.
	/// </summary>
	/// <returns>
	/// The change set associated with the entity.
	/// </returns>
	Task<ChangeSet<T>> Get(string changedEntityId);

    /// <summary>
    /// Keys are entity ids; only change sets that match the predicate are returned.
    /// </summary>
    Task<IDictionary<string, ChangeSet<T>>> GetAll(Func<ChangeSet<T>, bool> changeSetPredicate);
}
