/*
 * An abstract data template that leaves the choice of template to subclasses through
 * FindDataTemplate. It holds a Templates list filled from XAML content and an optional default
 * template. Build tries the subclass choice first, then DefaultDataTemplate, then
 * FuncDataTemplate.Default, so it always has a template to build with. Match filters data by
 * DataType, and both properties are direct properties so bindings and change notifications work on
 * them.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using System;
using System.Reflection;

namespace Avalonia.Markup.Xaml.Templates
{
    public abstract class DataTemplateSelectorBase : AvaloniaObject, IDataTemplate
    {
        public static readonly DirectProperty<DataTemplateSelectorBase, IDataTemplate?> DefaultDataTemplateProperty =
           AvaloniaProperty.RegisterDirect<DataTemplateSelectorBase, IDataTemplate?>(
               nameof(DefaultDataTemplate),
               c => c.DefaultDataTemplate,
               (c, v) => c.DefaultDataTemplate = v);

        public static readonly DirectProperty<DataTemplateSelectorBase, DataTemplateSelectorItems?> TemplatesProperty =
           AvaloniaProperty.RegisterDirect<DataTemplateSelectorBase, DataTemplateSelectorItems?>(
               nameof(Templates),
               c => c.Templates,
               (c, v) => c.Templates = v);

        IDataTemplate? _defaultDataTemplate;
        DataTemplateSelectorItems? _templates;

        public DataTemplateSelectorBase()
        {
            // The list is created up front so that XAML child elements, routed here by the Content
            // attribute, have a list to be added to.
            Templates = new DataTemplateSelectorItems();
        }

        public Type? DataType { get; set; }

        public IDataTemplate? DefaultDataTemplate
        {
            get { return _defaultDataTemplate; }
            set { SetAndRaise(DefaultDataTemplateProperty, ref _defaultDataTemplate, value); }
        }

        [Avalonia.Metadata.Content]
        public DataTemplateSelectorItems? Templates
        {
            get { return _templates; }
            set { SetAndRaise(TemplatesProperty, ref _templates, value); }
        }

        public bool SupportsRecycling => false;

        protected abstract IDataTemplate? FindDataTemplate(object? param);

        public virtual Control? Build(object? param)
        {
            IDataTemplate? dataTemplate = FindDataTemplate(param) ?? DefaultDataTemplate ?? FuncDataTemplate.Default;
            return dataTemplate.Build(param);
        }

        public virtual bool Match(object? data)
        {
            if (DataType == null)
            {
                return true;
            }

            if (data == null)
            {
                return false;
            }

            // Example: with DataType set to Control, a Button instance matches and a string does
            // not. A null DataType has already matched everything, including null data.
            return DataType.GetTypeInfo().IsAssignableFrom(data.GetType().GetTypeInfo());
        }
    }
}
