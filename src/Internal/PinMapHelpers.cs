/*
 * Collects the channel groups of every NIDCPowerInstrument in the given instruments into one
 * lookup from group name to qualified channel names, skipping every other instrument type.
 */
using System.Collections.Generic;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal static class PinMapHelpers
    {
        public static IReadOnlyDictionary<string, List<string>> GetDCPowerChannelGroups(IEnumerable<NationalInstruments.Semiconductor.Specifications.IInstrument> instruments)
        {
            var channelGroupsToChannelsMap = new Dictionary<string, List<string>>();
            foreach (var instrument in instruments)
            {
                var dcpowerInstrument = instrument as NIDCPowerInstrument;
                if (dcpowerInstrument != null)
                {
                    foreach (var pair in dcpowerInstrument.ChannelGroups)
                    {
                        var channels = new List<string>();

                        pair.Value.ForEach(channel =>
                        {
                            // Channels are qualified as instrument name, slash, channel;
                            // instrument SMU1 with channel 0 gives SMU1/0.
                            channels.Add(dcpowerInstrument.Name + "/" + channel);
                        });

                        List<string> list;
                        // A group name found on several instruments gets one merged list, with
                        // channels in instrument order.
                        if (!channelGroupsToChannelsMap.TryGetValue(pair.Key, out list))
                        {
                            list = new List<string>();
                            channelGroupsToChannelsMap[pair.Key] = list;
                        }

                        list.AddRange(channels);
                    }
                }
            }

            return channelGroupsToChannelsMap;
        }
    }
}
