using NationalInstruments;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Resources
{
    /// <summary>
    /// Provides access to all of the images defined in this package.
    /// </summary>
    public class Images
    {
        #region Constants

        /// <summary>
        /// The 32x32 image that represents a one channel sweep.
        /// </summary>
        public const string oneChSweep_32x32Source = "resources/images/onechsweep_32x32.png";

        /// <summary>
        /// The 16x16 image that represents a shield on the PXI backplane.
        /// </summary>
        public const string shield_16x16Source = "resources/images/shield_16x16.png";

        /// <summary>
        /// The 16x16 image that represents a monitored channel.
        /// </summary>
        public const string smu_16x16Source = "resources/images/smu_16x16.png";

        /// <summary>
        /// The 32x32 image that represents a monitored channel.
        /// </summary>
        public const string smu_32x32Source = "resources/images/smu_32x32.png";

        /// <summary>
        /// The 32x32 image that represents the source and sample mode.
        /// </summary>
        public const string sourceAndSample_32x32Source = "resources/images/sourceandsample_32x32.png";

        /// <summary>
        /// The 32x32 image that represents a two channel sweep.
        /// </summary>
        public const string twoChSweep_32x32Source = "resources/images/twochsweep_32x32.png";

        /// <summary>
        /// The 32x32 image that represents waveform mode.
        /// </summary>
        public const string waveform_32x32Source = "resources/images/waveform_32x32.png";

        /// <summary>
        /// The 32x32 image that a process dialog shows before its step runs.
        /// </summary>
        public const string processDialogInitial_32x32Source = "resources/images/processdialoginitial_32x32.png";

        /// <summary>
        /// The 32x32 image that a process dialog shows when its step succeeded.
        /// </summary>
        public const string processDialogSuccess_32x32Source = "resources/images/processdialogsuccess_32x32.png";

        /// <summary>
        /// The 32x32 image that a process dialog shows when its step failed.
        /// </summary>
        public const string processDialogFailure_32x32Source = "resources/images/processdialogfailure_32x32.png";
        #endregion

        #region Constructors

        /// <summary>
        /// Private so the class is used only through its static members; it holds no state of its
        /// own.
        /// </summary>
        private Images()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads a packaged image by its relative path and returns it frozen, or null when the
        /// resource stream cannot be opened because of an IOException.
        /// </summary>
        public static BitmapImage GetResource(string name)
        {
            StreamResourceInfo streamResourceInfo;
            try
            {
                // The URI is built relative to this assembly through typeof(Images), so the paths
                // in the constants must match the resource layout of this package.
                streamResourceInfo = Application.GetResourceStream(ResourceHelpers.MakeResourceUri(typeof(Images), name));
            }
            catch (IOException)
            {
                // A missing image yields null instead of an exception, so every caller of the
                // properties below must tolerate a null image.
                return null;
            }
            BitmapImage retval = new BitmapImage();
            retval.BeginInit();
            retval.StreamSource = streamResourceInfo.Stream;
            retval.EndInit();
            // Freezing makes the bitmap read-only and lets it be shared across threads; it must
            // come after EndInit, once decoding is done.
            retval.Freeze();
            return retval;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The 32x32 image that represents a one channel sweep.
        /// </summary>
        public static BitmapImage oneChSweep_32x32
        {
            // Each read loads and decodes a new bitmap with nothing cached, so callers that need
            // the image repeatedly should keep their own reference.
            get
            {
                return GetResource(oneChSweep_32x32Source);
            }
        }

        /// <summary>
        /// The 16x16 image that represents a shield on the PXI backplane.
        /// </summary>
        public static BitmapImage shield_16x16
        {
            get
            {
                return GetResource(shield_16x16Source);
            }
        }

        /// <summary>
        /// The 16x16 image that represents a monitored channel.
        /// </summary>
        public static BitmapImage smu_16x16
        {
            get
            {
                return GetResource(smu_16x16Source);
            }
        }

        /// <summary>
        /// The 32x32 image that represents a monitored channel.
        /// </summary>
        public static BitmapImage smu_32x32
        {
            get
            {
                return GetResource(smu_32x32Source);
            }
        }

        /// <summary>
        /// The 32x32 image that represents the source and sample mode.
        /// </summary>
        public static BitmapImage sourceAndSample_32x32
        {
            get
            {
                return GetResource(sourceAndSample_32x32Source);
            }
        }

        /// <summary>
        /// The 32x32 image that represents a two channel sweep.
        /// </summary>
        public static BitmapImage twoChSweep_32x32
        {
            get
            {
                return GetResource(twoChSweep_32x32Source);
            }
        }

        /// <summary>
        /// The 32x32 image that represents waveform mode.
        /// </summary>
        public static BitmapImage waveform_32x32
        {
            get
            {
                return GetResource(waveform_32x32Source);
            }
        }

        /// <summary>
        /// The image that a process dialog shows before its step runs.
        /// </summary>
        public static BitmapImage ProcessDialogInitial
        {
            get
            {
                return GetResource(processDialogInitial_32x32Source);
            }
        }

        /// <summary>
        /// The image that a process dialog shows when its step succeeded.
        /// </summary>
        public static BitmapImage ProcessDialogSuccess
        {
            get
            {
                return GetResource(processDialogSuccess_32x32Source);
            }
        }

        /// <summary>
        /// The image that a process dialog shows when its step failed.
        /// </summary>
        public static BitmapImage ProcessDialogFailure
        {
            get
            {
                return GetResource(processDialogFailure_32x32Source);
            }
        }
        #endregion
    }
}
