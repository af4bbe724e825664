/*
 * Pairs a game occurrence value with the name shown for it.
 */
using Pelberia.Editor.Model.Enums;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public record GameOccurrenceOption(GameOccurrence GameOccurrence, string Name);
