using System;

namespace ChromatixCommon
{
    /// <summary>
    /// A point in chromaticity units: X is R/G and Y is B/G.
    /// </summary>
    [Serializable]
    public struct PointD
    {
        public double X;
        public double Y;

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
