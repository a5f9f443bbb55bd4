/*
 * A mutable pair of double coordinates, x and y, set at construction.
 */
namespace TrackBack
{
    public class Point
    {       
        public Point(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        public double x { get; set; }

        public double y { get; set; }
    }
}
