using System;
using System.Windows;
using System.Windows.Controls;

namespace TrackBack.View
{
    /// <summary>
    /// The toolbar: start and stop a crawl, and open the chart, graph and map tabs. The result
    /// buttons start disabled until there is a result to show.
    /// </summary>
    public partial class ToolbarDisplay : UserControl
    {
        public event EventHandler StartButtonClick;
        public event EventHandler StopButtonClick;
        public event EventHandler ChartButtonClick;
        public event EventHandler GraphButtonClick;
        public event EventHandler MapButtonClick;

        public ToolbarDisplay()
        {
            InitializeComponent();
        }

        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            raise(StartButtonClick);
        }

        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            raise(StopButtonClick);
        }

        private void chartButton_Click(object sender, RoutedEventArgs e)
        {
            raise(ChartButtonClick);
        }

        private void graphButton_Click(object sender, RoutedEventArgs e)
        {
            raise(GraphButtonClick);
        }

        private void mapButton_Click(object sender, RoutedEventArgs e)
        {
            raise(MapButtonClick);
        }

        /// <summary>
        /// Invokes the subscribers of one of the toolbar's events.
        /// </summary>
        private void raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables or disables the buttons that open the result tabs.
        /// </summary>
        public void enableResultButtons(bool enabled)
        {
            chartButton.IsEnabled = enabled;
            graphButton.IsEnabled = enabled;
            mapButton.IsEnabled = enabled;
        }

        /// <summary>
        /// Rewrites the button texts from the resource dictionary after a language change.
        /// </summary>
        public void updateUI()
        {
            stopButton.Content = Localization.Resource.Dictionary.AbortButton;
            chartButton.Content = Localization.Resource.Dictionary.DiagramButtonText;
            graphButton.Content = Localization.Resource.Dictionary.GraphButtonText;
            mapButton.Content = Localization.Resource.Dictionary.MapButtonText;
        }
    }
}
