/*
 * Pairs a message filter type with a name string, compared by value.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.ViewModel.Panels.Messaging
{
	public record MessageFilterTypeOption(MessageFilterType MessageFilterType, string Name);
}
