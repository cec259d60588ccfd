/*
 * Builds hexagonally packed point grids: rows of evenly spaced points, each odd row shifted by
 * half the spacing, with rows size·√3/2 apart. The integer overloads make raw 2D coordinates,
 * either as one flat list or as one tree branch per row under prepath. The rectangle overloads
 * derive the counts from the rectangle's size, call those, then center the grid in the rectangle
 * and map it onto its plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Grasshopper;
using Grasshopper.Kernel.Data;

namespace Heteroptera
{
    public static class HexGrider
    {
        public static List<Point2d> HexGrid(int X, int Y, double size)
        {
            List<Point2d> points = new List<Point2d>();
            // Row pitch for equilateral triangles; for example, size 2 gives about 1.732.
            double ytoy = size * Math.Sqrt(3.0 / 4.0);

            for (int j = 0; j < Y; j++)
            {
                double xshift = Utility.TernaryIf<double>(j%2==0, 0.0, size/2);
                double ypos = j * ytoy;

                for (int i = 0; i < X; i++)
                {
                    double xpos = i * size + xshift;
                    points.Add(new Point2d(xpos, ypos));
                }
            }
            return points;
        }

        public static DataTree<Point2d> HexGrid(int X, int Y, double size, GH_Path prepath)
        {
            DataTree<Point2d> points = new DataTree<Point2d>();
            double ytoy = size * Math.Sqrt(3.0 / 4.0);

            for(int j =0;j<Y;j++)
            {
                double xshift = Utility.TernaryIf<double>(j%2==0, 0.0, size/2);
                double ypos = j * ytoy;

                List<Point2d> row = new List<Point2d>();

                for (int i = 0; i < X; i++)
                {
                    double xpos = i * size + xshift;
                    row.Add(new Point2d(xpos,ypos));
                }
                
                // Row j lands in the branch formed by prepath with j appended.
                points.AddRange(row, prepath.AppendElement(j));
            }
            return points;
        }

        public static DataTree<Point3d> HexGrid(Rectangle3d r, double s, GH_Path prepath, out DataTree<double> u, out DataTree<double> v)
        {
            Plane pln = r.Plane;

            int X = (int)Math.Round(r.Width / s);
            double ytoy = Math.Sqrt(3.0 / 4.0);
            // Counts are rounded, so the grid may overshoot or undershoot; for example, a 10 by 10
            // rectangle with s 2 gives X 5 and Y round(5.77), which is 6.
            int Y = (int)Math.Round( r.Height / ytoy / s );

            DataTree<Point2d> points = HexGrid(X, Y, s, prepath);

            // A row spans (X-1)·s plus the half shift, so the leftover width is split equally; for
            // example, width 10, X 5, s 2 gives a span of 9 and a margin of 0.5.
            double xmin = r.X.Min + (r.Width - (X -0.5) * s) / 2;
            double ymin = r.Y.Min + (r.Height - (Y - 1) * s * ytoy) / 2;

            DataTree<Point3d> planePoints = new DataTree<Point3d>();

            u = new DataTree<double>(); v = new DataTree<double>();
            foreach(GH_Path path in points.Paths)
            {
                List<Point2d> pts = points.Branch(path);
                planePoints.AddRange(pts.Select( i => pln.PointAt(i.X + xmin,i.Y + ymin)), path);
                // u and v are the uncentered grid coordinates in spacing units, on the same paths
                // as the points.
                u.AddRange(pts.Select(i => i.X/s), path);
                v.AddRange(pts.Select(i => i.Y / s),path);
            }

            return planePoints;
        }

        public static List<Point3d> HexGrid(Rectangle3d r, double s)
        {
            Plane pln = r.Plane;

            int X = (int)Math.Round(r.Width / s);
            double ytoy = Math.Sqrt(3.0 / 4.0);
            int Y = (int)Math.Round(r.Height / ytoy / s);

            List<Point2d> points = HexGrid(X, Y, s);

            double xmin = r.X.Min + (r.Width - (X - 0.5) * s) / 2;
            double ymin = r.Y.Min + (r.Height - (Y - 1) * s * ytoy) / 2;

            List<Point3d> planePoints = (points.Select(i => pln.PointAt(i.X + xmin, i.Y + ymin))).ToList();

            return planePoints;
        }
    }
}
