/*
 * Store of slide layout templates with a settable loaded flag and a user-data-loaded event.
 * Returns templates as an array and saves them asynchronously.
 */
using System;
using System.Threading.Tasks;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local
{
    public interface ISlideLayoutTemplatesInfoStore
    {
        event Action UserDataLoaded;
        bool IsLoaded { get; set; }

        SlideLayoutTemplateItem[] GetTemplates();
        Task SaveTemplates(SlideLayoutTemplateItem[] templates);
    }
}
