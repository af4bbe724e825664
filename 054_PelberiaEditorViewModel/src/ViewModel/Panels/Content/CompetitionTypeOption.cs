/*
 * Pairs a competition type with the name shown for it.
 */
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public record CompetitionTypeOption(CompetitionType CompetitionType, string Name);
