// Stand-in for the WPF Toolkit's charting controls (no fork is served by any registry): only what
// View/ChartTemplate.xaml(.cs) use. The chart holds its title, axes and series, and the series
// hold their bound data, but nothing is drawn.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace System.Windows.Controls.DataVisualization.Charting
{
    [ContentProperty("Series")]
    public class Chart : Control
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Chart));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Collection<LinearAxis> Axes { get; set; }

        public Collection<DataPointSeries> Series { get; set; }

        public Chart()
        {
            Axes = new Collection<LinearAxis>();
            Series = new Collection<DataPointSeries>();
        }
    }

    public enum AxisOrientation
    {
        X, Y
    }

    public class LinearAxis : FrameworkElement
    {
        /// <summary>
        /// Unlike the toolkit, where an axis's Orientation, Minimum, Maximum and Title are
        /// dependency properties, these are plain properties, so a data binding set on them in XAML
        /// fails when the chart loads.
        /// </summary>
        public AxisOrientation Orientation { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public object Title { get; set; }
    }

    public abstract class DataPointSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPointSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DependentValuePath { get; set; }
        public string IndependentValuePath { get; set; }
    }

    public class BarSeries : DataPointSeries { }
    public class AreaSeries : DataPointSeries { }
    public class ColumnSeries : DataPointSeries { }
    public class PieSeries : DataPointSeries { }
}
