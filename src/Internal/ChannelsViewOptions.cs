/*
 * Holds the three user-facing display settings for the channel views as boolean attributes and
 * exposes them to synchronization, configuration exchange and layout code. The constructor creates
 * each attribute through a private factory method, and the public methods hand out subsets of the
 * same three instances.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Represents all the view modes.
    /// </summary>
    internal sealed class ChannelsViewOptions : IConfigurationExchange
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelsViewOptions"/> class.
        /// </summary>
        public ChannelsViewOptions()
        {
            IsCompactView = CreateCompactViewAttribute();
            ShowIdleChannels = CreateShowIdleChannelsAttribute();
            ShowPowerCalculation = CreateShowPowerCalculationAttribute();
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Gets the boolean attribute for compact view display.
        /// </summary>
        public IBooleanAttribute IsCompactView { get; }

        /// <summary>
        /// Gets the boolean attribute for displaying idle channels.
        /// </summary>
        public IBooleanAttribute ShowIdleChannels { get; }

        /// <summary>
        /// Gets the boolean attribute for displaying the power calculation
        /// button in the statistics controls.
        /// </summary>
        public IBooleanAttribute ShowPowerCalculation { get; }

        /// <inheritdoc />
        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // A new list is returned on each call; all three settings are synchronized.
            return new List<IAttribute>
            {
                IsCompactView,
                ShowIdleChannels,
                ShowPowerCalculation
            };
        }

        /// <inheritdoc />
        public void ExchangeConfiguration(IConfigurationLexicon vpsLexicon, JContainer container, bool export)
        {
            // The export flag selects whether values are written into or read from the container;
            // each attribute is paired with its own lexicon key.
            vpsLexicon.ExchangeConfiguration(container, ConfigurationLexicon.CompactView, IsCompactView, export);
            vpsLexicon.ExchangeConfiguration(container, ConfigurationLexicon.ShowIdleChannels, ShowIdleChannels, export);
            vpsLexicon.ExchangeConfiguration(container, ConfigurationLexicon.ShowPowerCalculation, ShowPowerCalculation, export);
        }

        /// <inheritdoc />
        public IEnumerable<IAttribute> GetAttributesCausingLayoutChange()
        {
            // Only compact view and idle-channel visibility are listed; ShowPowerCalculation is
            // not treated as a layout change.
            return new List<IAttribute>
            {
                IsCompactView,
                ShowIdleChannels
            };
        }

        #endregion

        #region Private methods

        /// <summary>
        /// All three attributes are always read-write and update on user action; they differ only
        /// in help key and default, with compact view off by default.
        /// </summary>
        private static IBooleanAttribute CreateCompactViewAttribute()
        {
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.UpdateOnUserAction, new HelpSource("Vps.ToggleCompactView"), false);
        }

        private static IBooleanAttribute CreateShowIdleChannelsAttribute()
        {
            // Idle channels are shown by default (true), unlike the other two settings.
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.UpdateOnUserAction, new HelpSource("Vps.ShowIdleChannels"), true);
        }

        private static IBooleanAttribute CreateShowPowerCalculationAttribute()
        {
            // Power calculation starts hidden (false).
            return AttributeFactory.CreateBooleanAttribute(
                AttributeAccessBehavior.AlwaysReadWrite, UpdateBehavior.UpdateOnUserAction, new HelpSource("Vps.ShowPowerCalculation"), false);
        }

        #endregion
    }
}
