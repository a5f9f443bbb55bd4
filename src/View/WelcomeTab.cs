using System.Windows;
using System.Windows.Controls;

namespace TrackBack.View
{
    /// <summary>
    /// The tab the main window opens with: a short guide made of the WelcomeTxt strings.
    /// </summary>
    public class WelcomeTab : CloseableTab
    {
        /// <summary>
        /// The guide's text, shown as the tab's content.
        /// </summary>
        public TextBlock welcomeText { get; private set; }

        public WelcomeTab()
        {
            welcomeText = new TextBlock() { Margin = new Thickness(10), TextWrapping = TextWrapping.Wrap };
            welcomeText.Text = Localization.Resource.Dictionary.WelcomeTxtStart + "\n\n"
                + Localization.Resource.Dictionary.WelcomeTxtAfterStart + "\n\n"
                + Localization.Resource.Dictionary.WelcomeTxtTabsChart + "\n"
                + Localization.Resource.Dictionary.WelcomeTxtTabsGraph + "\n"
                + Localization.Resource.Dictionary.WelcomeTxtTabsMap + "\n\n"
                + Localization.Resource.Dictionary.WelcomeTxtImport + "\n\n"
                + Localization.Resource.Dictionary.WelcomeTxtExtras + "\n"
                + Localization.Resource.Dictionary.WelcomeTxtExtras2 + "\n\n"
                + Localization.Resource.Dictionary.WelcomeTxtBeta;
        }
    }
}
