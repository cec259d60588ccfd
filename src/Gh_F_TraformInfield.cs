/*
 * Moves geometry through a field step by step. Each point, control point or vertex is displaced by
 * the field tensor at its current position times Force, and this repeats Iteration times, so later
 * steps sample the field where earlier steps left the geometry. SolveInstance sorts the input by
 * type name into per-type lists, runs the steps over them and outputs them. The same lists feed
 * the viewport drawing overrides, so the last result stays on screen. The Zombie and Surgery menu
 * flags are stored as component values and cached in BeforeSolveInstance. Zombie decides whether
 * each step asks for a preview redraw. Surgery decides whether curves, surfaces and meshes are
 * edited in place or copied first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using SquishyXMorphs;
using Rhino.Collections;
namespace Heteroptera
{
    public class Geometry_F_TraformInField : GH_Component
    {
        // variables
        private List<Point3d> points = new List<Point3d>();
        /// <summary>
        /// Points and lines are structs, so each step rebuilds these two lists; the other lists
        /// hold objects that are edited in place.
        /// </summary>
        private List<Line> lines = new List<Line>();
        private List<Mesh> meshes = new List<Mesh>();
        private List<NurbsCurve> curves = new List<NurbsCurve>();
        private List<NurbsSurface> surfes = new List<NurbsSurface>();
        /// <summary>
        /// Holds duplicates of the incoming twisted boxes; each step moves every point in them.
        /// </summary>
        private List<Point3dList> twisteds = new List<Point3dList>();
        
        /// <summary>
        /// Scales every displacement; for example, 0.5 halves each move.
        /// </summary>
        private double force = 1;
        private GH_Field field = new GH_Field();
        /// <summary>
        /// Overwritten each solve by the Iteration input, whose default is 20.
        /// </summary>
        private int steps = 10;
        private bool Is_zombie = false;
        private bool Is_surgery = false;
        /// <summary>
        /// Initializes a new instance of the Geometry_F_TraformInField class.
        /// </summary>
        public Geometry_F_TraformInField()
          : base("Transform by Field", "FXform",
              "Transform a geometry recursively through a field",
              Heteroptera.Properties.Resources.HeteroTitle, Heteroptera.Properties.Resources.GeoSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return HExposure.EXP_FieldUtility;
            }
        } 
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The check states are read from the stored values that the two event handlers flip.
            Menu_AppendItem(menu, "Zombie", ZombieEvent, true, GetValue("Zombie", false))
      .ToolTipText = "Activating this item privents the live preview of the geometry";
            Menu_AppendItem(menu, "Surgery", SurgeryEvent, true, GetValue("Surgery", false))
      .ToolTipText = "In case the input geometry is Curve, Surface or mesh, activating this item causes the modification on original geometry";
        }
        void ZombieEvent(object sender, EventArgs e)
        {
            RecordUndoEvent("Zombie Activation");
            // Flips the stored flag; BeforeSolveInstance copies it into Is_zombie before the
            // recompute requested below.
            SetValue("Zombie", !GetValue("Zombie", false));
            ExpireSolution(true);
        } 
        void SurgeryEvent(object sender, EventArgs e)
        {
            RecordUndoEvent("Surgery Activation");
            // Flips the stored flag; BeforeSolveInstance copies it into Is_surgery, so only the
            // next solve changes how geometry is copied.
            SetValue("Surgery", !GetValue("Surgery", false));
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input order is Field 0, Geometry 1, Force 2, Iteration 3; SolveInstance reads
            // Geometry by index and the other inputs by name.
            pManager.AddFieldParameter("Field", "F", "Field as transformer", GH_ParamAccess.item);pManager.AddGeometryParameter("Geometry", "G", "Geometry to transform,Geometries could be:\n Point, Line, Curve, Mesh, TwistedBox, Surface", GH_ParamAccess.list);
            pManager.AddNumberParameter("Force", "F", "", GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Iteration", "I", "Number of steps", GH_ParamAccess.item, 20);
            // Hiding the Geometry input's preview leaves only the component's own drawing of the
            // moved results.
            pManager.HideParameter(1);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GeometryParam("Geometry", "G", "",GH_ParamAccess.list);
        }
        /// <summary>
        /// One displacement pass followed by a preview redraw request; this is used when Zombie is
        /// off.
        /// </summary>
        void handle()
        {
            handleZombie();
            this.ExpirePreview(true);
        }
        void handleZombie()
        {
            // Select with ToList builds new lists because the moved struct values must be stored
            // back.
            this.points = this.points.Select(handle).ToList();
            this.lines = this.lines.Select(handle).ToList();
            // Meshes, curves, surfaces and twisted boxes are changed in place, so no reassignment
            // is needed.
            this.meshes.ForEach(handle);
            this.curves.ForEach(handle);
            this.surfes.ForEach(handle);
            this.twisteds.ForEach(handle);
        }
        /// <summary>
        /// For a point at (0,0,0), a tensor of (1,0,0) and a force of 2, the result is (2,0,0); the
        /// next step samples the field at (2,0,0).
        /// </summary>
        Point3d handle( Point3d x)=>x + this.field.TensorAt(x)*force;
        Line handle(Line x) => new Line(handle(x.From), handle(x.To)); 
        /// <summary>
        /// Only control points move, while knots and degree stay, so the curve is deformed through
        /// its control polygon.
        /// </summary>
        void handle (NurbsCurve x)
        {
            var controlPoints = x.Points;
            for (int j = 0; j < controlPoints.Count; j++)
            {
                controlPoints.SetPoint(j, handle(controlPoints[j].Location));
            }
        }        
        /// <summary>
        /// Walks the full U by V control grid, moving each point by the same rule as a single
        /// point.
        /// </summary>
        void handle(NurbsSurface x)
        {
            var controlPoints = x.Points;
            for (int u = 0; u < controlPoints.CountU; u++)
            {
                for (int v = 0; v < controlPoints.CountV; v++)
                {
                    Point3d a;controlPoints.GetPoint(u, v, out a);
                    controlPoints.SetPoint(u, v, handle(a));
                }
            } 
        } 
        /// <summary>
        /// Only vertex positions are set here; the mesh's other data is left as it was.
        /// </summary>
        void handle (Mesh x)
        {
            var vertices = x.Vertices;
            for (int j = 0; j < vertices.Count; j++) 
                vertices.SetVertex (j,handle(vertices[j])); 
        }         
        void handle(Point3dList pp)
        {
            for (int j = 0; j < pp.Count; j++) pp[j] = handle(pp[j]);
        }
        protected override void BeforeSolveInstance()
        {
            // Cached once per solve so that the flags stay fixed while SolveInstance runs.
            Is_zombie = GetValue("Zombie", false);
            Is_surgery = GetValue("Surgery", false);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Clearing first drops the last solve's results, so types absent from this input don't
            // linger in the preview or the output.
            points.Clear();meshes.Clear(); twisteds.Clear();
            lines.Clear();curves.Clear();surfes.Clear();
            List<IGH_Goo> geometries = new List<IGH_Goo>();
            DA.GetDataList(1, geometries);
            DA.GetData("Iteration", ref steps);
            DA.GetData("Force", ref force);
            DA.GetData("Field", ref field);
            // Items are grouped by TypeName; any type not matched by the cases below is dropped
            // from the output.
            var groups = from i in geometries group i by i.TypeName;
            foreach (var i in groups)
            {
                switch (i.Key)
                {
                    case "Point":
                        points = (from j in i.OfType<GH_Point>()select j.Value).ToList();
                        break;
                    case "Line":
                        lines = (from j in i.OfType<GH_Line>() select j.Value).ToList();
                        break;
                    case "Curve":
                        // With Surgery, an input that is already a NurbsCurve is edited itself;
                        // other curve types are converted to a new NurbsCurve either way.
                        curves = Is_surgery ? (from j in i.OfType<GH_Curve>()select j.Value as NurbsCurve ?? j.Value.ToNurbsCurve()).ToList() :
                                              (from j in i.OfType<GH_Curve>()select j.Value.ToNurbsCurve()).ToList();
                        break;
                    case "Surface":
                        // Only the first surface of each incoming Brep is used.
                        surfes =Is_surgery? (from j in i.OfType<GH_Surface>() select j.Value.Surfaces[0] as NurbsSurface ?? j.Value.Surfaces[0].ToNurbsSurface()).ToList() :
                                            (from j in i.OfType<GH_Surface>() select j.Value.Surfaces[0].ToNurbsSurface()).ToList();
                        break;
                    case "Mesh":
                        meshes = Is_surgery ? (from j in i.OfType<GH_Mesh>() select j.Value).ToList() :
                                              (from j in i.OfType<GH_Mesh>() select j.Value.DuplicateMesh()).ToList();
                        break;
                    case "Twisted Box":
                        // Twisted boxes are duplicated whatever the Surgery setting.
                        twisteds = (from j in i.OfType<GH_TwistedBox>() select j.Value.Duplicate()).ToList();
                        break;
                }
            }
            // Both branches run the same number of displacement passes; Zombie only skips the
            // preview request after each pass.
            if (Is_zombie)
            {//in zombie mode with a huge iteraton it calculate the solution, could be slow
                for (int i = 0; i < steps; i++) handleZombie();
            }
            else
            {
                for (int i = 0; i < steps; i++) handle();
            }
            var list = new List<IGH_GeometricGoo>();
            // Output is grouped by type (points, lines, meshes, curves, surfaces, twisted boxes),
            // not kept in input order.
            list.AddRange(from i in points select new GH_Point(i));
            list.AddRange(from i in lines select new GH_Line(i));
            list.AddRange(from i in meshes select new GH_Mesh(i));
            list.AddRange(from i in curves select new GH_Curve(i));
            list.AddRange(from i in surfes select new GH_Surface(i));
            list.AddRange(from i in twisteds select new GH_TwistedBox(i));

            DA.SetDataList(0, list);
        }
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Draws the lists left by the last solve in dark red.
            if (points.Any()) args.Display.DrawPoints(points, Rhino.Display.PointStyle.RoundSimple, 5, System.Drawing.Color.DarkRed);
            if (lines.Any()) args.Display.DrawLines(lines, System.Drawing.Color.DarkRed, 2);
            foreach (var i in curves) args.Display.DrawCurve(i, System.Drawing.Color.DarkRed, 2);
            foreach (var i in twisteds)
            {
                // Each twisted box is cast to a mesh on every redraw so that its wires can be
                // drawn.
                var g = new GH_TwistedBox(); g.Value = i; Mesh m = null;g.CastTo(ref m);
                args.Display.DrawMeshWires(m, System.Drawing.Color.DarkRed);
            }
            foreach (var i in meshes) args.Display.DrawMeshWires(i, System.Drawing.Color.DarkRed);
        }
        public override BoundingBox ClippingBox
        {
            get { return BoundingBox.Empty; }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            base.DrawViewportMeshes(args);
            foreach (var m in meshes) args.Display.DrawMeshShaded(m,args.ShadeMaterial);
            // Meshes are shaded, and surfaces are drawn as wires with one isocurve density.
            surfes.ForEach(i => args.Display.DrawSurface(i, System.Drawing.Color.DarkRed,1));
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Heteroptera.Properties.Resources.f_transform;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("aaadfd74-bb86-4b9f-8c77-0c40b9856d25"); }
        }
    }
}
