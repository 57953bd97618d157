using System;

namespace ChromatixCommon
{
    /// <summary>
    /// The white-balance reference points in order, with the grid they are measured on. Min and
    /// Max bound the grid on both axes, in the same units as the points, and NumGridPoints is the
    /// number of cells per axis.
    /// </summary>
    [Serializable]
    public class ReferencePoints
    {
        public ReferencePoints(PointD[] points, double min, double max, int numGridPoints)
        {
            m_points = points;
            m_min = min;
            m_max = max;
            m_numGridPoints = numGridPoints;
        }

        public PointD this[int index]
        {
            get { return m_points[index]; }
        }

        public int Count
        {
            get { return m_points.Length; }
        }

        public double Min
        {
            get { return m_min; }
        }

        public double Max
        {
            get { return m_max; }
        }

        public int NumGridPoints
        {
            get { return m_numGridPoints; }
        }

        private PointD[] m_points;
        private double m_min;
        private double m_max;
        private int m_numGridPoints;
    }
}
