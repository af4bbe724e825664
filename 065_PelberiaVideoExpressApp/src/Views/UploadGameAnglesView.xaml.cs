/*
 * Supplies an Avalonia user control bound to UploadGameAnglesViewModel, which loads its XAML
 * layout when constructed, along with static value converters that its markup can bind to. The
 * converters turn raw video and data file models into a new-file flag and upload progress text, a
 * validation state into a status icon, and an angle number into a label.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Pelberia.VideoExpress.Core.Resources;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.App.Views
{
    public class UploadGameAnglesView : ReactiveUserControl<UploadGameAnglesViewModel>
    {
        /// <summary>
        /// A file counts as new while its UploadFileID is still 0.
        /// </summary>
        public static IValueConverter IsNewFileConverter { get; } = new FuncValueConverter<GameRawVideoFileModel, bool>((file) => file.UploadFileID == 0);


        /// <summary>
        /// A nonzero ID shows the completed status or the progress. For example, ULProgress 40
        /// gives "40 %". An ID of 0 gives empty text.
        /// </summary>
        public static IValueConverter UploadProgressConverter { get; } = new FuncValueConverter<GameRawVideoFileModel, string>((file) => file.UploadFileID != 0 ? file.IsULComplete ? Master.Status_Complete : $"{file.ULProgress} %" : string.Empty);
        public static IValueConverter IsNewDataFileConverter { get; } = new FuncValueConverter<GameDataFileModel, bool>((file) => file.UploadFileID == 0);

        public static IValueConverter UploadDataFileProgressConverter { get; } = new FuncValueConverter<GameDataFileModel, string>((file) => file.UploadFileID != 0 ? file.IsULComplete ? Master.Status_Complete : $"{file.ULProgress} %" : string.Empty);

        public UploadGameAnglesView()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// null maps to Warning, true to GreenTick and false to Error. The chosen name is put into
        /// an embedded resource path, and each conversion builds a new Bitmap.
        /// </summary>
        public static IValueConverter ValidationStatusIconConverter { get; } = new FuncValueConverter<bool?, Bitmap>((value) =>
        {
            var imageName = value switch
            {
                null => "Warning",
                true => "GreenTick",
                _ => "Error"
            };

            return new Bitmap(typeof(UploadGameAnglesView).Assembly.GetManifestResourceStream($"Pelberia.VideoExpress.App.Resources.Images.{imageName}.png"));
        });

        /// <summary>
        /// For example, 2 becomes the CameraAngle resource text followed by " 2".
        /// </summary>
        public static IValueConverter AngleOrderTextConverter { get; } = new FuncValueConverter<int, string>(value => $"{Master.CameraAngle} {value}");
    }
}
