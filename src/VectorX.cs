/*
 * Vector helpers: VectorX wraps a Vector3d and provides a colour mapping plus clamped projections.
 * Their magnitude can be sharpened by a power and damped by a Gaussian falloff. RadioVector stores
 * a vector as a radius and two angles. RadioVectorList converts a sequence to that form and
 * unwraps the angles so neighbours never differ by more than pi, letting per-angle weighted
 * averages avoid wrap-around jumps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{

    public class VectorX
    {
        private Vector3d _vector;

        public Vector3d Vector
        {
            get { return _vector; }
        }

        /// <summary>
        /// Maps each component from [-1,1] to (x+1)*127, then truncates and clamps it; for example
        /// (0,0,1) gives (127,127,254).
        /// </summary>
        public Color TensColor()
        {
            var r = (_vector.X + 1)*127;
            var g = (_vector.Y + 1)*127;
            var b = (_vector.Z + 1)*127;
            var r1 = Math.Min(Math.Max((int) r, 0), 255);
            var g1 = Math.Min(Math.Max((int) g, 0), 255);
            var b1 = Math.Min(Math.Max((int) b, 0), 255);
            return Color.FromArgb(r1, g1, b1);
        }

        public VectorX(Vector3d vector)
        {
            _vector = vector;
        }

        #region Projections

        //Default 0-ProjectOn
        public Vector3d ProjectOn(Vector3d direction)
        {
            // Unitize changes only the local copy of the struct parameter. A stored vector
            // pointing away from the direction (dot ≤ 0) gives zero.
            direction.Unitize();
            var mp = direction*Vector;
            return mp <= 0 ? Vector3d.Zero : mp*direction;
        }
        //Power 1-ProjectOn
        public Vector3d ProjectOn(Vector3d direction, double power)
        {
            direction.Unitize();
            var dt = direction*Vector;
            // ratio is the cosine of the angle to the direction, so dt becomes dt·ratio^power. At
            // length 2 and 60°, with power 2, dt = 1 and ratio = 0.5, giving 0.25; power 0
            // reproduces the plain projection.
            var ratio = dt/Vector.Length;
            if (dt > 0) dt *= Math.Pow(ratio, power + 1)/ratio;
            return dt <= 0 ? Vector3d.Zero : dt*direction;
        }

        // Gaussian(Restrict) 0-Project
        public double Gaussian(double x)
        {
            // The argument acts as the bound and the stored vector's length as the distance.
            return Gaussian(Vector.Length, x);
        }

        public Vector3d GaussianProject(double x, double bound)
        {
            return Vector*Gaussian(x, bound);
        }


        public Vector3d GaussianProject(double bound)
        {
            var nor = Vector;
            nor.Unitize();
            return nor*Gaussian(Vector.Length, bound);
        }

        public static double Gaussian(double x, double bound)
        {
            // Returns 0 for a zero bound and 1 at x = 0; otherwise exp(-(e·x/bound)²), so at x =
            // bound the value is only about 0.0006.
            return bound == 0 ? 0 : x == 0 ? 1 : GaussianUnit(x/bound);
        }

        public static double GaussianUnit(double x)
        {
            return Math.Exp(-Math.Pow(Math.E*x, 2));
        }
        
        

        //Project -- inner powered
        public Vector3d Project(Vector3d force)
        {
            // Projects force onto the stored vector, which does not need to be unit length; an
            // opposing force gives zero.
            var mp = Vector*force/Vector.SquareLength;
            return mp <= 0 ? Vector3d.Zero : mp*Vector;
        }

        public Vector3d Project(Vector3d force, double power)
        {
            var nor = Vector;
            nor.Unitize();
            var dt = nor*force;
            if (dt <= 0) return Vector3d.Zero;
            else
            {
                // Same powered sharpening as ProjectOn, with the roles swapped: here ratio is the
                // cosine relative to the force.
                var ratio = dt/(force.Length);
                dt *= Math.Pow(ratio, power + 1)/ratio;
                return dt*nor;
            }
        }

        /// <summary>
        ///     distance*ForceProjectionToVector
        ///     Powered projection + Gaussian Restriction
        /// </summary>
        public Vector3d GaussianProject(Vector3d force, double power, double distance)
        {
            // Gaussian(distance) uses distance as the bound and the stored vector's length as x.
            return Gaussian(distance)*Project(force, power);
        }

        public Vector3d GaussianProject(double distance, Vector3d force)
        {
            return Gaussian(distance)*Project(force);
        }

        public Vector3d GaussianProject(Vector3d force, double power)
        {
            // The force's own length serves as the Gaussian bound.
            return Gaussian(force.Length)*Project(force, power);
        }

        public Vector3d GaussianProject(Vector3d force)
        {
            return Gaussian(force.Length)*Project(force);
        }

        #endregion
    }

    public class RadioVector
    {

        public double Radius;
        public double Theta, Phi; //radians

        public RadioVector(double radius, double phi, double theta)
        {
            Radius = radius;
            Phi = phi;
            Theta = theta;
        }

        public RadioVector(Vector3d v)
        {
            Radius = v.Length;
            // Phi is the angle from the X axis measured in the world XY plane; Theta is the
            // elevation above XY. ToVector3d inverts this.
            Phi = Vector3d.VectorAngle(Vector3d.XAxis, v, Plane.WorldXY);
            Theta = (Math.PI/2.0) - Vector3d.VectorAngle(Vector3d.ZAxis, v);
        }

        public Vector3d ToVector3d()
        {
            return new Vector3d(
                Radius*Math.Cos(Phi)*Math.Cos(Theta),
                Radius*Math.Sin(Phi)*Math.Cos(Theta),
                Radius*Math.Sin(Theta));
        }
    }

    class RadioVectorList: List<RadioVector>
    {
        static readonly double twoPi = Math.PI*2.0;
        static readonly double pi = Math.PI;

        public RadioVectorList(IEnumerable<RadioVector> vectors):base(vectors)
        {
            ReconstAngles();
        }

        public RadioVectorList(IEnumerable<Vector3d> vectors) : base(vectors.Select(i => new RadioVector(i)))
        {
            ReconstAngles();
        }

        static double Angularsetter(double a, double b)
        {
            // Shifts b by whole turns until it lies within pi of a; for example a = 0.1 and b =
            // 6.2 gives b ≈ -0.083.
            if (Math.Abs(b - a) < pi) return b;
            if (b > a)
                while (Math.Abs(b - a) > pi) b -= twoPi;
            else
                while (Math.Abs(b - a) > pi) b += twoPi;
            return b;
        }

        void ReconstAngles()
        {
            // Works front to back, so each entry is unwrapped against its already adjusted
            // predecessor.
            for (int i = 1; i < Count; i++)
            {
                var last = this[i - 1];
                var now = this[i];
                now.Phi = Angularsetter(last.Phi, now.Phi);
                now.Theta = Angularsetter(last.Theta, now.Theta);
            }
        }

        /// <summary>
        /// Averages radius, phi and theta separately; this relies on the unwrapped angles being
        /// continuous.
        /// </summary>
        public RadioVector WeightedAverage(WAverage wAverage)
        {
            return new RadioVector
                (wAverage.Call(this.Select(i => i.Radius)),
                wAverage.Call(this.Select(i=>i.Phi)),
                wAverage.Call(this.Select(i=>i.Theta)));
        }
    }
}
