/*
 * Bridges a ReactiveUI.Validation context to per-property error reporting. It watches every
 * validation component in the context, pushes the context's overall validity to hasErrorsSetter
 * and calls errorRaiser with the affected property names. GetErrors returns the formatted messages
 * of the failing property validations. The subscription and the context are owned here and
 * released by Dispose.
 */
namespace Pelberia.Editor.ViewModel.Utilities
{
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Linq;
   using System.Reactive;
   using System.Reactive.Concurrency;
   using System.Reactive.Linq;

   using DynamicData;

   using global::ReactiveUI.Validation.Abstractions;
   using global::ReactiveUI.Validation.Collections;
   using global::ReactiveUI.Validation.Components.Abstractions;
   using global::ReactiveUI.Validation.Contexts;
   using global::ReactiveUI.Validation.Formatters;
   using global::ReactiveUI.Validation.Formatters.Abstractions;
   using global::ReactiveUI.Validation.States;

   using Splat;

   public sealed class ValidationContextManager : IValidatableViewModel, IDisposable
   {
      /// <summary>
      /// Grows with every property name ever reported and is never cleared, so a property whose
      /// validation was removed still gets a notification on later context-wide updates.
      /// </summary>
      private readonly HashSet<string> _mentionedPropertyNames;
      private readonly IValidationTextFormatter<string> _formatter;
      private readonly Action<bool> _hasErrorsSetter;
      private readonly Action<string> _errorRaiser;
      private readonly IDisposable _subscription;

      public ValidationContextManager(
         Action<bool> hasErrorsSetter,
         Action<string> errorRaiser,
         IScheduler? scheduler = null,
         IValidationTextFormatter<string>? formatter = null)
      {
         _mentionedPropertyNames = new HashSet<string>();
         _hasErrorsSetter = hasErrorsSetter;
         _errorRaiser = errorRaiser;
         // The formatter falls back from the argument to one registered with Splat, and then to
         // SingleLineFormatter.Default.
         _formatter = formatter ?? Locator.Current.GetService<IValidationTextFormatter<string>>() ?? SingleLineFormatter.Default;
         ValidationContext = new ValidationContext(scheduler);
         // Each time the collection of validations changes, Switch drops the previous merged
         // stream and subscribes to the new components. StartWith emits the context itself first,
         // so every collection change reaches the non-property branch of OnValidationStatusChange
         // and re-raises all previously mentioned properties.
         _subscription = ValidationContext.Validations.Connect()
                                          .ToCollection()
                                          .Select(components => components
                                                                   .Select(component => component.ValidationStatusChange.Select(_ => component))
                                                                   .Merge()
                                                                   .StartWith(ValidationContext))
                                          .Switch()
                                          .Subscribe(OnValidationStatusChange);
      }

      public IValidationContext ValidationContext { get; }

      public IEnumerable GetErrors(string? propertyName)
      {
         // A null or empty name returns messages for all invalid property validations, and a
         // missing text is formatted as ValidationText.None. Components that are not property
         // validations never contribute messages, though they still affect hasErrorsSetter.
         if (propertyName != null && !string.IsNullOrEmpty(propertyName))
         {
            return SelectInvalidPropertyValidations()
                  .Where(validation => validation.ContainsPropertyName(propertyName))
                  .Select(state => _formatter.Format(state.Text ?? ValidationText.None))
                  .ToArray();
         }

         return SelectInvalidPropertyValidations()
                .Select(state => _formatter.Format(state.Text ?? ValidationText.None))
                .ToArray();
      }

      private void RaiseErrorsChanged(string propertyName = "")
      {
         _errorRaiser(propertyName);
      }

      private IEnumerable<IPropertyValidationComponent> SelectInvalidPropertyValidations()
      {
         return ValidationContext.Validations.Items.OfType<IPropertyValidationComponent>().Where(validation => validation.IsValid == false);
      }

      private void OnValidationStatusChange(IValidationComponent component)
      {
         // Overall validity is recomputed from the whole context on every event, not only from the
         // component that changed.
         _hasErrorsSetter(!ValidationContext.GetIsValid());
         if (component is IPropertyValidationComponent propertyValidationComponent)
         {
            foreach (var propertyName in propertyValidationComponent.Properties)
            {
               RaiseErrorsChanged(propertyName);
               _mentionedPropertyNames.Add(propertyName);
            }
         }
         else
         {
            foreach (var propertyName in _mentionedPropertyNames)
            {
               RaiseErrorsChanged(propertyName);
            }
         }
      }

      public void Dispose()
      {
         _subscription?.Dispose();
         ValidationContext?.Dispose();
      }
   }
}
