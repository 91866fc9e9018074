namespace Export.Entity
{
    /// <summary>
    /// 颜色，各分量 0~1
    /// </summary>
    public class RvtColor
    {
        public double r;
        public double g;
        public double b;
        public double a;

        public RvtColor(double r, double g, double b, double a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
