using System;
using System.Windows.Controls;

namespace TrackBack.View
{
    /// <summary>
    /// A tab whose header holds its name and a button that closes it. The header is a DockPanel
    /// with the name's TextBlock first and the TabCloseButton second, as StaticTabFactory's rename
    /// code expects.
    /// </summary>
    public class CloseableTab : TabItem
    {
        /// <summary>
        /// Builds a new header from the given name and a close button.
        /// </summary>
        public void SetHeader(TextBlock header)
        {
            DockPanel panel = new DockPanel();
            panel.Children.Add(header);
            TabCloseButton closeButton = new TabCloseButton() { Margin = new System.Windows.Thickness(5, 0, 0, 0) };
            closeButton.Click += closeButton_Click;
            panel.Children.Add(closeButton);
            this.Header = panel;
        }

        /// <summary>
        /// Removes this tab from its TabControl.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e)
        {
            TabControl tabControl = this.Parent as TabControl;
            if (tabControl != null)
            {
                tabControl.Items.Remove(this);
            }
        }
    }
}
