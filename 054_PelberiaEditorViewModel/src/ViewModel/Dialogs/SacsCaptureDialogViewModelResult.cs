/*
 * An immutable record that carries the outcome of a capture dialog: the recording action, season,
 * arena, start and stop times, title, and optional teams with colors.
 */
using System;
using Pelberia.Client.Controls.Slider;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs;

public record SacsCaptureDialogViewModelResult(SacsRecordingActions SacsRecordingAction, long SeasonId, long ArenaId, DateTime StartRecording, DateTime StopRecording, string AlternativeTitle, long? HomeTeamId, string HomeTeamColor, long? GuestTeamId, string GuestTeamColor);
