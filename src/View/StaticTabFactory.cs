/*
 * Builds closeable tabs for charts, graphs, maps, the live browser and the welcome page, each made
 * of a header TextBlock and content passed to setCloseTab. Only tabs from generateTab get a
 * right-click handler on the header, which swaps the header for a TextBox of at most 50
 * characters. Pressing Return or leaving the box turns its text back into a new TextBlock that
 * carries the same handler, so a tab can be renamed again.
 */
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows;
using TrackBack.Crawler.ExtendedWebbrowser;
using TrackBack.Localization;

namespace TrackBack.View
{
    internal static class StaticTabFactory
    {
        public static CloseableTab generateTab(EnumTab category, Controller.Controller controller, bool ignoreZeroTraffic)
        {
            // An EnumTab value without a case leaves the header empty.
            string header="";
            switch (category)
            {
                case EnumTab.CHART:
                    header = Localization.Resource.Dictionary.DiagramTabName;
                    break;

                case EnumTab.GRAPH:
                    header = Localization.Resource.Dictionary.GraphTabName;
                    break;

                case EnumTab.MAP:
                    header = Localization.Resource.Dictionary.MapTabName;
                    break;
            }

            var txtHeader = new TextBlock() { Text = header};
            txtHeader.MouseRightButtonUp += new MouseButtonEventHandler(header_MouseRightButtonUp);

            // The domain lists are read from the controller once, when the tab is built.
            var template = new TabTemplate(controller.getInitialAnalyzedDomains(), controller.getFurtherAnalyzedDomains(), category, controller, ignoreZeroTraffic);

            var tab = new CloseableTab();
            setCloseTab(tab, txtHeader, template);

            return tab;
        }

        public static CloseableTab generateWebbrowserTab(ExtWebBrowser webBrowser)
        {
            TextBlock header = new TextBlock() { Text = Localization.Resource.Dictionary.LiveBrowser };

            WindowsFormsHost webHost = new WindowsFormsHost();
            // The WinForms browser control is wrapped in a WindowsFormsHost so it can sit inside a
            // WPF tab.
            webHost.Child = webBrowser;

            CloseableTab tab = new CloseableTab();
            setCloseTab(tab, header, webHost);

            return tab;
        }

        public static CloseableTab generateWelcomeTab()
        {
            var welcomeTab = new WelcomeTab();

            setCloseTab(welcomeTab, new TextBlock() { Text = Localization.Resource.Dictionary.WelcomeTxtHeader}, welcomeTab.welcomeText);

            return welcomeTab;
        }

        private static void setCloseTab(CloseableTab tab, TextBlock header, object content)
        {
            tab.SetHeader(header);
            tab.Content = content;
        }

        private static void header_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var header = (TextBlock)sender;
            // Expects the header to sit in a DockPanel whose parent is the tab, and that panel to
            // hold at least two children.
            var panel = (DockPanel)header.Parent;
            var tab = (CloseableTab)panel.Parent;

            tab.Focus();
            // Index 1 is removed before index 0. Removing index 0 first would shift the second
            // child down, and RemoveAt(1) would then fail.
            panel.Children.RemoveAt(1);
            panel.Children.RemoveAt(0);
            var edit = new TextBox() { Text = header.Text, MaxLength = 50};
            panel.Children.Add(edit);
            edit.Focus();

            edit.LostFocus += new RoutedEventHandler(textBox_LostFocus);
            edit.KeyDown += new KeyEventHandler(textBox_KeyDown);
        }

        private static void textBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                var edit = (TextBox)sender;
                setToTextBlock(edit);
            }
        }

        private static void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox)sender; 
            setToTextBlock(textBox);
        }

        private static void setToTextBlock(TextBox textBox)
        {
            var panel = (DockPanel)textBox.Parent;
            // Removes the TextBox, which is the only child left at this point.
            panel.Children.RemoveAt(0);
            var txtHeader = new TextBlock() { Text = textBox.Text };
            txtHeader.MouseRightButtonUp += new MouseButtonEventHandler(header_MouseRightButtonUp);
            ((CloseableTab)panel.Parent).SetHeader(txtHeader);

            // Removing freshly created delegates works because delegates for the same static
            // method compare equal.
            textBox.LostFocus -= new RoutedEventHandler(textBox_LostFocus); 
            textBox.KeyDown -= new KeyEventHandler(textBox_KeyDown); 
        }
    }
}
