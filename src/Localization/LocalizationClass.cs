using System;
using System.Collections.Generic;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Globalization;
 
 
namespace TrackBack.Localization
{
    public class LocalizationClass
    {
        static ResourceManager resMgr;
        public static string currentCulture { get; set; }
        /// <summary>
        /// Setting or Updating the Language of the System.
        /// </summary>
        /// <param name="langID">LanguageID in which the current culture should be updated.</param>
        public static void UpdateLanguage(string langID)
        {
            try
            {
                currentCulture = langID;

                //Setting language.
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(langID);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(langID);

                //Set resource manager
                resMgr = new ResourceManager("Localization.Resource.Dictionary", Assembly.GetExecutingAssembly());
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
