/*
 * A modal dialog for entering a user tag name built from an optional category part and an optional
 * name part, each switched on by its own check flag. The constructor wires reactive pipelines over
 * the four inputs (both flags, Category, Name). These pipelines keep at least one part checkable,
 * offer name suggestions filtered from existing tags by the current category, and derive a
 * placeholder. They also flag a composed name that the caller's callback reports as already
 * assigned, and run validation rules for both fields. Accepting is blocked while that flag is set,
 * and GetComposedName yields the final result from the checked parts.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Extensions;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Resources;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs
{
    public partial class EnterUserTagNameDialogViewModel : DialogValidationViewModel
    {
        #region Generated Reactive Fields

        [Reactive]
        public partial bool IsCategoryChecked { get; set; }

        [Reactive]
        public partial bool IsNameChecked { get; set; }

        [Reactive]
        public partial string? Category { get; set; }

        [Reactive]
        public partial string? Name { get; set; }
        #endregion

        private readonly Func<string?, string?> _getComposedNameValidationError;
        private readonly Func<string, bool>? _isAlreadyAssigned;
        private readonly string[] _existingUserTags;
        private readonly bool _isNewNameOnly;
        private readonly ObservableAsPropertyHelper<bool> _isCategoryCheckEnabled;
        private readonly ObservableAsPropertyHelper<bool> _isNameCheckEnabled;
        private readonly ObservableAsPropertyHelper<string[]> _nameSuggestions;
        private readonly ObservableAsPropertyHelper<string> _namePlaceholder;
        private readonly ObservableAsPropertyHelper<bool> _isAlreadyAssignedToButton;

        public bool IsCategoryCheckEnabled => _isCategoryCheckEnabled.Value;

        public bool IsNameCheckEnabled => _isNameCheckEnabled.Value;

        public string[] CategorySuggestions { get; }

        public string[] NameSuggestions => _nameSuggestions.Value;

        public string NamePlaceholder => _namePlaceholder.Value;
        
        public bool IsAlreadyAssignedToButton => _isAlreadyAssignedToButton.Value;

        public EnterUserTagNameDialogViewModel(
            string title,
            string? defaultCategory,
            string? defaultName,
            Func<string?, string?>? getComposedNameValidationError,
            InfrastructureBroker infrastructureBroker,
            AppBroker appBroker,
            string[]? categorySuggestions = null,
            string[]? existingUserTags = null,
            Func<string, bool>? isAlreadyAssigned = null,
            bool isNewNameOnly = false,
            bool? isCategoryChecked = null,
            bool? isNameChecked = null) : base(infrastructureBroker, appBroker)
        {
            // A missing callback becomes one that always returns null, so composed-name validation
            // then never reports an error.
            _getComposedNameValidationError = getComposedNameValidationError ?? (_ => null);
            _isAlreadyAssigned = isAlreadyAssigned;
            _existingUserTags = existingUserTags ?? Array.Empty<string>();
            _isNewNameOnly = isNewNameOnly;

            Title = title;
            // Nulls become empty strings so the defaulted check flags and validation work on
            // non-null text.
            Category = defaultCategory ?? string.Empty;
            Name = defaultName ?? string.Empty;
            
            IsCategoryChecked = isCategoryChecked ?? !string.IsNullOrWhiteSpace(Category);
            // Because || binds tighter than ??, the default is "Name is non-blank or Category is
            // blank". With both defaults blank, Name is checked and Category is not; with Category
            // "Audio" and no name, only Category is checked.
            IsNameChecked = isNameChecked ?? !string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Category);
            CategorySuggestions = categorySuggestions ?? Array.Empty<string>();
            IsModal = true;

            // The Category flag can be toggled only when it is off or Name is on. With Category on
            // and Name off it is locked, so the user cannot clear both flags.
            _isCategoryCheckEnabled = this.WhenAnyValue(
                    vm => vm.IsCategoryChecked,
                    vm => vm.IsNameChecked,
                    (isCategoryChecked, isNameChecked) => !isCategoryChecked || isNameChecked)
                .ToProperty(this, vm => vm.IsCategoryCheckEnabled);

            // Mirror of the rule above: Name is locked while it is the only checked part.
            _isNameCheckEnabled = this.WhenAnyValue(
                    vm => vm.IsCategoryChecked,
                    vm => vm.IsNameChecked,
                    (isCategoryChecked, isNameChecked) => !isNameChecked || isCategoryChecked)
                .ToProperty(this, vm => vm.IsNameCheckEnabled);


            // The combiner ignores its arguments and reads the properties; the inputs only decide
            // when suggestions are recomputed.
            _nameSuggestions = this.WhenAnyValue(vm => vm.IsCategoryChecked, vm => vm.Category, (_, _) => GetNameSuggestions())
                .ToProperty(this, vm => vm.NameSuggestions);

            // This depends on NameSuggestions, so it is declared after that helper exists.
            _namePlaceholder = this.WhenAnyValue(
                    vm => vm.IsNameChecked,
                    vm => vm.NameSuggestions,
                    (isNameChecked, nameSuggestions) => GetNamePlaceholder(isNameChecked, nameSuggestions))
                .ToProperty(this, vm => vm.NamePlaceholder);


            _isAlreadyAssignedToButton = this.WhenAnyValue(
                    vm => vm.IsCategoryChecked,
                    vm => vm.IsNameChecked,
                    vm => vm.Category,
                    vm => vm.Name,
                    (_, _, _, _) => IsComposedNameAssignedToButton())
                .ToProperty(this, vm => vm.IsAlreadyAssignedToButton);

            // Refreshing commands makes the accept command re-evaluate CanAccept whenever the
            // assigned flag changes.
            this.WhenAnyValue(vm => vm.IsAlreadyAssignedToButton)
                .Subscribe(_ => RefreshCommands())
                .DisposeWith(Disposables);

            // The rule watches all four inputs because the Name error depends on both flags and
            // the category. A null or empty message maps to Valid.
            this.ValidationRule(vm => vm.Name,
                    this.WhenAnyValue(
                        o => o.IsCategoryChecked,
                        o => o.IsNameChecked,
                        o => o.Category,
                        o => o.Name,
                        (_, _, _, _) => GetNameValidationError())
                        .Select(errorMessage => string.IsNullOrEmpty(errorMessage)
                            ? ReactiveUI.Validation.States.ValidationState.Valid
                            : new ReactiveUI.Validation.States.ValidationState(false, errorMessage)))
                .DisposeWith(Disposables);

            // Same shape as the Name rule, but it attaches category-side errors to the Category
            // field.
            this.ValidationRule(vm => vm.Category,
                    this.WhenAnyValue(
                        o => o.IsCategoryChecked,
                        o => o.IsNameChecked,
                        o => o.Category,
                        o => o.Name,
                        (_, _, _, _) => GetCategoryValidationError())
                        .Select(errorMessage => string.IsNullOrEmpty(errorMessage)
                            ? ReactiveUI.Validation.States.ValidationState.Valid
                            : new ReactiveUI.Validation.States.ValidationState(false, errorMessage)))
                .DisposeWith(Disposables);
        }

        protected override bool CanAccept()
        {
            return base.CanAccept() && !IsAlreadyAssignedToButton;
        }

        /// <summary>
        /// Unchecked parts are passed as null, so their text is ignored even if the user typed
        /// something.
        /// </summary>
        public string GetComposedName()
        {
            var c = IsCategoryChecked ? Category : null;
            var n = IsNameChecked ? Name : null;
            return UserTagPrefixedName.Compose(c, n);
        }
        
        /// <summary>
        /// Blank when Name is unchecked. Otherwise the hint depends on whether any suggestions
        /// exist for the current category.
        /// </summary>
        private static string GetNamePlaceholder(bool isNameChecked, string[] nameSuggestions)
        {
            if (!isNameChecked)
            {
                return string.Empty;
            }
            
            if (nameSuggestions.Length == 0)
            {
                return "type new";
            }
            
            return "choose or type new";
        }

        /// <summary>
        /// Returns no suggestions in new-name-only mode. An unchecked category compares as empty,
        /// so it matches tags that have no category part. Matching, de-duplication and ordering all
        /// ignore case, so "Mix" and "mix" under the same category yield one entry. Empty names and
        /// names containing '&gt;' are dropped.
        /// </summary>
        private string[] GetNameSuggestions()
        {
            if (_isNewNameOnly)
            {
                return Array.Empty<string>();
            }
            
            var category = IsCategoryChecked
                ? Category?.Trim() ?? string.Empty
                : string.Empty;
            return _existingUserTags
                .Select(SplitFullName)
                .Where(parts =>
                    string.Equals(parts.category, category, StringComparison.CurrentCultureIgnoreCase)
                    && !string.IsNullOrEmpty(parts.name)
                    && !parts.name.Contains('>'))
                .Select(parts => parts.name)
                .Distinct(StringComparer.CurrentCultureIgnoreCase)
                .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
        }

        private static (string category, string name) SplitFullName(string fullName)
        {
            // A tag that cannot be split is treated as a bare name with an empty category, so it
            // shows up only when the category is unchecked.
            if (!UserTagPrefixedName.TryGetCategoryAndOptionalName(fullName, out var category, out var name))
            {
                return (string.Empty, fullName);
            }

            return (category, name);
        }
        /// <summary>
        /// Reports false when no callback was given or the composed name is blank, so blank input
        /// never blocks accepting on this ground.
        /// </summary>
        private bool IsComposedNameAssignedToButton()
        {
            if (_isAlreadyAssigned == null)
            {
                return false;
            }

            var composedName = GetComposedName();
            return !string.IsNullOrWhiteSpace(composedName)
                   && _isAlreadyAssigned(composedName);
        }
        /// <summary>
        /// Reports nothing while Category is unchecked, and the field's own errors come first. The
        /// composed-name check runs here only when Name is unchecked, because then Category alone
        /// forms the tag. When Name is checked, the Name rule reports it instead, so the error
        /// appears once.
        /// </summary>
        private string? GetCategoryValidationError()
        {
            if (!IsCategoryChecked)
            {
                return null;
            }

            var categoryError = GetOwnCategoryValidationError();
            if (categoryError != null)
            {
                return categoryError;
            }

            return IsNameChecked
                ? null
                : _getComposedNameValidationError(GetComposedName());

        }
        /// <summary>
        /// The "no field selected" case is reported on Name. The composed-name check is skipped
        /// when the category has its own error, so only the Category field shows a message then.
        /// </summary>
        private string? GetNameValidationError()
        {
            if (!IsCategoryChecked && !IsNameChecked)
            {
                return "Select at least one field";
            }

            if (!IsNameChecked)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                return "Required";
            }

            if (Name.Contains('>'))
            {
                return IsCategoryChecked
                    ? "Name cannot contain '>' when Category is set"
                    : "Name cannot contain '>'";
            }

            return IsCategoryChecked && GetOwnCategoryValidationError() != null
                ? null
                : _getComposedNameValidationError(GetComposedName());
        }

        /// <summary>
        /// Checks the category text regardless of the check flag; callers test IsCategoryChecked
        /// first.
        /// </summary>
        private string? GetOwnCategoryValidationError()
        {
            if (string.IsNullOrWhiteSpace(Category))
            {
                return "Required";
            }

            if (Category.Contains('>'))
            {
                return "Category cannot contain '>'";
            }

            return null;
        }
    }
}
