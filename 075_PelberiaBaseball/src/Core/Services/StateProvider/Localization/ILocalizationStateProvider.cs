/*
 * Two payload-free state messages, one for culture changes and one for measure velocity changes.
 */
using Pelberia.Baseball.Model;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.StateProvider.Localization;

public interface ILocalizationStateProvider
{
	IStateMessage CurrentCultureChanged { get; }
	IStateMessage CurrentMeasureVelocityChanged { get; }
}
