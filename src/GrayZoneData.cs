/*
 * Computes and draws a gray zone and a misleading-color zone on an RG/BG chart from a set of
 * reference points. Construction does all the geometry once. It snaps each reference point to a
 * uniform grid and rasterizes lines between selected points into grid cells. It then offsets those
 * lines sideways by the outlier distances to get the zone's vertices, which are kept in fields.
 * Plot, called from a chart paint event, turns the vertices into pixels and fills the shapes,
 * while Points, GetGrayZonePoints and the Min/Max properties expose the same vertices. If no
 * reference point has both coordinates positive, the vertices stay at (0, 0).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;

namespace ChromatixCommon
{
    /// <summary>
    /// Holds the zone geometry for one ReferencePoints set and one set of seven outlier values. No
    /// setters exist, so other outliers or points need a new instance. Calculate reads reference
    /// points 1 to 8, so the set must hold at least nine points.
    /// </summary>
    [Serializable]
    public class GrayZoneData
    {
        /// <summary>
        /// Uses one outlier value for all seven sides of the zone before the geometry is built. The
        /// outliers must be assigned before Initialize, because Initialize runs the whole
        /// calculation.
        /// </summary>
        public GrayZoneData(ReferencePoints refPoints, double outlierDistance)
        {
            m_outlierDaylight = outlierDistance;
            m_outlierF = outlierDistance;
            m_outlierI = outlierDistance;
            m_outlierH = outlierDistance;
            m_outlierLeftDaylight = outlierDistance;
            m_outlierTopDaylight = outlierDistance;
            m_outlierLeftAH = outlierDistance;

            Initialize(refPoints);
        }

        /// <summary>
        /// Takes a separate outlier value for each side. PlotGrayZone treats each value as a
        /// squared distance in grid cells, so a value of 64 moves that side sqrt(64) = 8 cells away
        /// from its reference line.
        /// </summary>
        public GrayZoneData(ReferencePoints refPoints, double outlierDay, double outlierF, double outlierI, double outlierH, double outlierLeftDay, double outlierTopDay, double outlierLeftAH)
        {
            m_outlierDaylight = outlierDay;
            m_outlierF = outlierF;
            m_outlierI = outlierI;
            m_outlierH = outlierH;
            m_outlierLeftDaylight = outlierLeftDay;
            m_outlierTopDaylight = outlierTopDay;
            m_outlierLeftAH = outlierLeftAH;

            Initialize(refPoints);
        }

        /// <summary>
        /// Default outliers, read as squared cell counts: 256 places the right sides and the H and
        /// F offsets 16 cells out, 248 places the left and top daylight sides about 15.7 cells out,
        /// and 100 places the left A/H sides 10 cells out.
        /// </summary>
        public GrayZoneData(ReferencePoints refPts)
        {
            m_outlierDaylight = 256;
            m_outlierF = 256;
            m_outlierI = 256;
            m_outlierH = 256;
            m_outlierLeftDaylight = 248;
            m_outlierTopDaylight = 248;
            m_outlierLeftAH = 100;

            Initialize(refPts);
        }

        /// <summary>
        /// Sizes the per-point arrays by refPoints.Count and the line buffers by NumGridPoints,
        /// then computes everything. A rasterized line between two cells in 0..NumGridPoints-1 has
        /// at most NumGridPoints cells, so each line buffer has room for one line.
        /// </summary>
        private void Initialize(ReferencePoints refPoints)
        {
            m_refPoints = refPoints;
            m_RGTable = new double[refPoints.Count];
            m_BGTable = new double[refPoints.Count];
            m_RGGrid = new int[refPoints.Count];
            m_BGGrid = new int[refPoints.Count];
            m_dayLine1 = new int[refPoints.NumGridPoints, 2];
            m_dayLine2 = new int[refPoints.NumGridPoints, 2];
            m_A_HLine = new int[refPoints.NumGridPoints, 2];
            m_FALine = new int[refPoints.NumGridPoints, 2];
            m_day_3RG = new int[refPoints.NumGridPoints];
            m_day_3BG = new int[refPoints.NumGridPoints];
            m_FLine = new int[refPoints.NumGridPoints, 2];
            m_day_FLine = new int[refPoints.NumGridPoints, 2];
            m_dayLine = new int[refPoints.NumGridPoints, 2];
            m_ALine = new int[refPoints.NumGridPoints, 2];
            m_HLine = new int[refPoints.NumGridPoints, 2];
            m_RG_BGGrid = new double[refPoints.NumGridPoints + 1];

            m_numDay1 = 0;
            m_numDay2 = 0;
            m_numALight = 0;
            m_numFALine = 0;
            m_numFLine = 0;
            m_numDay_FLine = 0;
            m_numDay = 0;
            m_numA = 0;
            m_numH = 0;

            // Resets every vertex to the origin, so an invalid reference set, where Calculate
            // stops before PlotGrayZone, leaves all vertices at (0, 0).
            m_D75Right.X = 0; m_D75Right.Y = 0;
            m_D75Left.X = 0; m_D75Left.Y = 0;
            m_D65Right.X = 0; m_D65Right.Y = 0;
            m_D65Left.X = 0; m_D65Left.Y = 0;
            m_D50Right.X = 0; m_D50Right.Y = 0;
            m_D50Left.X = 0; m_D50Left.Y = 0;
            m_D50FRight.X = 0; m_D50FRight.Y = 0;
            m_D50FLeft.X = 0; m_D50FLeft.Y = 0;
            m_CWRight.X = 0; m_CWRight.Y = 0;
            m_CWLeft.X = 0; m_CWLeft.Y = 0;
            m_TL84Right.X = 0; m_TL84Right.Y = 0;
            m_TL84Left.X = 0; m_TL84Left.Y = 0;
            m_A_FRight.X = 0; m_A_FRight.Y = 0;
            m_A_FLeft.X = 0; m_A_FLeft.Y = 0;
            m_A_HRight.X = 0; m_A_HRight.Y = 0;
            m_A_HLeft.X = 0; m_A_HLeft.Y = 0;
            m_HRight.X = 0; m_HRight.Y = 0;
            m_HLeft.X = 0; m_HLeft.Y = 0;
            m_D75Top.X = 0; m_D75Top.Y = 0;
            m_CWTop.X = 0; m_CWTop.Y = 0;
            m_TL84Top.X = 0; m_TL84Top.Y = 0;
            m_HTop.X = 0; m_HTop.Y = 0;

            Calculate();
        }

        /// <summary>
        /// Fills one polygon and ignores any exception it raises, so one shape that fails to draw
        /// does not stop the shapes after it in Plot.
        /// </summary>
        public void FillPolygon(Graphics graphics, Brush brush, PointF[] points)
        {
            try
            {
                graphics.FillPolygon(brush, points);
            }
            catch { } // Suppress exception
        }

        /// <summary>
        /// Same as FillPolygon, but draws a smooth closed curve through the points. With three
        /// points this gives the rounded caps on the zone ends.
        /// </summary>
        public void FillClosedCurve(Graphics graphics, Brush brush, PointF[] points)
        {
            try
            {
                graphics.FillClosedCurve(brush, points);
            }
            catch { } // Suppress exception
        }

        /// <summary>
        /// Maps a data-space point to pixels in two steps. GetPositionFromAxis gives the position
        /// on each axis of the named chart area, and GetAbsolutePoint turns that position into
        /// device pixels.
        /// </summary>
        private PointF GetAbsolutePoint(string name, ChartGraphics g, PointD p)
        {
            float x = (float)g.GetPositionFromAxis(name, AxisName.X, p.X);
            float y = (float)g.GetPositionFromAxis(name, AxisName.Y, p.Y);

            return g.GetAbsolutePoint(new PointF(x, y));
        }

        /// <summary>
        /// Acts only when the geometry is valid and the element being painted is a ChartArea. It
        /// always draws into the first chart area, whatever element raised the event.
        /// </summary>
        public void Plot(ChartPaintEventArgs args)
        {
            if (m_valid && args.ChartElement.GetType() == typeof(ChartArea))
            {
                try
                {
                    ChartArea area = args.Chart.ChartAreas[0];
                    if (area != null)
                    {
                        // Axis maxima only grow, to D75Top.Y and HTop.X, so the top daylight cap
                        // and the horizon cap stay on screen. An axis that is already larger is
                        // kept as it is.
                        double maxX = (float)area.AxisX.Maximum;
                        double maxY = (float)area.AxisY.Maximum;
                        // adjust max according to gray zone data
                        if (maxY < m_D75Top.Y)
                        {
                            maxY = m_D75Top.Y;
                        }
                        if (maxX < m_HTop.X)
                        {
                            maxX = m_HTop.X;
                        }
                        area.AxisX.Maximum = maxX;
                        area.AxisY.Maximum = maxY;

                        PointF d75Top = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D75Top);
                        PointF d75Right = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D75Right);
                        PointF d75Left = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D75Left);
                        PointF cwTop = GetAbsolutePoint(area.Name, args.ChartGraphics, m_CWTop);
                        PointF cwRight = GetAbsolutePoint(area.Name, args.ChartGraphics, m_CWRight);
                        PointF cwLeft = GetAbsolutePoint(area.Name, args.ChartGraphics, m_CWLeft);
                        PointF tl84Top = GetAbsolutePoint(area.Name, args.ChartGraphics, m_TL84Top);
                        PointF tl84Right = GetAbsolutePoint(area.Name, args.ChartGraphics, m_TL84Right);
                        PointF tl84Left = GetAbsolutePoint(area.Name, args.ChartGraphics, m_TL84Left);
                        PointF hTop = GetAbsolutePoint(area.Name, args.ChartGraphics, m_HTop);
                        PointF hRight = GetAbsolutePoint(area.Name, args.ChartGraphics, m_HRight);
                        PointF hLeft = GetAbsolutePoint(area.Name, args.ChartGraphics, m_HLeft);
                        PointF d65Right = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D65Right);
                        PointF d65Left = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D65Left);
                        PointF d50Right = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D50Right);
                        PointF d50Left = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D50Left);
                        PointF d50FRight = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D50FRight);
                        PointF d50FLeft = GetAbsolutePoint(area.Name, args.ChartGraphics, m_D50FLeft);
                        PointF aFRight = GetAbsolutePoint(area.Name, args.ChartGraphics, m_A_FRight);
                        PointF aFLeft = GetAbsolutePoint(area.Name, args.ChartGraphics, m_A_FLeft);
                        PointF aHRight = GetAbsolutePoint(area.Name, args.ChartGraphics, m_A_HRight);
                        PointF aHLeft = GetAbsolutePoint(area.Name, args.ChartGraphics, m_A_HLeft);
                        Brush solidBrush = new SolidBrush(WPFUtilities.QCColorToDrawingColor(COLOR));
                        // The element's Position is in percent of the chart size. For example, a
                        // chart 800 pixels wide with Position.X = 10 gives x = 80. The resulting
                        // rectangle is used as the clip.
                        int x = (int)(args.Chart.Width * args.Position.X / 100f);
                        int y = (int)(args.Chart.Height * args.Position.Y / 100f);
                        int w = (int)(args.Chart.Width * args.Position.Width / 100f);
                        int h = (int)(args.Chart.Height * args.Position.Height / 100f);
                        Rectangle rect = new Rectangle(x, y, w, h);

                        // The previous clip is saved here and restored after drawing, so the fills
                        // do not spill outside the chart area and later painting is not clipped.
                        Region currentClip = args.ChartGraphics.Graphics.Clip;
                        Region areaClip = new Region(rect);
                        args.ChartGraphics.Graphics.Clip = areaClip;

                        // daylight
                        PointF[] daylightPoints = { d75Right, d65Right, d50Right, d50FRight, aFRight, aHRight, hRight, hLeft, aHLeft, aFLeft, d50FLeft, d50Left, d65Left, d75Left };
                        // Walks down the right-hand vertices from D75 to H, then back up the
                        // left-hand side, giving one polygon that covers the daylight, A and H
                        // band.
                        FillPolygon(args.ChartGraphics.Graphics, solidBrush, daylightPoints);

                        // misleading color
                        PointF[] misleadPoints = { tl84Right, cwRight, cwLeft, tl84Left };
                        // Quadrilateral between the offset F line ends on both sides. The two caps
                        // drawn next round off its TL84 and CW ends.
                        FillPolygon(args.ChartGraphics.Graphics, solidBrush, misleadPoints);

                        // TL84
                        PointF[] tl84Points = { tl84Right, tl84Top, tl84Left };
                        // Each cap is a closed curve through the two side vertices and the top
                        // vertex that GetClosedCurveCoords placed off their midpoint.
                        FillClosedCurve(args.ChartGraphics.Graphics, solidBrush, tl84Points);
                        // CW
                        PointF[] cwPoints = { cwRight, cwTop, cwLeft };
                        FillClosedCurve(args.ChartGraphics.Graphics, solidBrush, cwPoints);
                        // Daylight
                        PointF[] d75Points = { d75Right, d75Top, d75Left };
                        FillClosedCurve(args.ChartGraphics.Graphics, solidBrush, d75Points);
                        // horizon
                        PointF[] horizonPoints = { hRight, hTop, hLeft };
                        FillClosedCurve(args.ChartGraphics.Graphics, solidBrush, horizonPoints);

                        args.ChartGraphics.Graphics.Clip = currentClip;
                        areaClip.Dispose();
                        currentClip.Dispose();
                        solidBrush.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while plotting is shown to the user. A fixed text is used when
                    // the exception carries no message.
                    if (!string.IsNullOrWhiteSpace(ex.Message))
                    {
                        Message.Show(ex.Message);
                    }
                    else
                    {
                        Message.Show("Exception occurred while plotting gray zone or misleading color zone.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns two point chains that both start at D65Left and end at HLeft. Chain 0 runs over
        /// the top daylight cap, down the right side and round the horizon cap. Chain 1 runs down
        /// the left daylight side and through the CW and TL84 vertices. When the geometry is
        /// invalid, both lists are empty.
        /// </summary>
        public List<PointD>[] Points
        {
            get
            {
                List<PointD>[] pts = new List<PointD>[2]
                {
                    new List<PointD>(),
                    new List<PointD>()
                };

                if (m_valid)
                {
                    pts[0].Add(m_D65Left);
                    pts[0].Add(m_D75Left);
                    pts[0].Add(m_D75Top);
                    pts[0].Add(m_D75Right);
                    pts[0].Add(m_D65Right);
                    pts[0].Add(m_D50Right);
                    pts[0].Add(m_D50FRight);
                    pts[0].Add(m_TL84Top);
                    pts[0].Add(m_A_FRight);
                    pts[0].Add(m_A_HRight);
                    pts[0].Add(m_HRight);
                    pts[0].Add(m_HTop);
                    pts[0].Add(m_HLeft);

                    pts[1].Add(m_D65Left);
                    pts[1].Add(m_D50Left);
                    pts[1].Add(m_D50FLeft);
                    pts[1].Add(m_CWTop);
                    pts[1].Add(m_CWRight);
                    pts[1].Add(m_TL84Right);
                    pts[1].Add(m_A_FLeft);
                    pts[1].Add(m_A_HLeft);
                    pts[1].Add(m_HLeft);
                }

                return pts;
            }
        }

        public ReferencePoints ReferencePoints
        {
            get { return m_refPoints; }
        }

        /// <summary>
        /// Pads the left edge by 5% of the span from D75Left.X to HTop.X. For example, D75Left.X =
        /// 0.3 and HTop.X = 0.9 give 0.3 - 0.03 = 0.27. When invalid, all vertices are zero and
        /// this returns 0.
        /// </summary>
        public double MinX
        {
            get
            {
                return m_D75Left.X - (m_HTop.X - m_D75Left.X) * 0.05f;
            }
        }

        /// <summary>
        /// Takes HLeft.Y as the lowest vertex, with no padding.
        /// </summary>
        public double MinY
        {
            get
            {
                return m_HLeft.Y;
            }
        }

        public double MaxX
        {
            get
            {
                return m_HTop.X;
            }
        }

        /// <summary>
        /// Pads the top edge by 5% of the vertical span between HLeft.Y and D75Top.Y, mirroring the
        /// padding in MinX.
        /// </summary>
        public double MaxY
        {
            get
            {
                return m_D75Top.Y + (m_D75Top.Y - m_HLeft.Y) * 0.05f;
            }
        }

        /// <summary>
        /// The outlier getters return the values given to the constructor unchanged. PlotGrayZone
        /// reads them through these properties.
        /// </summary>
        public double OutlierDaylight
        {
            get { return m_outlierDaylight; }
        }

        public double OutlierF
        {
            get { return m_outlierF; }
        }

        public double OutlierI
        {
            get { return m_outlierI; }
        }

        public double OutlierH
        {
            get { return m_outlierH; }
        }

        public double OutlierLeftDaylight
        {
            get { return m_outlierLeftDaylight; }
        }

        public double OutlierTopDaylight
        {
            get { return m_outlierTopDaylight; }
        }

        public double OutlierLeftAH
        {
            get { return m_outlierLeftAH; }
        }

        /// <summary>
        /// Builds the grid edges, snaps each reference point to a cell index, and then, only if the
        /// data is valid, rasterizes the nine reference lines and derives the vertices. All later
        /// geometry works in cell indices, not raw chromaticity values.
        /// </summary>
        private void Calculate()
        {
            int i, j;
            double rg, bg, r1, b1, r2, b2;

            double minval = m_refPoints.Min;
            double maxval = m_refPoints.Max;
            // The grid has NumGridPoints + 1 edges from Min to Max. With Min = 0, Max = 10 and 10
            // grid points, delta is 1 and the edges are 0, 1, ..., 10. The edges are built by
            // repeated addition, so the last one may differ slightly from Max.
            double delta = (maxval - minval) / m_refPoints.NumGridPoints;
            m_RG_BGGrid[0] = minval;
            for (i = 1; i <= m_refPoints.NumGridPoints; i++)
            {
                m_RG_BGGrid[i] = m_RG_BGGrid[i - 1] + delta;
            }

            // A single point with both RG and BG positive is enough to mark the data valid. Points
            // that fail this test are still snapped.
            m_valid = false;

            for (i = 0; i < m_refPoints.Count; i++)
            {
                PointD p = m_refPoints[i];
                rg = p.X;
                bg = p.Y;

                if (rg > 0 && bg > 0)
                {
                    m_valid = true;
                }

                // calculate RGGrid
                if (rg < minval)
                {
                    // Values below the grid clamp to cell 0, and values at or above Max clamp to
                    // the last cell, so every index lies in 0..NumGridPoints-1.
                    m_RGGrid[i] = 0;
                }
                else if (rg >= maxval)
                {
                    m_RGGrid[i] = m_refPoints.NumGridPoints - 1;
                }
                else
                {
                    for (j = 0; j < m_refPoints.NumGridPoints; j++)
                    {
                        // Finds the edge pair around the value. The value then snaps to whichever
                        // edge is nearer, and an exact tie goes to j + 1, but never past the last
                        // cell.
                        if ((rg - m_RG_BGGrid[j]) * (rg - m_RG_BGGrid[j + 1]) <= 0)
                        {
                            // With the edges 0..10 from above, rg = 3.4 lies between edges 3 and 4
                            // and is nearer 3, giving cell 3. rg = 3.5 is a tie and gives cell 4.
                            // rg = 9.7 would give 10, which is capped to 9.
                            if ((rg - m_RG_BGGrid[j]) < (m_RG_BGGrid[j + 1] - rg))
                            {
                                m_RGGrid[i] = j;
                                break;
                            }
                            else
                            {
                                m_RGGrid[i] = Math.Min(j + 1, m_refPoints.NumGridPoints - 1);
                                break;
                            }
                        }
                    }
                }

                // calculate BGGrid
                if (bg < minval)
                {
                    m_BGGrid[i] = 0;
                }
                else if (bg >= maxval)
                {
                    m_BGGrid[i] = m_refPoints.NumGridPoints - 1;
                }
                else
                {
                    for (j = 0; j < m_refPoints.NumGridPoints; j++)
                    {
                        if ((bg - m_RG_BGGrid[j]) * (bg - m_RG_BGGrid[j + 1]) <= 0)
                        {
                            if ((bg - m_RG_BGGrid[j]) < (m_RG_BGGrid[j + 1] - bg))
                            {
                                m_BGGrid[i] = j;
                                break;
                            }
                            else
                            {
                                m_BGGrid[i] = Math.Min(j + 1, m_refPoints.NumGridPoints - 1);
                                break;
                            }
                        }
                    }
                }
            }

            // Invalid data stops here, so the line buffers and vertices keep their reset values.
            if (m_valid)
            {
                // Snapped reference point 5 is used below only through midpoints with points 3 and
                // 7. Midpoints can be half-integers, which CalculateReferenceLines truncates to
                // start its walk.
                double R2p50RG = m_RGGrid[5];
                double R2p50BG = m_BGGrid[5];

                // add correlated color temp day1 (day1)
                r1 = m_RGGrid[1];
                b1 = m_BGGrid[1];
                r2 = m_RGGrid[2];
                b2 = m_BGGrid[2];
                // Each call fills one line buffer and its count with the cells from the first
                // point to the second. Buffer entry 0 always holds the first point's end, and
                // GetParallelLineCoords depends on that order.
                CalculateReferenceLines(r1, b1, r2, b2, m_dayLine1, ref m_numDay1);

                // add correlated color temp day2 (day2)
                r1 = m_RGGrid[2];
                b1 = m_BGGrid[2];
                r2 = m_RGGrid[3];
                b2 = m_BGGrid[3];
                CalculateReferenceLines(r1, b1, r2, b2, m_dayLine2, ref m_numDay2);

                // add correlated color temp Day_F
                r1 = m_RGGrid[3];
                b1 = m_BGGrid[3];
                r2 = m_RGGrid[5];
                b2 = m_BGGrid[5];
                CalculateReferenceLines(r1, b1, r2, b2, m_day_FLine, ref m_numDay_FLine);

                // add correlated color temp FLine
                r1 = m_RGGrid[6];
                b1 = m_BGGrid[6];
                r2 = m_RGGrid[4];
                b2 = m_BGGrid[4];
                // The F line runs from point 6 to point 4, so its first end becomes the TL84
                // vertices and its last end the CW vertices in PlotGrayZone.
                CalculateReferenceLines(r1, b1, r2, b2, m_FLine, ref m_numFLine);

                // add correlated color temp FA
                r1 = m_RGGrid[5];
                b1 = m_BGGrid[5];
                r2 = m_RGGrid[7];
                b2 = m_BGGrid[7];
                CalculateReferenceLines(r1, b1, r2, b2, m_FALine, ref m_numFALine);

                // add correlated color temp A'light
                r1 = m_RGGrid[7];
                b1 = m_BGGrid[7];
                r2 = m_RGGrid[8];
                b2 = m_BGGrid[8];
                CalculateReferenceLines(r1, b1, r2, b2, m_A_HLine, ref m_numALight);

                // Add Line between Day_3 & P2(50) for Deciding Outlier Points in Far Daylight
                r1 = m_RGGrid[3];
                b1 = m_BGGrid[3];
                // The segments from here on start or end at midpoints. m_dayLine ends halfway
                // between points 3 and 5, m_ALine runs from halfway between 5 and 7 to halfway
                // between 7 and 8, and m_HLine continues from there to point 8.
                r2 = (R2p50RG + m_RGGrid[3]) / 2;
                b2 = (R2p50BG + m_BGGrid[3]) / 2;
                CalculateReferenceLines(r1, b1, r2, b2, m_dayLine, ref m_numDay);

                //Add Line between P2(50)  & D
                r1 = (R2p50RG + m_RGGrid[7]) / 2;
                b1 = (R2p50BG + m_BGGrid[7]) / 2;
                r2 = 0.5 * (m_RGGrid[7] + m_RGGrid[8]);
                b2 = 0.5 * (m_BGGrid[7] + m_BGGrid[8]);
                CalculateReferenceLines(r1, b1, r2, b2, m_ALine, ref m_numA);

                //Add Line between D & Horizon H
                r1 = 0.5 * (m_RGGrid[7] + m_RGGrid[8]);
                b1 = 0.5 * (m_BGGrid[7] + m_BGGrid[8]);
                r2 = m_RGGrid[8];
                b2 = m_BGGrid[8];
                CalculateReferenceLines(r1, b1, r2, b2, m_HLine, ref m_numH);

                PlotGrayZone();
            }
        }

        /// <summary>
        /// Rasterizes a segment between two cell positions. It steps one cell at a time along
        /// whichever axis changes more and rounds the other coordinate. The cells are written into
        /// lineData starting from the first point, and numLineData gets the cell count.
        /// </summary>
        private void CalculateReferenceLines(double r1, double b1, double r2, double b2, int[,] lineData, ref int numLineData)
        {
            int i;
            double slope;

            // Ties go to the RG branch. Equal endpoints therefore land here with slope 0, take the
            // descending loop once, and give a count of 1.
            if (Math.Abs(r1 - r2) >= Math.Abs(b1 - b2))
            {
                if ((r1 - r2) == 0)
                {
                    slope = 0;
                }
                else
                {
                    slope = (b1 - b2) / (r1 - r2);
                }
                if (r1 < r2)
                {
                    for (i = (int)r1; i <= (int)r2; i++)
                    {
                        lineData[i - (int)r1, 0] = i;
                        // Adding 0.5 before truncating rounds half up. For example, (2,3) to (6,5)
                        // has slope 0.5 and gives cells (2,3), (3,4), (4,4), (5,5), (6,5), a count
                        // of 5.
                        lineData[i - (int)r1, 1] = (int)(slope * (i - r1) + b1 + 0.5);
                    }
                    numLineData = (int)r2 - (int)r1 + 1;
                }
                else
                {
                    // When r1 > r2 the walk runs downward, so index 0 still holds the r1 end and
                    // the buffer keeps the order of the arguments.
                    for (i = (int)r1; i >= (int)r2; i--)
                    {
                        lineData[(int)r1 - i, 0] = i;
                        lineData[(int)r1 - i, 1] = (int)(slope * (i - r1) + b1 + 0.5);
                    }
                    numLineData = (int)r1 - (int)r2 + 1;
                }
            }
            else
            {
                // BG changes more here, so the walk steps over BG and solves for RG, with the
                // slope taken as dRG/dBG.
                if ((b1 - b2) == 0)
                {
                    slope = 0;
                }
                else
                {
                    slope = (r1 - r2) / (b1 - b2);
                }
                // The direction is chosen so that index 0 holds the b1 end, as in the RG branch.
                if (b2 > b1)
                {
                    for (i = (int)b1; i <= (int)b2; i++)
                    {
                        lineData[i - (int)b1, 0] = (int)(slope * (i - b1) + r1 + 0.5);
                        lineData[i - (int)b1, 1] = i;
                    }
                    numLineData = (int)b2 - (int)b1 + 1;
                }
                else
                {
                    for (i = (int)b1; i >= (int)b2; i--)
                    {
                        lineData[(int)b1 - i, 0] = (int)(slope * (i - b1) + r1 + 0.5);
                        lineData[(int)b1 - i, 1] = i;
                    }
                    numLineData = (int)b1 - (int)b2 + 1;
                }
            }
        }

        /// <summary>
        /// Turns the rasterized lines into zone vertices by offsetting each line's end cells
        /// sideways. The call order matters, because neighbouring segments share a vertex field and
        /// the later call overwrites it.
        /// </summary>
        private void PlotGrayZone()
        {
            double delta = (m_refPoints.Max - m_refPoints.Min) / m_refPoints.NumGridPoints;

            // The outliers are squared distances in cells: sqrt(256) = 16 cells, and with a delta
            // of 0.01 that is 0.16 in chart units.
            double outlierDaylightDist = Math.Sqrt(OutlierDaylight) * delta;
            double outlierFDist = Math.Sqrt(OutlierF) * delta;
            double outlierIDist = Math.Sqrt(OutlierI) * delta;
            double outlierHDist = Math.Sqrt(OutlierH) * delta;
            double outlierLeftDaylightDist = Math.Sqrt(OutlierLeftDaylight) * delta;
            double outlierTopDaylightDist = Math.Sqrt(OutlierTopDaylight) * delta;
            double outlierLeftAHDist = Math.Sqrt(OutlierLeftAH) * delta;

            GetParallelLineCoords(m_dayLine1, ref m_numDay1, m_RG_BGGrid, outlierDaylightDist, ref m_D75Right, ref m_D65Right);
            GetParallelLineCoords(m_dayLine2, ref m_numDay2, m_RG_BGGrid, outlierDaylightDist, ref m_D65Right, ref m_D50Right);
            GetParallelLineCoords(m_dayLine, ref m_numDay, m_RG_BGGrid, outlierDaylightDist, ref m_D50Right, ref m_D50FRight);
            // A negative distance offsets to the other side of the line, and the left side uses
            // its own outlier.
            GetParallelLineCoords(m_dayLine1, ref m_numDay1, m_RG_BGGrid, -outlierLeftDaylightDist, ref m_D75Left, ref m_D65Left);
            GetParallelLineCoords(m_dayLine2, ref m_numDay2, m_RG_BGGrid, -outlierLeftDaylightDist, ref m_D65Left, ref m_D50Left);
            GetParallelLineCoords(m_dayLine, ref m_numDay, m_RG_BGGrid, -outlierLeftDaylightDist, ref m_D50Left, ref m_D50FLeft);
            // The top vertex sits off the midpoint of D75Right and D75Left, offset the opposite
            // way to HTop, which gives the daylight cap.
            GetClosedCurveCoords(m_D75Right, m_D75Left, -outlierTopDaylightDist, ref m_D75Top);

            // m_A_HRight and m_A_HLeft are set here as the end of the A line, then overwritten by
            // the H line calls below as that line's start.
            GetParallelLineCoords(m_ALine, ref m_numA, m_RG_BGGrid, outlierIDist, ref m_A_FRight, ref m_A_HRight);
            GetParallelLineCoords(m_ALine, ref m_numA, m_RG_BGGrid, -outlierLeftAHDist, ref m_A_FLeft, ref m_A_HLeft);
            GetParallelLineCoords(m_HLine, ref m_numH, m_RG_BGGrid, outlierHDist, ref m_A_HRight, ref m_HRight);
            GetParallelLineCoords(m_HLine, ref m_numH, m_RG_BGGrid, -outlierLeftAHDist, ref m_A_HLeft, ref m_HLeft);
            GetClosedCurveCoords(m_HRight, m_HLeft, outlierHDist, ref m_HTop);

            // Both sides of the F line use the same outlier distance, giving a band of equal width
            // on each side.
            GetParallelLineCoords(m_FLine, ref m_numFLine, m_RG_BGGrid, outlierFDist, ref m_TL84Right, ref m_CWRight);
            GetParallelLineCoords(m_FLine, ref m_numFLine, m_RG_BGGrid, -outlierFDist, ref m_TL84Left, ref m_CWLeft);
            // The CW and TL84 caps are offset in opposite directions, so each one bulges away from
            // the other end of the band.
            GetClosedCurveCoords(m_CWRight, m_CWLeft, -outlierFDist, ref m_CWTop);
            GetClosedCurveCoords(m_TL84Right, m_TL84Left, outlierFDist, ref m_TL84Top);
        }

        /// <summary>
        /// Returns all 22 vertices in a fixed order, grouped by right, left and top. They are all
        /// zero when the data was invalid.
        /// </summary>
        public PointD[] GetGrayZonePoints()
        {
            return new PointD[]{
                m_D75Right, m_D75Left, m_D75Top, m_D65Right, m_D65Left, m_D50Right, m_D50Left,
                m_D50FRight, m_D50FLeft, m_CWRight, m_CWLeft, m_CWTop, m_TL84Right, m_TL84Left,
                m_TL84Top, m_A_FRight, m_A_FLeft, m_A_HRight, m_A_HLeft, m_HRight, m_HLeft, m_HTop};
        }

        private void CalculateMinDistance(int[] RGGrid, int[] BGGrid, ref int minDist, int x, int y)
        {
            for (int j = 0; j < 10; j++)
            {
                int delx = RGGrid[j];
                int dely = BGGrid[j];

                int dist = (x - delx) * (x - delx) + (y - dely) * (y - dely);

                if (minDist > dist)
                {
                    minDist = dist;
                }
            }
        }

        private void CalculateMinDistance(int[,] lineData, ref int numLineData, ref int minDist, int x, int y)
        {
            for (int j = 1; j < numLineData - 1; j++)
            {
                int delx = lineData[j, 0];
                int dely = lineData[j, 1];

                int dist = (x - delx) * (x - delx) + (y - dely) * (y - dely);

                if (minDist > dist)
                {
                    minDist = dist;
                }
            }
        }

        /// <summary>
        /// Takes the first and last cells of a rasterized line, uses the centre of each cell in
        /// chart units, and moves both centres by dist along the line's perpendicular. The count is
        /// only read. Cell indices are at most NumGridPoints-1, so ix + 1 stays inside the grid
        /// edge array.
        /// </summary>
        private void GetParallelLineCoords(int[,] lineData, ref int numLineData, double[] rgBgGrid, double dist, ref PointD p1, ref PointD p2)
        {
            int ix, iy;
            double p1X, p1Y, p2X, p2Y;

            ix = lineData[0, 0];
            iy = lineData[0, 1];
            // The cell centre is the average of its two edges. For cell 3 on the edges 0..10 this
            // is 3.5.
            p1X = 0.5 * (rgBgGrid[ix] + rgBgGrid[ix + 1]);
            p1Y = 0.5 * (rgBgGrid[iy] + rgBgGrid[iy + 1]);
            ix = lineData[numLineData - 1, 0];
            iy = lineData[numLineData - 1, 1];
            p2X = 0.5 * (rgBgGrid[ix] + rgBgGrid[ix + 1]);
            p2Y = 0.5 * (rgBgGrid[iy] + rgBgGrid[iy + 1]);

            // A vertical line shifts in X and a horizontal line shifts in Y. A sloped line falls
            // through to the general case below.
            if (p1X == p2X)
            {
                p1.X = p1X + dist;
                p1.Y = p1Y;
                p2.X = p2X + dist;
                p2.Y = p2Y;
            }
            else if (p2Y == p1Y)
            {
                p1.X = p1X;
                p1.Y = p1Y + dist;
                p2.X = p2X;
                p2.Y = p2Y + dist;
            }
            else
            {
                // The perpendicular slope is m = -1/slope, and X moves by dist / sqrt(1 + m²), so
                // the step has length |dist|. For slope 1, m = -1, and dist = √2 gives a step of
                // +1 in X and -1 in Y. A positive dist always increases X.
                double slope = (p2Y - p1Y) / (p2X - p1X);
                slope = -1 / slope;
                p1.X = p1X + dist / Math.Sqrt(1 + Math.Pow(slope, 2));
                p1.Y = slope * (p1.X - p1X) + p1Y;
                p2.X = p2X + dist / Math.Sqrt(1 + Math.Pow(slope, 2));
                p2.Y = slope * (p2.X - p2X) + p2Y;
            }
        }

        /// <summary>
        /// Places a point at distance dist from the midpoint of p1 and p2, along their
        /// perpendicular, using the same sign rules as GetParallelLineCoords. Plot uses this point
        /// as the apex of a rounded cap.
        /// </summary>
        private void GetClosedCurveCoords(PointD p1, PointD p2, double dist, ref PointD p3)
        {
            double midX = (p1.X + p2.X) / 2;
            double midY = (p1.Y + p2.Y) / 2;

            if (p2.X == p1.X)
            {
                p3.X = midX + dist;
                p3.Y = midY;
            }
            else if (p2.Y == p1.Y)
            {
                p3.X = midX;
                p3.Y = midY + dist;
            }
            else
            {
                double slope = (p2.Y - p1.Y) / (p2.X - p1.X);
                slope = -1 / slope;
                p3.X = midX + dist / Math.Sqrt(1 + Math.Pow(slope, 2));
                p3.Y = slope * (p3.X - midX) + midY;
            }
        }

        /// <summary>
        /// One fill colour shared by every instance. The field is static and writable, so changing
        /// it affects all later Plot calls.
        /// </summary>
        public static QCColor COLOR = new QCColor(128, 211, 211, 211);

        /// <summary>
        /// The reference set this geometry was built from, returned by the ReferencePoints
        /// property.
        /// </summary>
        private ReferencePoints m_refPoints;

        // temporary variables for plot
        private bool m_valid;
        private double[] m_RGTable, m_BGTable;
        /// <summary>
        /// The NumGridPoints + 1 grid edges in chart units. Cell k spans edges k and k + 1.
        /// </summary>
        private double[] m_RG_BGGrid;
        /// <summary>
        /// The snapped cell index of each reference point, filled in the same order as the
        /// reference set.
        /// </summary>
        private int[] m_RGGrid, m_BGGrid, m_day_3RG, m_day_3BG;
        /// <summary>
        /// Line buffers of rasterized cells. Each one is read only up to its matching count in the
        /// next field.
        /// </summary>
        private int[,] m_dayLine1, m_dayLine2, m_day_FLine, m_dayLine, m_ALine, m_HLine, m_A_HLine, m_FALine, m_FLine;
        private int m_numDay1, m_numDay2, m_numALight, m_numFALine, m_numFLine, m_numDay_FLine, m_numDay, m_numA, m_numH;

        // results of  calculating gray&misleading zone
        private double m_outlierDaylight;
        private double m_outlierF;
        private double m_outlierI;
        private double m_outlierH;
        private double m_outlierLeftDaylight;
        private double m_outlierTopDaylight;
        private double m_outlierLeftAH;

        /// <summary>
        /// The zone vertices in chart units, all set by PlotGrayZone and kept from construction on.
        /// </summary>
        private PointD m_D75Right, m_D75Left, m_D65Right, m_D65Left, m_D50Right, m_D50Left, m_D50FRight, m_D50FLeft;
        private PointD m_CWRight, m_CWLeft, m_TL84Right, m_TL84Left, m_A_FRight, m_A_FLeft, m_A_HRight, m_A_HLeft;
        private PointD m_HRight, m_HLeft, m_D75Top, m_CWTop, m_TL84Top, m_HTop;
    }
}
