namespace TrackBack.View
{
    /// <summary>
    /// The kinds of result tab StaticTabFactory.generateTab builds.
    /// </summary>
    public enum EnumTab
    {
        CHART,
        GRAPH,
        MAP
    }
}
