/*
 * A markup extension that supplies XAML with an object of a given Type. The object comes from the
 * Splat service locator, or is constructed by reflection when nothing is registered. The first
 * ProvideValue result is cached in _value, so every later call on the same extension instance
 * returns that same object. A disposable result is disposed once its target control leaves the
 * logical tree, unless DisposeOnDetach is false. An object implementing IInitializeAsync starts
 * initializing without being awaited, and any failure is wrapped, together with the requested
 * type, in InstanceExtensionException.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Reactive;
using Splat;
using Pelberia.Common;
using System;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace Avalonia.Markup.Xaml.MarkupExtensions
{
    public class InstanceExtension : MarkupExtension
    {
        private object? _value;

        public bool DisposeOnDetach { get; set; } = true;

        public InstanceExtension()
        {
        }

        public InstanceExtension(Type type)
        {
            Type = type;
        }

        public Type? Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                return _value ?? (_value = CreateValue(serviceProvider));
            }
            catch (Exception ex)
            {
                throw new InstanceExtensionException(Type!, ex);
            }
        }

        private object CreateValue(IServiceProvider serviceProvider)
        {
            var type = Type!;

            var result = GetValue(type);
            // This assumes the service provider also implements ITypeDescriptorContext; if it does
            // not, the cast throws and the error surfaces as InstanceExtensionException.
            var target = (IProvideValueTarget)((ITypeDescriptorContext)serviceProvider).GetService(typeof(IProvideValueTarget));

            if (DisposeOnDetach && result is IDisposable && target.TargetObject is Control targetObject)
            {
                IObservable<EventPattern<object>> detachedFromLogicalTree =
                    Observable.FromEventPattern(targetObject, nameof(Control.DetachedFromLogicalTree));

                detachedFromLogicalTree
                    .Take(1)
                    .Subscribe(_ => (result as IDisposable)?.Dispose());
            }
            return result;
        }

        private object GetValue(Type type)
        {
            // nonPublic: true lets a type whose parameterless constructor is not public still be
            // created.
            var result = Locator.Current.GetService(type) ?? Activator.CreateInstance(type, nonPublic: true)!;

            if (result is IInitializeAsync asyncInitializer && !asyncInitializer.IsInitialized)
            {
                InitAsync(asyncInitializer);
            }
            return result;
        }

        /// <summary>
        /// The caller receives the object before InitializeAsync completes.
        /// </summary>
        private async void InitAsync(IInitializeAsync asyncInitializer)
        {
            await asyncInitializer.InitializeAsync();
        }
    }

    public class InstanceExtensionException : Exception
    {
        public InstanceExtensionException(Type type, Exception innerException)
            : base($"InstanceExtension failed! type = {type}, {innerException.Message}", innerException)
        {

        }
    }
}
