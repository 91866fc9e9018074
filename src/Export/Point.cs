namespace Export
{
    /// <summary>
    /// 三维点，包围范围的角点
    /// </summary>
    public class Point
    {
        public double x;
        public double y;
        public double z;

        public Point(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
