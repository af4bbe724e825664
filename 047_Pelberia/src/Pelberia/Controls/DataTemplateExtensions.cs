using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace Pelberia.Controls
{
    public static class DataTemplateExtensions
    {
        /// <summary>
        /// Builds the template's control without data, so it takes its DataContext from where it
        /// is placed.
        /// </summary>
        public static Control? BuildWithInheritedDataContext(this IDataTemplate template) => template.Build(null);
    }
}
