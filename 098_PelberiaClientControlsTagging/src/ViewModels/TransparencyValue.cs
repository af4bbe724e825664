/*
 * Immutable pair of a transparency number and its display text.
 */
namespace Pelberia.Client.Controls.Tagging.ViewModels
{
    public class TransparencyValue
    {
        /// <summary>
        /// The default text is the value as a whole percentage: 0.25 gives "25%" and 0.333 gives
        /// "33%".
        /// </summary>
        public TransparencyValue(double transparency) : this(transparency, $"{transparency * 100:0}%")
        {
        }

        public TransparencyValue(double transparency, string displayValue)
        {
            Transparency = transparency;
            DisplayValue = displayValue;
        }

        public double Transparency { get; }
        public string DisplayValue { get; }
    }
}
