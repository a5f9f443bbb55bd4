/*
 * Menu bar control that turns menu clicks into events for its owner. Most click handlers call a
 * private raiser that fires the matching public event with this control as sender and null
 * arguments, so the actual work is done by subscribers. The blacklist and manual entries instead
 * open files by relative path through Process.Start, and the language entries switch the culture
 * and then raise UpdateUI. The version entry opens a window that updateUI relabels together with
 * every menu header. The disable/enable pair locks and unlocks the geolocation update, import and
 * export entries.
 */
using System.Windows.Controls;
using System.Windows;
using System;
using System.Diagnostics;

namespace TrackBack.View
{
    /// <summary>
    /// Resposible for displaying the menu.
    /// </summary>
    public partial class MenuDisplay : UserControl
    {
        /// <summary>
        /// Each of these events is raised with this control as sender and null event data, so
        /// subscribers get nothing useful from the second argument.
        /// </summary>
        public event ImportButtonClickHandler ImportButtonClick;
        public event ExportButtonClickHandler ExportDatastructureClick;
        public event ExportButtonClickHandler ExportStatisticClick;
        public event QuitButtonClickHandler QuitButtonClick;
        public event UpdateUIHandler UpdateUI;
        public event ShowLogButtonClickHandler ShowLogButtonClick;
        public event UpdateDBClickHandler UpdateDBClick;
        public event IgnoreZeroTrafficHandler IgnoreZeroTrafficClick;

        /// <summary>
        /// Holds the version window opened last, so updateUI can relabel it. Each click on the
        /// version entry replaces it with a new window, so earlier windows that are still open are
        /// no longer relabeled.
        /// </summary>
        private VersionWindow version;

        /// <summary>
        /// Constructs the menu display
        /// </summary>
        public MenuDisplay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the import button was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuImport_Click(object sender, RoutedEventArgs e)
        {
            onImportButtonClick();
        }

        /// <summary>
        /// Called when the update button for geolocation database was clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void updateDb_Click(object sender, RoutedEventArgs e)
        {
            onUpdateDBClick();
        }

        /// <summary>
        /// Called when the exit button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuQuit_Click(object sender, RoutedEventArgs e)
        {
            onQuitButtonClick();
        }

        /// <summary>
        /// Called when the show log button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowLog_Click(object sender, RoutedEventArgs e)
        {
            onShowLogButtonClick();
        }

        /// <summary>
        /// Called when the edit blacklist button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuBlacklist_Click(object sender, RoutedEventArgs e)
        {
            // The relative path is resolved against the current working directory, so the file is
            // found only when the program runs two folder levels below the folder that holds
            // Blacklist.
            Process.Start(@"..\..\Blacklist\custom.txt");
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same working-directory-relative resolution as the blacklist entry.
            Process.Start(@"..\..\Manual\Manual.pdf");
        }

        private void ExportDatastructure_Click(object sender, RoutedEventArgs e)
        {
            onExportDatastructureClick();
        }

        private void ExportStatistic_Click(object sender, RoutedEventArgs e)
        {
            onExportStatisticClick();
        }

        private void Version_Click(object sender, RoutedEventArgs e)
        {
            version = new VersionWindow();
            version.Show();
        }

        private void LanguageEnglish_Click(object sender, RoutedEventArgs e)
        {
            // Both checks are cleared before the chosen one is set, which keeps the two language
            // entries mutually exclusive.
            uncheckLanguages();
            LanguageEnglish.IsChecked = true;
            // The culture is switched before UpdateUI fires, so subscribers that read localized
            // strings get the new language.
            Localization.LocalizationClass.UpdateLanguage("en-US");
            onUpdateUI();
        }

        private void LanguageGerman_Click(object sender, RoutedEventArgs e)
        {
            uncheckLanguages();
            LanguageGerman.IsChecked = true;
            Localization.LocalizationClass.UpdateLanguage("de-DE");
            onUpdateUI();
        }

        private void uncheckLanguages()
        {
            LanguageEnglish.IsChecked = false;
            LanguageGerman.IsChecked = false;
        }

        private void IgnoreZeroTraffic_Click(object sender, RoutedEventArgs e)
        {
            onIgnoreZeroTrafficClick();
        }

        /// <summary>
        /// Invokes all subscribed ImportButtonClickHandler.
        /// </summary>
        private void onImportButtonClick()
        {
            // Each raiser checks for subscribers first, because invoking an event with no handler
            // attached throws a NullReferenceException.
            if (ImportButtonClick != null)
            {
                ImportButtonClick(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed ExportButtonClickHandler.
        /// </summary>
        private void onExportDatastructureClick()
        {
            if (ExportDatastructureClick != null)
            {
                ExportDatastructureClick(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed ExportButtonClickHandler.
        /// </summary>
        private void onExportStatisticClick()
        {
            if (ExportStatisticClick != null)
            {
                ExportStatisticClick(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed QuitButtonClickHandler.
        /// </summary>
        private void onQuitButtonClick()
        {
            if (QuitButtonClick != null)
            {
                QuitButtonClick(this, null);
            }
        }

        /// <summary>
        /// Raised only after a language change, once UpdateLanguage has run.
        /// </summary>
        private void onUpdateUI()
        {
            if (UpdateUI != null)
            {
                UpdateUI(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed ShowLogButtonClickHandler.
        /// </summary>
        private void onShowLogButtonClick()
        {
            if (ShowLogButtonClick != null)
            {
                ShowLogButtonClick(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed UpdateDBClickHandler.
        /// </summary>
        private void onUpdateDBClick()
        {
            if (UpdateDBClick != null)
            {
                UpdateDBClick(this, null);
            }
        }

        /// <summary>
        /// Invokes all subscribed IgnoreZeroTrafficHandler.
        /// </summary>
        private void onIgnoreZeroTrafficClick()
        {
            if (IgnoreZeroTrafficClick != null)
            {
                IgnoreZeroTrafficClick(this, null);
            }
        }

        /// <summary>
        /// Sets each header from the resource dictionary, so the menu shows whichever language was
        /// chosen last. A null version means no version window was opened yet, and that step is
        /// skipped.
        /// </summary>
        public void updateUI()
        {
            File.Header = Localization.Resource.Dictionary.File;

            Import.Header = Localization.Resource.Dictionary.Import;
            Export.Header = Localization.Resource.Dictionary.Export;
            Quit.Header = Localization.Resource.Dictionary.Quit;

            Options.Header = Localization.Resource.Dictionary.Options;
            EditBlacklist.Header = Localization.Resource.Dictionary.EditBlacklist;
            ChangeLanguage.Header = Localization.Resource.Dictionary.ChangeLanguage;
            LanguageGerman.Header = Localization.Resource.Dictionary.LanguageGerman;
            LanguageEnglish.Header = Localization.Resource.Dictionary.LanguageEnglish;
            ShowLog.Header = Localization.Resource.Dictionary.ShowLog;
            UpdateGeo.Header = Localization.Resource.Dictionary.UpdateGeo;
            
            Version.Header = Localization.Resource.Dictionary.Version;

            Help.Header = Localization.Resource.Dictionary.Help;

            if (version != null) version.updateUI();
        }

        /// <summary>
        /// Toggles only these three entries; the language, log, blacklist, help and quit entries
        /// stay usable. enableCriticalItems reverses exactly this set.
        /// </summary>
        public void disableCriticalItems()
        {
            UpdateGeo.IsEnabled = false;
            Import.IsEnabled = false;
            Export.IsEnabled = false;
        }

        public void enableCriticalItems()
        {
            UpdateGeo.IsEnabled = true;
            Import.IsEnabled = true;
            Export.IsEnabled = true;
        }
    }
}
