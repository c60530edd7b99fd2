// Stand-in for the CAD host: its geometry types.
using System;

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// A point of the drawing.
    /// </summary>
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double DistanceTo(Point3d pt)
        {
            return Math.Sqrt((X - pt.X) * (X - pt.X) + (Y - pt.Y) * (Y - pt.Y) + (Z - pt.Z) * (Z - pt.Z));
        }
    }
}
