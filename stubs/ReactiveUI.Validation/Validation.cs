// Stand-in for ReactiveUI.Validation (not served here), written from the Editor view models' callers:
// rules that watch a view model property (or any observable) and publish a valid/invalid state with a
// message, a context that gathers the rules of one view model, and a formatter for the messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DynamicData;
using ReactiveUI.Validation.Abstractions;
using ReactiveUI.Validation.Collections;
using ReactiveUI.Validation.Components.Abstractions;
using ReactiveUI.Validation.Contexts;
using ReactiveUI.Validation.Helpers;
using ReactiveUI.Validation.States;

namespace ReactiveUI.Validation.Collections
{
    /// <summary>The messages of a validation state.</summary>
    public interface IValidationText : IEnumerable<string>
    {
        int Count { get; }
        string ToSingleLine(string? separator = null);
    }

    public sealed class ValidationText : IValidationText
    {
        public static readonly IValidationText None = new ValidationText(Array.Empty<string>());
        private readonly string[] _texts;

        public ValidationText(params string[] texts) => _texts = texts.Where(t => !string.IsNullOrEmpty(t)).ToArray();

        public int Count => _texts.Length;
        public string ToSingleLine(string? separator = null) => string.Join(separator ?? " ", _texts);
        public IEnumerator<string> GetEnumerator() => ((IEnumerable<string>)_texts).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace ReactiveUI.Validation.States
{
    public interface IValidationState
    {
        IValidationText Text { get; }
        bool IsValid { get; }
    }

    public class ValidationState : IValidationState
    {
        public static readonly IValidationState Valid = new ValidationState(true, ValidationText.None);

        public ValidationState(bool isValid, string text) : this(isValid, new ValidationText(text)) { }

        public ValidationState(bool isValid, IValidationText text)
        {
            IsValid = isValid;
            Text = text;
        }

        public IValidationText Text { get; }
        public bool IsValid { get; }
    }
}

namespace ReactiveUI.Validation.Components.Abstractions
{
    public interface IValidationComponent
    {
        IValidationText? Text { get; }
        bool IsValid { get; }
        IObservable<IValidationState> ValidationStatusChange { get; }
    }

    /// <summary>A validation bound to named properties of the view model.</summary>
    public interface IPropertyValidationComponent : IValidationComponent
    {
        IEnumerable<string> Properties { get; }
        bool ContainsPropertyName(string propertyName, bool exclusively = false);
    }
}

namespace ReactiveUI.Validation.Abstractions
{
    public interface IValidatableViewModel
    {
        IValidationContext ValidationContext { get; }
    }
}

namespace ReactiveUI.Validation.Contexts
{
    public interface IValidationContext : IValidationComponent, IDisposable
    {
        IObservableList<IValidationComponent> Validations { get; }
        IObservable<bool> Valid { get; }
        void Add(IValidationComponent validation);
        void Remove(IValidationComponent validation);
        bool GetIsValid();
    }

    /// <summary>Gathers the validations of one view model; valid while all of them are.</summary>
    public class ValidationContext : IValidationContext
    {
        private readonly SourceList<IValidationComponent> _validations = new();
        private readonly BehaviorSubject<IValidationState> _state = new(ValidationState.Valid);
        private readonly IDisposable _subscription;

        public ValidationContext(IScheduler? scheduler = null)
        {
            var changes = _validations.Connect()
                .ToCollection()
                .Select(components => components.Count == 0
                    ? Observable.Return(0)
                    : components.Select(c => c.ValidationStatusChange).Merge().Select(_ => 0).StartWith(0))
                .Switch()
                .Select(_ => Compute());
            if (scheduler != null)
            {
                changes = changes.ObserveOn(scheduler);
            }
            _subscription = changes.Subscribe(_state);
        }

        public IObservableList<IValidationComponent> Validations => _validations;
        public IObservable<bool> Valid => _state.Select(s => s.IsValid).DistinctUntilChanged();
        public IObservable<IValidationState> ValidationStatusChange => _state;
        public IValidationText? Text => _state.Value.Text;
        public bool IsValid => _state.Value.IsValid;

        public void Add(IValidationComponent validation) => _validations.Add(validation);
        public void Remove(IValidationComponent validation) => _validations.Remove(validation);
        public bool GetIsValid() => _validations.Items.All(v => v.IsValid);

        private IValidationState Compute()
        {
            var invalid = _validations.Items.Where(v => !v.IsValid).ToList();
            return invalid.Count == 0
                ? ValidationState.Valid
                : new ValidationState(false, new ValidationText(invalid.SelectMany(v => v.Text ?? ValidationText.None).ToArray()));
        }

        public void Dispose()
        {
            _subscription.Dispose();
            _validations.Dispose();
            _state.Dispose();
        }
    }
}

namespace ReactiveUI.Validation.Formatters.Abstractions
{
    public interface IValidationTextFormatter<out TOut>
    {
        TOut Format(IValidationText validationText);
    }
}

namespace ReactiveUI.Validation.Formatters
{
    using ReactiveUI.Validation.Formatters.Abstractions;

    /// <summary>All messages on one line.</summary>
    public class SingleLineFormatter(string? separator = null) : IValidationTextFormatter<string>
    {
        public static SingleLineFormatter Default { get; } = new();

        public string Format(IValidationText validationText) => validationText?.ToSingleLine(separator) ?? string.Empty;
    }
}

namespace ReactiveUI.Validation.Components
{
    /// <summary>A rule: an observable of states, optionally bound to properties of the view model.</summary>
    public sealed class ObservableValidation : IPropertyValidationComponent, IDisposable
    {
        private readonly string[] _properties;
        private readonly BehaviorSubject<IValidationState> _state = new(ValidationState.Valid);
        private readonly IDisposable _subscription;

        public ObservableValidation(IObservable<IValidationState> states, params string[] properties)
        {
            _properties = properties;
            _subscription = states.Subscribe(_state.OnNext);
        }

        public IEnumerable<string> Properties => _properties;
        public IValidationText? Text => _state.Value.Text;
        public bool IsValid => _state.Value.IsValid;
        public IObservable<IValidationState> ValidationStatusChange => _state;

        public bool ContainsPropertyName(string propertyName, bool exclusively = false) =>
            exclusively ? _properties.Length == 1 && _properties[0] == propertyName : _properties.Contains(propertyName);

        public void Dispose()
        {
            _subscription.Dispose();
            _state.Dispose();
        }
    }
}

namespace ReactiveUI.Validation.Helpers
{
    /// <summary>Handle of a rule added to a context; disposing it removes the rule.</summary>
    public sealed class ValidationHelper : IDisposable
    {
        private readonly IValidationComponent _validation;
        private readonly IDisposable _cleanup;

        public ValidationHelper(IValidationComponent validation, IDisposable cleanup)
        {
            _validation = validation;
            _cleanup = cleanup;
        }

        public bool IsValid => _validation.IsValid;
        public IValidationText? Message => _validation.Text;
        public IObservable<IValidationState> ValidationChanged => _validation.ValidationStatusChange;

        public void Dispose() => _cleanup.Dispose();
    }
}

namespace ReactiveUI.Validation.Extensions
{
    using ReactiveUI.Validation.Components;

    public static class ValidatableViewModelExtensions
    {
        public static ValidationHelper ValidationRule<TViewModel, TViewModelProp>(
            this TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProp>> viewModelProperty,
            Func<TViewModelProp, bool> isPropertyValid,
            string message)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            viewModel.ValidationRule(viewModelProperty,
                viewModel.WhenAnyValue(viewModelProperty).Select(v => isPropertyValid(v)
                    ? ValidationState.Valid
                    : new ValidationState(false, message)));

        public static ValidationHelper ValidationRule<TViewModel, TViewModelProp>(
            this TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProp>> viewModelProperty,
            IObservable<IValidationState> validationObservable)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            Add(viewModel, new ObservableValidation(validationObservable, PropertyPath(viewModelProperty)));

        public static ValidationHelper ValidationRule<TViewModel, TViewModelProp, TValue>(
            this TViewModel viewModel,
            Expression<Func<TViewModel, TViewModelProp>> viewModelProperty,
            IObservable<TValue> viewModelObservable,
            Func<TValue, bool> isValidFunc,
            Func<TValue, string> messageFunc)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            viewModel.ValidationRule(viewModelProperty,
                viewModelObservable.Select(v => isValidFunc(v)
                    ? ValidationState.Valid
                    : new ValidationState(false, messageFunc(v))));

        public static ValidationHelper ValidationRule<TViewModel>(
            this TViewModel viewModel,
            IObservable<bool> validationObservable,
            string message)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            Add(viewModel, new ObservableValidation(validationObservable.Select(valid => valid
                ? ValidationState.Valid
                : new ValidationState(false, message))));

        /// <summary>Valid or not, now and on every change.</summary>
        public static IObservable<bool> IsValid<TViewModel>(this TViewModel viewModel)
            where TViewModel : IReactiveObject, IValidatableViewModel =>
            viewModel.ValidationContext.Valid;

        private static ValidationHelper Add<TViewModel>(TViewModel viewModel, ObservableValidation validation)
            where TViewModel : IValidatableViewModel
        {
            viewModel.ValidationContext.Add(validation);
            return new ValidationHelper(validation, Disposable.Create(() =>
            {
                viewModel.ValidationContext.Remove(validation);
                validation.Dispose();
            }));
        }

        private static string PropertyPath(LambdaExpression expression)
        {
            var names = new List<string>();
            var member = expression.Body as MemberExpression;
            while (member != null)
            {
                names.Insert(0, member.Member.Name);
                member = member.Expression as MemberExpression;
            }
            return string.Join(".", names);
        }
    }
}
