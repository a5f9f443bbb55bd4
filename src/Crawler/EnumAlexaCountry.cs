namespace TrackBack.Crawler
{
    /// <summary>
    /// The top-sites countries, named CODE_Name; the code before '_' goes into the address.
    /// Global means no country: the global list, or a category's list.
    /// </summary>
    public enum EnumAlexaCountry
    {
        Global,
        AR_Argentina,
        AT_Austria,
        AU_Australia,
        BR_Brazil,
        CA_Canada,
        CH_Switzerland,
        CN_China,
        DE_Germany,
        ES_Spain,
        FR_France,
        GB_United_Kingdom,
        IN_India,
        IT_Italy,
        JP_Japan,
        KR_South_Korea,
        MX_Mexico,
        NL_Netherlands,
        PL_Poland,
        RU_Russia,
        SE_Sweden,
        TR_Turkey,
        US_United_States
    }
}
