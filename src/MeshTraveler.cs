/*
 * Moves a set of points step by step. On each non-reset solve, every point is moved by its vector
 * and then pulled toward its closest point on the mesh. Reset loads the input points as the new
 * state and sets the iteration counter to zero. Outputs are written before the update, so each
 * solve reports the state reached by the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Rhino;

namespace Heteroptera
{
    public class MeshTraveler : GH_Component
    {
        int _counter;
        /// <summary>
        /// Current point positions. On reset, this becomes the input list itself.
        /// </summary>
        List<Point3d> _stack = new List<Point3d>();
        public MeshTraveler() : base("Mesh Traveler", "MeshTraveler", "Mass additive Vector buffer, considering a mesh as a constraint", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.Agent_Surf; } }
        public override Guid ComponentGuid { get { return new Guid("{bce411fe-138e-4a81-a259-2c78756dc5b0}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Initial state points", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vectors", "V", "Vector to add to previous stack", GH_ParamAccess.list);
            pManager.AddNumberParameter("Fetter", "F", "Fetter amount (0~1)", GH_ParamAccess.item, 0.7);
            pManager.AddNumberParameter("Sensitivity", "S", "Tendency to reach the mesh from distance", GH_ParamAccess.item, 0.5);
            pManager.AddMeshParameter("Mesh", "M", "Constraining mesh", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Reset", "R", "Vacate the stack", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Points", "P", "Result Stack", GH_ParamAccess.list);
            pManager.Register_IntegerParam("Number", "N", "Iteration Number");
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttReset(this);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            List<Vector3d> vcs = new List<Vector3d>();
            double fetter = 0;
            Mesh mesh = new Mesh();
            // Overwritten by the R input, whose default is false.
            bool reset = true;
            double sensitivity = 0.5;
            DA.GetDataList(0, pts);
            DA.GetDataList(1, vcs);
            DA.GetData(2, ref fetter);
            DA.GetData(3, ref sensitivity);
            DA.GetData(4, ref mesh);
            DA.GetData(5, ref reset);
            if (reset || ((AttReset)m_attributes).Reset)
            {
                _stack = pts;
                _counter = 0;
            }
            else
            {
                DA.SetData(1, _counter);
                DA.SetDataList(0, _stack);
                // If there are fewer vectors than points, the last vector is repeated for the
                // remaining points. Extra vectors are ignored.
                while (vcs.Count < _stack.Count)
                    vcs.Add(vcs.Last());
                for (int i = 0; i < _stack.Count; i++)
                {
                    Point3d p0 = _stack[i];
                    p0 += vcs[i];

                    Point3d closest = mesh.ClosestPoint(p0);

                    Vector3d pull = closest - p0;
                    // Dividing by length^(1-S) leaves a pull of length^S toward the mesh. Example:
                    // a distance of 4 with S=0.5 gives a length of 2, and F=0.7 then moves the
                    // point 1.4 toward the mesh. S=1 pulls by the full distance times F; S=0 pulls
                    // by F units.
                    if (pull.Length > 0) pull /= Math.Pow(pull.Length, 1 - sensitivity);
                    pull *= fetter;
                    p0 += pull;
                    _stack[i] = p0;
                }
                // Counts the solves since the last reset.
                _counter++;
            }
        }
    }
}
