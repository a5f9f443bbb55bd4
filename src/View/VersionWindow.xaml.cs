using System.Windows;

namespace TrackBack.View
{
    /// <summary>
    /// Shows what TrackBack is and who made it, from the Version strings of the resources.
    /// </summary>
    public partial class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Rewrites the texts from the resource dictionary after a language change.
        /// </summary>
        public void updateUI()
        {
            this.Title = Localization.Resource.Dictionary.Version;
            content.Text = Localization.Resource.Dictionary.VersionContent;
            author.Text = Localization.Resource.Dictionary.VersionAuthor;
            adviser.Text = Localization.Resource.Dictionary.VersionAdviser;
            research.Text = Localization.Resource.Dictionary.VersionResearch;
            department.Text = Localization.Resource.Dictionary.VersionDepartment;
            close.Content = Localization.Resource.Dictionary.CloseButton;
        }
    }
}
