using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ChromatixCommon;

/// <summary>
/// Shows the gray zone of a sample set of reference points on a chart.
/// </summary>
static class Program
{
    static void Main()
    {
        // R/G, B/G: 1 D75, 2 D65, 3 D50, 4 CW, 5 P2(50), 6 TL84, 7 A, 8 Horizon.
        PointD[] points =
        {
            new PointD(0.50, 0.82), new PointD(0.55, 0.75), new PointD(0.60, 0.70), new PointD(0.70, 0.60),
            new PointD(0.75, 0.55), new PointD(0.80, 0.50), new PointD(0.85, 0.45), new PointD(1.10, 0.35),
            new PointD(1.30, 0.28), new PointD(0.90, 0.40)
        };
        var zone = new GrayZoneData(new ReferencePoints(points, 0.2, 2.2, 100));

        var area = new ChartArea("GrayZone");
        area.AxisX.Minimum = zone.MinX;
        area.AxisX.Maximum = zone.MaxX;
        area.AxisY.Minimum = zone.MinY;
        area.AxisY.Maximum = zone.MaxY;
        var chart = new Chart { Dock = DockStyle.Fill };
        chart.ChartAreas.Add(area);
        chart.PostPaint += (sender, args) => zone.Plot(args);

        var form = new Form { Text = "Gray zone", Width = 600, Height = 600 };
        form.Controls.Add(chart);
        Application.Run(form);
    }
}
