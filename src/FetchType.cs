namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// Defines how captured data is retrieved.
    /// </summary>
    public enum FetchType
    {
        /// <summary>The retrieval type is unknown.</summary>
        Unknown,

        /// <summary>Data is retrieved by a measurement.</summary>
        Measure,

        /// <summary>Data that was already captured is fetched.</summary>
        Fetch,

        /// <summary>Data that was already captured when in continuous mode is being fetched.</summary>
        MonitorModeCachedMeasure,

        /// <summary>Data that was already captured when in source only mode is being fetched.</summary>
        DebugControllerModeFetch
    }
}
