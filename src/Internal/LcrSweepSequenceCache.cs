using System.Collections.Generic;
using NationalInstruments.InstrumentFramework.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal;

/// <summary>
/// A cache for LCR sweep sequence.
/// </summary>
internal sealed class LcrSweepSequenceCache
{
    private readonly IEnumerable<IAttribute> _sweepSequenceCacheAttributes;

    /// <summary>
    /// Initializes a new instance of the <see cref="LcrSweepSequenceCache"/> class.
    /// </summary>
    public LcrSweepSequenceCache()
    {
        CachedSequenceData = DriverAttributeFactory.CreateSequenceCacheDoubleArrayAttribute();
        CachedLcrImpedanceRanges = DriverAttributeFactory.CreateSequenceCacheDoubleArrayAttribute();
        _sweepSequenceCacheAttributes = CollectSweepSequenceCacheAttributes();
    }

    /// <summary>
    /// The clone gets its own duplicated attributes, so updates to the copy do not affect the
    /// original.
    /// </summary>
    private LcrSweepSequenceCache(LcrSweepSequenceCache clone)
    {
        CachedSequenceData = DuplicateDoubleArrayAttribute(clone.CachedSequenceData);
        CachedLcrImpedanceRanges = DuplicateDoubleArrayAttribute(clone.CachedLcrImpedanceRanges);
        _sweepSequenceCacheAttributes = CollectSweepSequenceCacheAttributes();
    }

    /// <summary>
    /// Gets a cached array attribute that contains the double calculated sweep.
    /// </summary>
    /// <value>The cached sequence data.</value>
    public IDoubleArrayAttribute CachedSequenceData { get; }

    /// <summary>
    /// Gets a cached array attribute that contains the calculated LCR sweep impedance ranges.
    /// </summary>
    /// <value>The cached sequence LCR impedance ranges.</value>
    public IDoubleArrayAttribute CachedLcrImpedanceRanges { get; }

    /// <summary>
    /// Duplicates this instance.
    /// </summary>
    /// <returns><see cref="LcrSweepSequenceCache"/>.</returns>
    public LcrSweepSequenceCache Duplicate() => new(this);

    public IEnumerable<IAttribute> CollectSynchronizedSweepSequenceCacheAttributes() =>
        _sweepSequenceCacheAttributes;

    /// <summary>
    /// Updates the sweep sequence data.
    /// </summary>
    /// <param name="sequenceData">The sequence data.</param>
    public void UpdateSweepSequenceData(double[] sequenceData)
    {
        CachedSequenceData.CurrentValue = sequenceData;
    }

    /// <summary>
    /// Updates the sweep sequence impedance ranges.
    /// </summary>
    /// <param name="impedanceRanges">The impedance ranges.</param>
    public void UpdateSweepSequenceImpedanceRanges(double[] impedanceRanges)
    {
        CachedLcrImpedanceRanges.CurrentValue = impedanceRanges;
    }

    private IEnumerable<IAttribute> CollectSweepSequenceCacheAttributes() =>
        new List<IAttribute> { CachedSequenceData, CachedLcrImpedanceRanges };

    private IDoubleArrayAttribute DuplicateDoubleArrayAttribute(IDoubleArrayAttribute other)
    {
        // Duplicate is called while the source is marked available, and the source's previous
        // availability is restored afterward. A source that started unavailable is left
        // unavailable again.
        var markAvailable = other.Available;
        other.MarkAvailable();
        // The copy is made while the source is marked available, so the copy's availability is
        // whatever Duplicate gives an available source.
        var attribute = other.Duplicate();
        if (!markAvailable)
        {
            other.MarkNotAvailable();
        }
        return attribute;
    }
}
