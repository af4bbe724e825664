using Pelberia.Client.Skia.Services;

namespace Pelberia.Client.Controls.Timeline
{
    /// <summary>
    /// Band that is used to render rows/slots per columns/devices
    /// It renders <see cref="MatrixRowView"/> for each row/location to be rendered
    /// </summary>
    internal class MatrixContentBand : ContentBand
    {
        public MatrixContentBand(BaseTimelineViewModel dataContext, INativeHost host, SelectionManager selectionManager) : base(dataContext, host, selectionManager)
        {
        }

        /// <summary>
        /// Each row gets a matrix row view built over the band's data context and native host.
        /// </summary>
        protected override RowView GetRowView(RowViewModel rowViewModel)
        {
            return new MatrixRowView(DataContext, rowViewModel, NativeHost);
        }
    }
}
