using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
	/// <summary>
	/// Изгледът за панела-филтър за типа на хвърлянето от Филдер.
	/// Показва бутон за нулиране, заглавие, по един CheckBox за всяка стойност
	/// заедно с броя ѝ и бутони Apply/Cancel.
	/// </summary>
	public sealed partial class FielderThrowTypeFilterView : Pelberia.Views.NavigationViewBase<FielderThrowTypeDataFilterViewModel>
	{
		private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

		/// <summary>
		/// Конструктор на изгледа.
		/// Зарежда XAML описанието.
		/// </summary>
		public FielderThrowTypeFilterView()
		{
			// Any code added here that touches the controls must come after this call, because it
			// creates the checkbox list, buttons and bindings from the XAML.
			this.InitializeComponent();
		}

		/// <summary>
		/// Преводач от стойността на филтъра към показваното ѝ име.
		/// </summary>
		public static IValueConverter FielderThrowTypeName { get; }
	}
}
