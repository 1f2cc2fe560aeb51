namespace NationalInstruments.InstrumentFramework.Vps
{
    /// <summary>
    /// An interface to represent data items in the fetch dialog.
    /// </summary>
    public interface IDataItem : DataCapture.IDataItem
    {
        /// <summary>Gets the value for header column.</summary>
        /// <value>The fetch dialog header value.</value>
        string FormattedHeader { get; }

        /// <summary>Gets the value for record column.</summary>
        /// <value>The fetch dialog record value.</value>
        string FormattedRecord { get; }
    }
}
