/*
 * Creates the half court report placeholders, one per shot category. Only the three
 * catch-and-shoot variants are asynchronous; the other nine return a placeholder directly.
 */
using TelvaRia.Model.DataFilters.Expressions;

namespace TelvaRia.Core.Services.Tags.BuiltinReports;

public interface IHalfCourtPlaceholderFactory
{
    TagPlaceholder CreateJumpShots();
    TagPlaceholder CreateRunner();
    TagPlaceholder CreateAroundBasket();
    TagPlaceholder CreatePostUps();
    Task<TagPlaceholder> CreateCatchAndShoot();
    Task<TagPlaceholder> CreateGuardedCatchAndShoot();
    Task<TagPlaceholder> CreateUnguardedCatchAndShoot();
    TagPlaceholder CreateEarlyJumpShots();
    TagPlaceholder CreateJumpShotsOffDribble();
    TagPlaceholder CreateShortJumpShots();
    TagPlaceholder CreateMediumJumpShots();
    TagPlaceholder CreateLongJumpShots();
}
