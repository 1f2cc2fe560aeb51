using System;

namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Extension methods for the <see cref="MergedChannels"/> enumeration.
    /// </summary>
    public static class MergedChannelsExtensions
    {
        /// <summary>
        /// Converts the <see cref="MergedChannels"/> value to the <see cref="GangingConfiguration"/> value.
        /// </summary>
        /// <param name="mergedChannels">The merged channel enumeration value for which to retrieve the ganging configuration.</param>
        /// <returns>The <see cref="GangingConfiguration"/> value for the given <see cref="MergedChannels"/> value.</returns>
        public static GangingConfiguration ToGangingConfiguration(this MergedChannels mergedChannels)
        {
            // Both two-channel pairs map to the same ganging, so the ganging value alone cannot
            // tell which pair was merged.
            switch (mergedChannels)
            {
                case MergedChannels.None:
                    return GangingConfiguration.X1;
                case MergedChannels.Channels_01:
                case MergedChannels.Channels_23:
                    return GangingConfiguration.X2;
                case MergedChannels.Channels_0123:
                    return GangingConfiguration.X4;
                default:
                    // Any value not listed above, including one added to the enum later, throws
                    // rather than falling back to single-channel ganging.
                    throw new ArgumentOutOfRangeException(nameof(mergedChannels));
            }
        }
    }
}
