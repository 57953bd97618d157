using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using ChromatixCommon;
using Xunit;

public class GrayZoneDataTests
{
    // Ten reference points (R/G, B/G): 1 D75, 2 D65, 3 D50, 4 CW, 5 P2(50), 6 TL84, 7 A, 8 Horizon.
    public static readonly PointD[] Sample =
    {
        new PointD(0.50, 0.82), new PointD(0.55, 0.75), new PointD(0.60, 0.70), new PointD(0.70, 0.60),
        new PointD(0.75, 0.55), new PointD(0.80, 0.50), new PointD(0.85, 0.45), new PointD(1.10, 0.35),
        new PointD(1.30, 0.28), new PointD(0.90, 0.40)
    };

    // Min 0.2, Max 2.2, 100 cells of 0.02.
    public static ReferencePoints SampleGrid()
    {
        return new ReferencePoints(Sample, 0.2, 2.2, 100);
    }

    [Fact]
    public void ConstructorsComputeTheZoneWithTheirWidths()
    {
        var byDefault = new GrayZoneData(SampleGrid());
        Assert.Equal(new GrayZoneData(SampleGrid(), 256, 256, 256, 256, 248, 248, 100).GetGrayZonePoints(), byDefault.GetGrayZonePoints());
        Assert.Equal(new[] { 256.0, 256, 256, 256, 248, 248, 100 }, new[] { byDefault.OutlierDaylight, byDefault.OutlierF, byDefault.OutlierI, byDefault.OutlierH, byDefault.OutlierLeftDaylight, byDefault.OutlierTopDaylight, byDefault.OutlierLeftAH });

        var oneWidth = new GrayZoneData(SampleGrid(), 64);
        PointD[] corners = oneWidth.GetGrayZonePoints();
        Assert.Equal(22, corners.Length);
        Assert.Equal(new GrayZoneData(SampleGrid(), 64, 64, 64, 64, 64, 64, 64).GetGrayZonePoints(), corners);

        // D75Right and D75Left are offset by sqrt(64) cells of 0.02 to either side of the D75
        // cell's centre.
        PointD right = corners[0], left = corners[1];
        Assert.Equal(2 * 8 * 0.02, Distance(right, left), 9);
        var centre = new PointD((right.X + left.X) / 2, (right.Y + left.Y) / 2);
        Assert.True(Distance(centre, Sample[1]) <= 0.02 * Math.Sqrt(2));
    }

    [Fact]
    public void PointsAreTheTwoBoundaryPolylines()
    {
        var zone = new GrayZoneData(SampleGrid());
        PointD[] c = zone.GetGrayZonePoints();
        var points = zone.Points;
        // D65Left, D75Left, D75Top, D75Right, D65Right, D50Right, D50FRight, TL84Top, A_FRight,
        // A_HRight, HRight, HTop, HLeft
        Assert.Equal(new[] { c[4], c[1], c[2], c[0], c[3], c[5], c[7], c[14], c[15], c[17], c[19], c[21], c[20] }, points[0]);
        // D65Left, D50Left, D50FLeft, CWTop, CWRight, TL84Right, A_FLeft, A_HLeft, HLeft
        Assert.Equal(new[] { c[4], c[6], c[8], c[11], c[9], c[12], c[16], c[18], c[20] }, points[1]);

        // A point with only one positive coordinate does not make the data valid.
        var halfValid = new PointD[10];
        for (int i = 0; i < 10; i++)
        {
            halfValid[i] = i % 2 == 0 ? new PointD(0.5, 0) : new PointD(0, 0.5);
        }
        var empty = new GrayZoneData(new ReferencePoints(halfValid, 0.2, 2.2, 100)).Points;
        Assert.Empty(empty[0]);
        Assert.Empty(empty[1]);
    }

    [Fact]
    public void BoundsPadTheZoneOnTheLeftAndTop()
    {
        var zone = new GrayZoneData(SampleGrid());
        PointD[] c = zone.GetGrayZonePoints();
        PointD d75Left = c[1], d75Top = c[2], hLeft = c[20], hTop = c[21];
        Assert.Equal(d75Left.X - 0.05 * (hTop.X - d75Left.X), zone.MinX, 6);
        Assert.Equal(hLeft.Y, zone.MinY);
        Assert.Equal(hTop.X, zone.MaxX);
        Assert.Equal(d75Top.Y + 0.05 * (d75Top.Y - hLeft.Y), zone.MaxY, 6);
        Assert.True(zone.MinX < d75Left.X && zone.MaxY > d75Top.Y);
    }

    [Fact]
    public void BinaryRoundTripKeepsPointsAndCorners()
    {
        var zone = new GrayZoneData(SampleGrid());
        var formatter = new BinaryFormatter();
        var stream = new MemoryStream();
        formatter.Serialize(stream, zone);
        stream.Position = 0;
        var copy = (GrayZoneData)formatter.Deserialize(stream);

        Assert.Equal(zone.GetGrayZonePoints(), copy.GetGrayZonePoints());
        Assert.Equal(Sample.Length, copy.ReferencePoints.Count);
        for (int i = 0; i < Sample.Length; i++)
        {
            Assert.Equal(Sample[i], copy.ReferencePoints[i]);
        }
        Assert.Equal(new[] { 0.2, 2.2, 100 }, new[] { copy.ReferencePoints.Min, copy.ReferencePoints.Max, copy.ReferencePoints.NumGridPoints });
    }

    [Theory]
    [InlineData(0.0, 2.0, 100)]  // Min 0
    [InlineData(0.2, 1.2, 50)]   // Horizon's R/G 1.30 is above Max
    [InlineData(0.2, 1.32, 50)]  // Horizon's R/G 1.30 is inside the last cell
    [InlineData(0.2, 1.302, 100)] // ... and nearer its top edge, so it snaps to the top
    public void CornersStayNearTheirReferencePointsOnAnyGrid(double min, double max, int numGridPoints)
    {
        var zone = new GrayZoneData(new ReferencePoints(Sample, min, max, numGridPoints));
        double cell = (max - min) / numGridPoints;
        // For each corner in GetGrayZonePoints order: the reference points it is built from (the
        // midpoint of the two, held within the grid) and its width.
        int[] from1 = { 1, 1, 1, 2, 2, 3, 3, 3, 3, 4, 4, 4, 6, 6, 6, 5, 5, 7, 7, 8, 8, 8 };
        int[] from2 = { 1, 1, 1, 2, 2, 3, 3, 5, 5, 4, 4, 4, 6, 6, 6, 7, 7, 8, 8, 8, 8, 8 };
        double[] width = { 256, 248, 248, 256, 248, 256, 248, 256, 248, 256, 256, 256, 256, 256, 256, 256, 100, 256, 100, 256, 100, 256 };
        PointD[] corners = zone.GetGrayZonePoints();
        for (int i = 0; i < corners.Length; i++)
        {
            var source = new PointD(Math.Min(max, (Sample[from1[i]].X + Sample[from2[i]].X) / 2), (Sample[from1[i]].Y + Sample[from2[i]].Y) / 2);
            double distance = Distance(corners[i], source) / cell;
            Assert.True(distance <= Math.Sqrt(width[i]) + 2, "corner " + i + " lies " + distance + " cells from its reference point");
        }
    }

    public static double Distance(PointD a, PointD b)
    {
        return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    }
}
