/*
 * Hosts four chart controls that share this control as parent and one controller. The same domain
 * selection is pushed to all four, and splitGrid shrinks the first chart's grid spans in two
 * steps.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using TrackBack.Controller;
using System.Windows.Controls.DataVisualization.Charting;

namespace TrackBack.View
{
    public partial class ChartFactory:UserControl
    {
        List<string> selectedMainDomains;

        public ChartFactory(Controller.Controller controller)
        {
            selectedMainDomains = new List<string>();
            InitializeComponent();
            // The chart fields exist only after InitializeComponent has run, so they are wired up
            // here and not before it.
            chart1.setParentAndController(this, controller);
            chart2.setParentAndController(this, controller);
            chart3.setParentAndController(this, controller);
            chart4.setParentAndController(this, controller);
        }

        public void setMainDomains(List<string> selectedMainDomains)
        {
            chart1.setMainDomainsAndShowChart(selectedMainDomains);
            chart2.setMainDomainsAndShowChart(selectedMainDomains);
            chart3.setMainDomainsAndShowChart(selectedMainDomains);
            chart4.setMainDomainsAndShowChart(selectedMainDomains);
        }

        public void splitGrid()
        {
           
            // The steps go in order. A 3x2 span drops to one column. The next call sees 1x2, cuts
            // chart1 and chart2 to one row each and collapses all four new-chart buttons. After
            // that chart1 spans 1x1, so neither branch matches and later calls change nothing.
            if (Grid.GetColumnSpan(chart1) == 3 && Grid.GetRowSpan(chart1) == 2)
            {
                Grid.SetColumnSpan(chart1, 1);
            }
            else if (Grid.GetColumnSpan(chart1) == 1 && Grid.GetRowSpan(chart1) == 2)
            {
                Grid.SetRowSpan(chart1, 1);
                Grid.SetRowSpan(chart2, 1);
                chart1.newChartButton.Visibility = Visibility.Collapsed;
                chart2.newChartButton.Visibility = Visibility.Collapsed;
                chart3.newChartButton.Visibility = Visibility.Collapsed;
                chart4.newChartButton.Visibility = Visibility.Collapsed;
            }

        }
    }
}
