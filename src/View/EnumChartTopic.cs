namespace TrackBack.View
{
    /// <summary>
    /// The value a chart shows for each main domain.
    /// </summary>
    public enum EnumChartTopic
    {
        FREQUENCY,
        TRAFFIC
    }
}
