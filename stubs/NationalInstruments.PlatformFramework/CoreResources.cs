// Stand-in for the host application's platform resources: platform images, platform visuals, nine-grid images, pack URIs of a package's resources and the file browse dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace NationalInstruments
{
    public static class ResourceHelpers
    {
        public static Uri MakeResourceUri(Type type, string path)
        {
            return new Uri("pack://application:,,,/" + type.Assembly.GetName().Name + ";component/" + path, UriKind.Absolute);
        }
    }
}

namespace NationalInstruments.Core
{
    public sealed class PlatformImage
    {
        public PlatformImage(ImageSource imageSource)
        {
            ImageSource = imageSource;
        }

        public ImageSource ImageSource { get; }

        public static implicit operator PlatformImage(ImageSource imageSource)
        {
            return imageSource == null ? null : new PlatformImage(imageSource);
        }
    }

    public sealed class PlatformVisual
    {
        public PlatformVisual(FrameworkElement element)
        {
            Element = element;
        }

        public FrameworkElement Element { get; }
    }

    public sealed class NineGridData
    {
        private NineGridData(Uri source)
        {
            Source = source;
        }

        public Uri Source { get; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public static NineGridData FromUri(Uri source)
        {
            return source == null ? null : new NineGridData(source);
        }
    }
}

namespace NationalInstruments.Core.IO
{
    public static class DialogUtilities
    {
        public static string BrowseForFile(string title, string initialDirectory, IDictionary<string, string> filters, string defaultExtension)
        {
            var dialog = new OpenFileDialog
            {
                Title = title,
                InitialDirectory = initialDirectory ?? string.Empty,
                Filter = string.Join("|", filters.Select(filter => filter.Key + "|" + filter.Value)),
                DefaultExt = defaultExtension
            };

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
