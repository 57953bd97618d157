namespace ChromatixCommon
{
    /// <summary>
    /// A colour with alpha, red, green and blue channels.
    /// </summary>
    public struct QCColor
    {
        public QCColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A;
        public byte R;
        public byte G;
        public byte B;
    }
}
