namespace ArmReporting.Helpers.DataProcessors
{
    /// <summary>
    /// Names of the activity segments in the timing charts; the log's compression types
    /// (RUN_PROTOCOL, RUN_CONTINUOUS) contain them.
    /// </summary>
    public enum CompressionType
    {
        PROTOCOL,
        CONTINUOUS,
        PAUSE
    }
}
