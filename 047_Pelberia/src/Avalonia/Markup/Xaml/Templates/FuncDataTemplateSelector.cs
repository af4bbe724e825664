/*
 * Template selector whose choice is made by a delegate that receives the template items and the
 * data item.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Templates;

namespace Avalonia.Markup.Xaml.Templates
{
    public class FuncDataTemplateSelector : DataTemplateSelectorBase
    {
        public Func<IEnumerable<DataTemplateSelectorItem>, object, IDataTemplate> FindDataTemplateFunc;

        public FuncDataTemplateSelector(
            Func<IEnumerable<DataTemplateSelectorItem>, object, IDataTemplate> findDatatemplateFunc)
        {
            FindDataTemplateFunc = findDatatemplateFunc;
        }


        /// <summary>
        /// Leaves the delegate null, so it must be assigned before any template is selected.
        /// </summary>
        public FuncDataTemplateSelector()
        {
        }

        protected override IDataTemplate FindDataTemplate(object param)
        {
            return FindDataTemplateFunc(Templates, param);
        }
    }
}
