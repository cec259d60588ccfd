/*
 * Computes a force vector at any point from the curvature of a surface at the point on it closest
 * to that location. Setting CurvatureType or Tensity swaps the delegates that choose the
 * direction, the curvature value and how that value scales the direction, so Force only chains
 * already-chosen functions. Distance likewise picks a falloff delegate. Write and Read persist the
 * surface and the four settings through the Grasshopper serializer.
 */
using System;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Heteroptera
{
    internal class Field_SurfaceCurvature : GH_FieldElement
    {
        internal enum CurvatureTypes
        {
            Gaussian,
            Mean,
            AlphaKappa,
            BetaKappa
        }

        internal enum TensityType
        {
            Uniform,
            SignedUniform,
            Linear,
            Square,
            Exponential,
            Logarithm
        }

        /// <summary>
        /// Surface sampled on every Force call, and serialized as a byte array in Write.
        /// </summary>
        public Surface BaseSurface;

        public double _distance;

        public double Charge;

        public TensityType _tensity;

        private CurvatureTypes _curvatureType;

        /// <summary>
        /// Falloff applied to the distance between the location and its closest surface point;
        /// chosen in the Distance setter.
        /// </summary>
        private Func<double, double> Proximity;

        /// <summary>
        /// Turns a curvature sample into an unscaled force vector by combining GetForce and
        /// GetDirection.
        /// </summary>
        private Func<SurfaceCurvature, Vector3d> Booster;

        private Func<SurfaceCurvature, Vector3d> GetDirection;

        private Func<SurfaceCurvature, double> GetForce;

        public Field_SurfaceCurvature(Surface baseSurface, double distance, double charge, TensityType tensity, CurvatureTypes curvatureType)
        {
            BaseSurface = baseSurface;

            Distance = distance;
            Charge = charge;

            // Booster reads GetForce and GetDirection only when it is invoked, so setting Tensity
            // before CurvatureType still works.
            Tensity = tensity;
            CurvatureType = curvatureType;

            Limits = Box.Empty;
            IsLimited = false;
        }

        public CurvatureTypes CurvatureType
        {
            get => _curvatureType;

            set
            {
                _curvatureType = value;

                // AlphaKappa and BetaKappa follow principal direction 0 or 1, and Gaussian and
                // Mean both fall back to the surface normal.
                GetDirection = CurvatureType switch
                {
                    CurvatureTypes.AlphaKappa => x => x.Direction(0),
                    CurvatureTypes.BetaKappa => x => x.Direction(1),
                    _ => x => x.Normal,
                };

                GetForce = CurvatureType switch
                {
                    CurvatureTypes.AlphaKappa => x => x.Kappa(0),
                    CurvatureTypes.BetaKappa => x => x.Kappa(1),
                    CurvatureTypes.Gaussian => x => x.Gaussian,
                    _ => x => x.Mean
                };
            }
        }

        public TensityType Tensity
        {
            get => _tensity;

            set
            {
                _tensity = value;

                // Uniform reaches the default arm, which keeps only the sign of the curvature. For
                // example, with Linear, a curvature of 0.5, a Distance of 0 and a Charge of 2, the
                // result is the direction scaled by 0.5 × 1 × 2 = 1.
                Booster = _tensity switch
                {
                    TensityType.Linear => x => GetForce(x) * GetDirection(x),
                    TensityType.Square => x => Math.Pow(GetForce(x), 2) * GetDirection(x),
                    TensityType.SignedUniform => x => GetDirection(x),
                    TensityType.Logarithm => x => Math.Log(GetForce(x)) * GetDirection(x),
                    TensityType.Exponential => x => Math.Exp(GetForce(x)) * GetDirection(x),
                    _ => x => (GetForce(x) < 0 ? -1d : 1d) * GetDirection(x),
                };
            }
        }

        public double Distance
        {
            get => _distance;

            set
            {
                _distance = value;
                // A non-positive distance disables falloff, so every location gets full strength
                // regardless of how far it is from the surface.
                Proximity = _distance > 0 ? d => VectorX.Gaussian(d, _distance) : d => 1;
            }
        }

        public override IGH_FieldElement Duplicate() =>
            new Field_SurfaceCurvature((Surface)BaseSurface.DuplicateShallow(), Distance, Charge, Tensity, CurvatureType);

        public override Vector3d Force(Point3d location)
        {
            // The returned success flag is ignored, and u and v are used as they come back.
            BaseSurface.ClosestPoint(location, out var u, out var v);

            SurfaceCurvature sc = BaseSurface.CurvatureAt(u, v);

            var force = Booster(sc) * Proximity(sc.Point.DistanceTo(location));
            return force * Charge;
        }

        public override bool Write(GH_IWriter writer)
        {
            byte[] bytes = GH_Convert.CommonObjectToByteArray(BaseSurface);
            if (bytes != null) writer.SetByteArray("Surface", bytes);
            writer.SetDouble("Distance", Distance);
            writer.SetDouble("Charge", Charge);
            // Read casts these integers straight back to the enums, so the keys and encoding here
            // must stay in step with Read.
            writer.SetInt32("Tensity", Tensity.GetHashCode());
            writer.SetInt32("iCurvature", CurvatureType.GetHashCode());
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("Surface"))
                BaseSurface = GH_Convert.ByteArrayToCommonObject<Surface>(reader.GetByteArray("Surface"));

            Distance = reader.GetDouble("Distance");
            Charge = reader.GetDouble("Charge");
            Tensity = (TensityType)reader.GetInt32("Tensity");
            CurvatureType = (CurvatureTypes)reader.GetInt32("iCurvature");
            return true;
        }

        public override Guid ElementGuid => new Guid("{B50B2858-2F5E-4DC7-BE01-38FC4EE7B0A3}");

        public override BoundingBox BoundingBox { get; }
    }
}
