using NationalInstruments;
using NationalInstruments.Core;
using System.Windows;

namespace NationalInstruments.InstrumentFramework.Vps.Resources
{
    /// <summary>
    /// Provides access to all of the nineGridImages defined in this package.
    /// </summary>
    public class NineGridImages
    {
        #region Constants

        /// <summary>
        /// The 16x16 search image.
        /// </summary>
        public const string search_16x16Source = "resources/ninegridimages/search_16x16.xml";

        /// <summary>
        /// A VPS logo on a green square.
        /// </summary>
        public const string vps_24x24Source = "resources/ninegridimages/vps_24x24.xml";

        /// <summary>
        /// A VPS logo.
        /// </summary>
        public const string vps_255x100Source = "resources/ninegridimages/vps_255x100.xml";
        #endregion

        #region Constructors

        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private NineGridImages()
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads nine-grid data from this assembly's resources and makes it stretch both ways to
        /// fill its host; returns null when FromUri finds nothing.
        /// </summary>
        public static NineGridData GetResource(string name)
        {
            NineGridData retval = NineGridData.FromUri(ResourceHelpers.MakeResourceUri(typeof(NineGridImages), name));
            // Returns before the alignment is set, because it cannot be assigned on a null result.
            if (retval == null)
            {
                return null;
            }
            retval.HorizontalAlignment = HorizontalAlignment.Stretch;
            retval.VerticalAlignment = VerticalAlignment.Stretch;
            return retval;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The 16x16 search image.
        /// </summary>
        public static NineGridData search_16x16
        {
            // Each read builds a new NineGridData, so changes made to one result never reach
            // another.
            get
            {
                return GetResource(search_16x16Source);
            }
        }

        /// <summary>
        /// A VPS logo on a green square.
        /// </summary>
        public static NineGridData vps_24x24
        {
            get
            {
                return GetResource(vps_24x24Source);
            }
        }

        /// <summary>
        /// A VPS logo.
        /// </summary>
        public static NineGridData vps_255x100
        {
            get
            {
                return GetResource(vps_255x100Source);
            }
        }
        #endregion
    }
}
