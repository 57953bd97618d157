// A stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization).
// Mono's copy of that assembly is an empty shell: adding a chart area and mapping axis values to
// the chart throw NotImplementedException, and its Chart never raises PostPaint. This plain chart
// has only what GrayZoneData and the example use: chart areas with a linear X and Y axis spanning
// the whole chart, and a PostPaint event raised for the chart and for each area. It draws no axes,
// labels, series or legends.
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum AxisName
    {
        X,
        Y
    }

    public class Axis
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    public class ChartArea
    {
        public ChartArea(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    /// <summary>
    /// A position in percent of the chart's size.
    /// </summary>
    public class ElementPosition
    {
        public ElementPosition(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }

    public class ChartGraphics
    {
        private readonly Chart m_chart;

        public ChartGraphics(Chart chart, Graphics graphics)
        {
            m_chart = chart;
            Graphics = graphics;
        }

        public Graphics Graphics { get; }

        /// <summary>
        /// Maps an axis value linearly from the axis' Minimum to Maximum onto 0 to 100 percent of the
        /// chart; Y grows upwards.
        /// </summary>
        public double GetPositionFromAxis(string chartAreaName, AxisName axis, double axisValue)
        {
            ChartArea area = m_chart.ChartAreas.Find(candidate => candidate.Name == chartAreaName);
            Axis scale = axis == AxisName.X ? area.AxisX : area.AxisY;
            double percent = (axisValue - scale.Minimum) / (scale.Maximum - scale.Minimum) * 100;
            return axis == AxisName.X ? percent : 100 - percent;
        }

        public PointF GetAbsolutePoint(PointF point)
        {
            return new PointF(point.X * m_chart.Width / 100f, point.Y * m_chart.Height / 100f);
        }
    }

    public class ChartPaintEventArgs : EventArgs
    {
        public ChartPaintEventArgs(Chart chart, object chartElement, ChartGraphics chartGraphics, ElementPosition position)
        {
            Chart = chart;
            ChartElement = chartElement;
            ChartGraphics = chartGraphics;
            Position = position;
        }

        public Chart Chart { get; }
        public object ChartElement { get; }
        public ChartGraphics ChartGraphics { get; }
        public ElementPosition Position { get; }
    }

    public class Chart : Control
    {
        public List<ChartArea> ChartAreas { get; } = new List<ChartArea>();

        public event EventHandler<ChartPaintEventArgs> PostPaint;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var graphics = new ChartGraphics(this, e.Graphics);
            var whole = new ElementPosition(0, 0, 100, 100);
            PostPaint?.Invoke(this, new ChartPaintEventArgs(this, this, graphics, whole));
            foreach (ChartArea area in ChartAreas)
            {
                PostPaint?.Invoke(this, new ChartPaintEventArgs(this, area, graphics, whole));
            }
        }
    }
}
