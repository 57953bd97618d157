/*
 * Checks GrayZoneData.Plot by drawing a 200 by 200 white chart into a bitmap and reading pixels
 * back. One test sets the axis maxima below the zone's top corners. The other uses default
 * reference points, which are not valid, and expects every sampled pixel to stay white.
 */
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using ChromatixCommon;
using Xunit;

public class PlotTests
{
    private static Bitmap Paint(GrayZoneData zone, Chart chart)
    {
        chart.PostPaint += (sender, args) => zone.Plot(args);
        var bitmap = new Bitmap(chart.Width, chart.Height);
        chart.DrawToBitmap(bitmap, new Rectangle(0, 0, chart.Width, chart.Height));
        return bitmap;
    }

    private static Chart NewChart(double minX, double maxX, double minY, double maxY)
    {
        var area = new ChartArea("Main");
        area.AxisX.Minimum = minX;
        area.AxisX.Maximum = maxX;
        area.AxisY.Minimum = minY;
        area.AxisY.Maximum = maxY;
        var chart = new Chart { Width = 200, Height = 200, BackColor = Color.White };
        chart.ChartAreas.Add(area);
        return chart;
    }

    [Fact]
    public void PlotPaintsTheZoneAndWidensTheAxes()
    {
        var zone = new GrayZoneData(GrayZoneDataTests.SampleGrid());
        PointD[] corners = zone.GetGrayZonePoints();
        PointD d75Top = corners[2], hTop = corners[21];
        // Maxima 0.1 below hTop.X and d75Top.Y cut off part of the zone, so the asserts show
        // whether Plot widened the axes.
        Chart chart = NewChart(zone.MinX, hTop.X - 0.1, zone.MinY, d75Top.Y - 0.1);
        Bitmap bitmap = Paint(zone, chart);

        Axis x = chart.ChartAreas[0].AxisX, y = chart.ChartAreas[0].AxisY;
        Assert.Equal(hTop.X, x.Maximum, 6);
        Assert.Equal(d75Top.Y, y.Maximum, 6);
        // D65, inside the daylight band, is painted; the top right corner, far from the zone, is not.
        PointD d65 = GrayZoneDataTests.Sample[2];
        // Inverts the chart's linear mapping: X runs right from Minimum, and Y runs down from
        // Maximum.
        int px = (int)((d65.X - x.Minimum) / (x.Maximum - x.Minimum) * chart.Width);
        int py = (int)((y.Maximum - d65.Y) / (y.Maximum - y.Minimum) * chart.Height);
        Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(px, py).ToArgb());
        Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(195, 5).ToArgb());
    }

    [Fact]
    public void PlotPaintsNothingWithoutValidReferencePoints()
    {
        var zone = new GrayZoneData(new ReferencePoints(new PointD[10], 0.2, 2.2, 100));
        Bitmap bitmap = Paint(zone, NewChart(0, 1, 0, 1));
        // Every fifth pixel on both axes is checked.
        for (int i = 0; i < 200; i += 5)
        {
            for (int j = 0; j < 200; j += 5)
            {
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(i, j).ToArgb());
            }
        }
    }
}
