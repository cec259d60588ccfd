using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JetBrains.Annotations;
using Rhino.Geometry;

namespace Heteroptera {
    /// <inheritdoc />
    /// <summary>
    ///     Represents an output of a component.
    /// </summary>
    [PublicAPI]
    public class GeometryJellum : GH_Component {
        /// <inheritdoc />
        /// <summary>
        ///     Initializes a new instance of the GeometryJellum class.
        /// </summary>
        public GeometryJellum()
            : base("Jellum Bulger", "Jellum",
                "Bulge set of points by some Jellum points\n" +
                @"Transforming Vectors are generated in 3 dimensional space by default, but you can Right click on the component and" +
                @" choose ""Planar"" mode to generate them in xy plane.",
                Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        ///     Adds a new tick box in the context menu.
        /// </summary>
        /// <param name="menu"></param>
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu) {
            Menu_AppendSeparator(menu);
            // "fito" holds the Planar flag. SolveInstance reads the same key.
            Menu_AppendItem(menu, "Planar", Menu_Clicked, true, GetValue("fito", false)).ToolTipText =
                "Generate items in XY Plane";
        }

        /// <summary>
        ///     Updates Transformation mode
        /// </summary>
        public void Menu_Clicked(object sender, EventArgs e) {
            RecordUndoEvent("fito");
            SetValue("fito", !GetValue("fito", false));
            ExpireSolution(true);
        }

        /// <summary>
        ///     Created a specialized Att for this magic
        /// </summary>
        public override void CreateAttributes() {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager manager) {
            manager.AddPointParameter("Particle", "P", "Particle to create tensor from",
                GH_ParamAccess.item);
            manager.AddPointParameter("Jellum", "J", "Jellum Points that must use as Daemon source",
                GH_ParamAccess.list);
            // With nothing connected, every Jellum point uses strength 0.8.
            manager.AddNumberParameter("Strength", "S", "The effect strength",
                GH_ParamAccess.list, new[] { 0.8 });
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager manager) {
            manager.Register_VectorParam("Vector", "V", "Tensor that can be used as transforming vector", GH_ParamAccess.item);
            manager.Register_PointParam("Result Points", "P", "P+V", GH_ParamAccess.item);
        }

        /// <summary>
        ///     This is the method that actually does the work.
        /// </summary>
        /// <param name="da">
        ///     The DataAccess component that retrieves and stores data for this instance of component.
        ///     See the DataAccess class documentation for more information.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess da) {
            var strengths = new System.Collections.Generic.List<double>();
            var particle = new Point3d();
            var jellum = new System.Collections.Generic.List<Point3d>();
            Message = GetValue("fito", false) ? "Planar" : "Three-Dimensional";
            da.GetData(0, ref particle);
            da.GetDataList(1, jellum);
            da.GetDataList(2, strengths);
            // The last strength is repeated until each Jellum point has one: three points with
            // [0.5] become [0.5, 0.5, 0.5].
            while (strengths.Count < jellum.Count)
                strengths.Add(strengths.Last());
            // Each point is paired with the strength at its own index. Strengths beyond the point
            // count are ignored.
            var weighted = jellum.Select((p, i) => new IndexedValue<Point3d, int>(p, i)).Select(x =>
                new KeyValuePair<Point3d, double>(x.Value, strengths[x.Index]));
            var result = new Vector3d(0, 0, 0);
            foreach (var x in weighted) {
                // diff points from the Jellum point toward the particle, so a positive strength
                // pushes the particle away.
                var diff = particle - x.Key;
                // This equals diff * s / |diff|², a vector of length s / |diff|. At distance 2
                // with strength 0.8 the contribution has length 0.4.
                var d = diff / (Math.Pow(diff.Length, 2) / x.Value);
                result = Vector3d.Add(result, d);
            }
            // The summed vector is multiplied by a fixed factor of 20, so a 0.4 contribution
            // becomes 8.
            var vResult = result * 20;
            // Z is dropped after summing and scaling, so a planar vector can be shorter than the
            // three-dimensional one.
            if (GetValue("fito", false))
                vResult.Z = 0;
            da.SetData(0, vResult);
            // The output point is the particle moved by the final vector.
            da.SetData(1, Point3d.Add(vResult, particle));
        }


        /// <inheritdoc />
        /// <summary>
        ///     Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.c_Jellum;

        /// <inheritdoc />
        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid =>
            new Guid("edd7d08a-7937-4adf-b7e8-6506fba733bc");
    }
}
