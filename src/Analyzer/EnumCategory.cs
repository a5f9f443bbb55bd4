/*
 * Declares an enum with five named category values.
 */
namespace TrackBack.Analyzer
{
    public enum EnumCategory
    {
        /// <summary>
        /// Implicit underlying values run 0 to 4 in declared order.
        /// </summary>
        ADVERTISEMENT, COOKIE, IMAGE, SOCIAL_MEDIA, TRACKER
    }
}
