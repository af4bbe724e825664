/*
 * Factory methods that each create a new value converter for the source edits panel, plus the
 * panel's row data template. Most return a converter with default settings. Two factories preset
 * true and false outputs, so bound flags become font styles or label text. The message brush
 * factory is an instance method because it reads brushes from this control's resource lookup.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Media;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.ValueConverters;

namespace Pelberia.Editor.View.Panels
{
	public partial class SourceEditsPanel : EditsPanelBase<SourceEditRowViewModel>
	{
		private static DateToLocalStringConverter CreateDateToLocalStringConverter()
		{
			return new DateToLocalStringConverter();
		}

		private static BoolToFontStyleConverter CreateBoolToFontStyleConverter()
		{
			// A true binding value renders the text italic; false keeps the normal style.
			return new BoolToFontStyleConverter
			{
				FalseValue = FontStyle.Normal,
				TrueValue = FontStyle.Italic
			};
		}

		private static StringToDynamicResourceConverter CreateStringToDynamicResourceConverter()
		{
			return new StringToDynamicResourceConverter();
		}

		private static ValueNotNullToBoolConverter CreateValueNotNullToBoolConverter()
		{
			return new ValueNotNullToBoolConverter();
		}

		private static NotMatchingObjectToBoolConverter CreateNotMatchingObjectToBoolConverter()
		{
			return new NotMatchingObjectToBoolConverter();
		}

		private static NullableIntToDoubleConverter CreateNullableIntToDoubleConverter()
		{
			return new NullableIntToDoubleConverter();
		}

		private static ShareStatusToShareStatusInfoConverter CreateShareStatusToShareStatusInfoConverter()
		{
			return new ShareStatusToShareStatusInfoConverter();
		}

		private static EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter CreateOfflineAvailabilityStatusInfoConverter()
		{
			return new EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter();
		}

		/// <summary>
		/// An unread state (true) maps to the UnreadMessage brush and false maps to HasMessage; a
		/// key that does not resolve to an IBrush leaves that side null through the as cast.
		/// </summary>
		private BoolToValueConverter<IBrush> CreateMessageBrushConverter()
		{
			return new BoolToValueConverter<IBrush>
			{
				FalseValue = this.FindResource("HasMessage") as IBrush,
				TrueValue = this.FindResource("UnreadMessage") as IBrush
			};
		}

		/// <summary>
		/// The labels are fixed English strings, not looked up from resources.
		/// </summary>
		private static BoolToValueConverter<string> CreateMessageTextConverter()
		{
			return new BoolToValueConverter<string>
			{
				FalseValue = "Has messages",
				TrueValue = "Has unread messages"
			};
		}

		private IDataTemplate CreateRowTemplate()
		{
			// Every row's name cell is built by BuildSourceNameCell in the row's own name scope.
			return new FuncDataTemplate<SourceEditRowViewModel>((_, scope) => BuildSourceNameCell(scope));
		}
	}
}
