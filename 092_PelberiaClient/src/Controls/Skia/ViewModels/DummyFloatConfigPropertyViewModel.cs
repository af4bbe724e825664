/*
 * Specializes ConfigPropertyViewModel for nullable float values, adding only an empty constructor.
 */
namespace Pelberia.Client.Controls.Skia.ViewModels
{
    public class DummyFloatConfigPropertyViewModel : ConfigPropertyViewModel<float?>
    {
        public DummyFloatConfigPropertyViewModel()
        {
        }
    }
}
