/*
 * Maps each at-bat event type to a view model type and builds instances on demand. Create looks
 * the event type up in a static table. It asks the multi-game view model factory from the Splat
 * locator to construct that type, then hands the event to the new instance through SetModel.
 */
using System;
using System.Collections.Generic;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public class PitchEventViewModelFactory
{
    /// <summary>
    /// Keyed by AtBatEventType, with one view model type per event type; an event whose type is
    /// missing here cannot be shown, and Create throws for it.
    /// </summary>
    static readonly Dictionary<AtBatEventType, Type> Mappings = new()
    {
        [AtBatEventType.Pitch] = typeof(PitchViewModel),
        [AtBatEventType.PickOff] = typeof(PickoffViewModel),
        [AtBatEventType.PickOffAttempt] = typeof(PickoffAttemptViewModel),
        [AtBatEventType.PickOffError] = typeof(PickoffErrorViewModel),
        [AtBatEventType.IntentionalWalk] = typeof(IntentionalWalkViewModel),
        [AtBatEventType.Balk] = typeof(BalkViewModel),
        [AtBatEventType.RunnerLeftEarly] = typeof(RunnerLeftEarlyViewModel),
        [AtBatEventType.Other] = typeof(OtherEventViewModel),
        [AtBatEventType.InterruptionOfPlay] = typeof(InterruptionOfPlayViewModel),
        [AtBatEventType.Challenge] = typeof(ChallengeViewModel),
    };

    public static IPitchEventViewModelBase Create(IReadOnlyAtBatEvent model)
    {
        var viewModel = CreateViewModel(model.AtBatEventType);
        viewModel.SetModel(model);
        return viewModel;
    }

    /// <summary>
    /// Lets callers skip events that Create would reject, avoiding the NotSupportedException.
    /// </summary>
    public static bool IsViewModelRegistered(IReadOnlyAtBatEvent model) =>
        Mappings.ContainsKey(model.AtBatEventType);

    private static IPitchEventViewModelBase CreateViewModel(AtBatEventType eventType)
    {
        if (!Mappings.TryGetValue(eventType, out var type))
        {
            throw new NotSupportedException(
                $"Model of type {eventType} doesn't have registered ViewModel type!"
            );
        }

        // The factory is resolved from the locator on every call, and the object it returns must
        // implement IPitchEventViewModelBase or the cast throws.
        return (IPitchEventViewModelBase)
            Locator.Current.GetService<IMultiGameViewModelFactory>().Create(type);
    }
}
