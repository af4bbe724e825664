/*
 * Lists language codes, with None as the default zero value.
 */
namespace Pelberia.Baseball.Model.Base.Localization
{
    public enum Language
    {
        None,

        en,

        ja,

        es,

        ko,

        zh,
    }
}
