namespace NationalInstruments.InstrumentFramework.Vps;

/// <summary>
/// Represents settings that control SMU-measurement auto-range behavior.
/// </summary>
public readonly record struct SmuMeasurementAutorangeSettings
{
    /// <summary>
    /// Explicit backing fields keep the struct readonly while allowing init accessors, so a
    /// settings value can only be changed by copying it with a with expression.
    /// </summary>
    private readonly bool _isSmuMeasurementAutorangeEnabled;
    private readonly bool _isAutoApertureTimeMode;
    /// <summary>
    /// Holds only the number. It is read together with MinimumApertureTimeUnit, and neither is
    /// converted or range-checked here.
    /// </summary>
    private readonly double _minimumApertureTime;
    private readonly ApertureTimeUnit _minimumApertureTimeUnit;
    private readonly AutorangeBehavior _autorangeBehavior;

    /// <summary>
    /// Gets or initializes a value indicating whether SMU-measurement autoranging is enabled.
    /// </summary>
    public bool IsSmuMeasurementAutorangeEnabled
    {
        get => _isSmuMeasurementAutorangeEnabled;
        init => _isSmuMeasurementAutorangeEnabled = value;
    }

    /// <summary>
    /// Gets or initializes a value indicating whether autoranging adjusts only the range in auto aperture time mode.
    /// </summary>
    public bool IsAutoApertureTimeMode
    {
        get => _isAutoApertureTimeMode;
        init => _isAutoApertureTimeMode = value;
    }

    /// <summary>
    /// Gets or initializes the minimum SMU-measurement aperture time.
    /// </summary>
    public double MinimumApertureTime
    {
        get => _minimumApertureTime;
        init => _minimumApertureTime = value;
    }

    /// <summary>
    /// Gets or initializes the unit of the minimum SMU-measurement aperture time.
    /// </summary>
    public ApertureTimeUnit MinimumApertureTimeUnit
    {
        get => _minimumApertureTimeUnit;
        init => _minimumApertureTimeUnit = value;
    }

    /// <summary>
    /// Gets or initializes the autoranging behavior.
    /// </summary>
    public AutorangeBehavior AutorangeBehavior
    {
        get => _autorangeBehavior;
        init => _autorangeBehavior = value;
    }
}
