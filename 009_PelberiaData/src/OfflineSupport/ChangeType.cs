/*
 * The kinds of change recorded for an entity; Update is the zero value, so a default ChangeType
 * reads as Update.
 */
namespace Pelberia.Data.OfflineSupport;

public enum ChangeType
{
	Update,
	Add,
	Delete,
}
