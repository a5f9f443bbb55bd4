using System;

namespace TrackBack.View
{
    /// <summary>
    /// Handles a click on the menu's Import item.
    /// </summary>
    public delegate void ImportButtonClickHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a click on one of the menu's Export items.
    /// </summary>
    public delegate void ExportButtonClickHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a click on the menu's Quit item.
    /// </summary>
    public delegate void QuitButtonClickHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a language switch: the texts are read again from the resources.
    /// </summary>
    public delegate void UpdateUIHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a click on the menu's Show log item.
    /// </summary>
    public delegate void ShowLogButtonClickHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a click on the menu's geolocation database update item.
    /// </summary>
    public delegate void UpdateDBClickHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles a click on the menu's Ignore zero traffic item.
    /// </summary>
    public delegate void IgnoreZeroTrafficHandler(object sender, EventArgs e);

    /// <summary>
    /// Handles the start of a crawl with the Startparameter the StartConfigWindow filled in.
    /// </summary>
    public delegate void StartCrawlHandler(object sender, StartCrawlEventArgs e);
}
