/*
 * Lists translation states: New at zero, then Translated or NeedsReview.
 */
namespace LanvaLix.Baseball;
public enum TranslationStatus
{
    New = 0,
    Translated = 1,
    NeedsReview = 2,
}
