/*
 * Immutable pairing of a button caption with a nullable bool value, both fixed when constructed.
 */
namespace Pelberia.Common;

public class CustomMessageBoxButton
{
	public CustomMessageBoxButton(
        string caption,
        bool? value)
	{
		Caption = caption;

		Value = value;
	}

	public string Caption { get; }

	public bool? Value { get; }
}
