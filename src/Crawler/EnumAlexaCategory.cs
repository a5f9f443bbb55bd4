namespace TrackBack.Crawler
{
    /// <summary>
    /// The top-sites categories; a name goes into the address after "/Top/". All means no
    /// category.
    /// </summary>
    public enum EnumAlexaCategory
    {
        All,
        Adult,
        Arts,
        Business,
        Computers,
        Games,
        Health,
        Home,
        Kids_and_Teens,
        News,
        Recreation,
        Reference,
        Regional,
        Science,
        Shopping,
        Society,
        Sports,
        World
    }
}
