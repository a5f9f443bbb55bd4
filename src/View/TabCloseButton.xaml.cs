/*
 * Forwards its click to the public Click delegate, passing the original sender and arguments;
 * nothing happens when no handler is attached.
 */
using System.Windows;
using System.Windows.Controls;

namespace TrackBack.View
{
    public partial class TabCloseButton : UserControl
    {
        public System.EventHandler Click;

        public TabCloseButton()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(sender, e);
            }
        }
    }
}
