/*
 * Bakes the incoming geometry into the active Rhino document each time it is triggered. Each batch
 * moves into the next cell of an eight-column grid sized by the boundary rectangle, with a frame
 * curve and a step label added beside it. Count persists between solutions: every bake increments
 * it before the cell is computed, and Control 1 or the attribute's Reset sets it back to zero.
 * Baking happens on Control 2, on every solution, or whenever the attribute's Activate is set.
 * Menu items store grouping flags with SetValue, and the solution reads them to group baked
 * objects per branch or per layer, and optionally all together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using JetBrains.Annotations;
using Rhino.Geometry;

namespace Heteroptera {
    /// <summary>
    ///     Represents an output of a component.
    /// </summary>
    [PublicAPI]
    public class Ovulataion : GH_Component, ICounter {
        /// <summary>
        ///     Initializes a new instance of the Ovulataion class.
        ///     Baking components are hidden
        /// </summary>
        public Ovulataion()
            : base("Ovulate", "Ovulate", "Bake separate items ordered in a grid ,you can use a button to ovulate new ones (You can also use F5 key or Grasshopper Timer to refresh the component)\n" +
                                         @"You can Right click on the Ovulate icon and choose ""Grouping"" mode to group baked geometries " +
                                         @"in each step, or choose both ""Grouping"" & ""Layer"" modes to group baked objects having the same layer",
                Properties.Resources.HeteroTitle, Properties.Resources.ToolSub) {
        }

        /// <summary>
        ///     Gets or sets count.
        /// </summary>
        public int Count {
            // Holds the number of bakes since the last reset, which picks the grid cell for the
            // next bake.
            get;
            set;
        }

        /// <summary>
        ///     Adds a new tick box in the context menu.
        /// </summary>
        /// <param name="menu"></param>
        public override void AppendAdditionalMenuItems(
            System.Windows.Forms.ToolStripDropDown menu) {

            Menu_AppendSeparator(menu);
            // Grouping is always enabled and checked by the grouptest flag; the three options
            // below are enabled only while grouping is on.
            Menu_AppendItem(menu, "Grouping:", Menu_Clicked, true, GetValue("grouptest", true))
                .ToolTipText = "Grouping the results in each step";
            // By Branch and By Layer show opposite checks of the same GroupByLayer flag, so
            // exactly one of them is checked.
            Menu_AppendItem(menu, "By Branch", Menu_Clicked, GetValue("grouptest", true), !GetValue("GroupByLayer", false))
                .ToolTipText = @"Group objects in same Brace of the tree";
            Menu_AppendItem(menu, "By Layer", Menu_Clicked, GetValue("grouptest", true), GetValue("GroupByLayer", false))
                .ToolTipText = @"Group objects in a same Layer";

            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "By Sequence", Menu_Clicked, GetValue("grouptest", true), GetValue("GroupAll", false))
                .ToolTipText = @"Group All objects including the frame and the text";

            Menu_AppendSeparator(menu);
        }


        /// <summary>
        ///     update grouping mode
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e) {
            RecordUndoEvent("Ovulation Grouping Mode");
            // The switch matches the clicked item's text, so each case must equal a label in
            // AppendAdditionalMenuItems exactly.
            switch (sender.ToString()) {
                case "Grouping:": {
                    SetValue("grouptest", !GetValue("grouptest", true));
                    break;
                }

                case "By Branch": {
                    // The branch and layer items set the flag rather than toggle it, so clicking
                    // an item that is already checked leaves it checked.
                    SetValue("GroupByLayer", false);
                    break;
                }

                case "By Layer": {
                    SetValue("GroupByLayer", true);
                    break;
                }
                case "By Sequence": {
                    SetValue("GroupAll", !GetValue("GroupAll", false));
                    break;
                }
            }
            // Expiring re-solves so Message reflects the new mode; with Control at 2, that solve
            // also bakes.
            ExpireSolution(true);
        }

        //Custom UI
        /// <summary>
        ///     Creates an specialized Attributes for Ovulataion
        /// </summary>
        public override void CreateAttributes() {
            m_attributes = new AttCounterButt(this, "Ovulate !", 80, -6, 25);
        }

        /// <summary>
        ///     Registers all the input parameters for this component.
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGeometryParameter(Properties.Resources.GeoSub, "G", "Geometry to bake",
                GH_ParamAccess.tree);
            pManager.AddTextParameter("Layer Name(Optional)", "L", "LayerName per each object",
                GH_ParamAccess.tree);
            pManager.AddRectangleParameter("Boundary", "R", "Bounding rectangle bound for baking geometry",
                GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T",
                "an string to bake with geometry (use '_step' to retrieve the item number",
                GH_ParamAccess.item, "Gereration _step");
            pManager.AddIntegerParameter("Control",
                "C",
                "Control Parameter which could be used for" +
                "  reset or holding  add key..\n" +
                "   0: Normal State -> Ready to add frame via Add_Frame button \n" +
                "   1:Reset -> Clearing all saved key frames from memory\n" +
                "   2:Hold -> Adding frame by each iteration" + Properties.Resources.ParamOption,
                GH_ParamAccess.item, 0);
            // Each name from AttButt.Controles maps to its index, so the names line up with the 0,
            // 1 and 2 states.
            var p = pManager[4] as Param_Integer;
            for (var i = 0; i < AttButt.Controles.Count; i++)
                p.AddNamedValue(AttButt.Controles[i], i);

            // Geometry, layers and boundary are optional; the boundary is checked only when a bake
            // is triggered.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        /// <summary>
        ///     Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.Register_VectorParam("Vector", "V", "Vector of current position", GH_ParamAccess.item);
            pManager.Register_IntegerParam("Number", "N", "Number of iteration", GH_ParamAccess.item);
            pManager.Register_RectangleParam("Rectangle", "R", "The latest baking frame");
        }


        /// <summary>
        ///     This is the method that actually does the work.
        /// </summary>
        /// <param name="Da">
        ///     The DataAccess component that retrieves and stores data for this instance of component.
        ///     See the DataAccess class documentation for more information.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess Da) {
            var control = 0;
            var frame = default(Rectangle3d);
            var text = "";
            Da.GetData("Control", ref control);
            //messaging
            var groupMessage = !GetValue("grouptest", true)
                ? "NoGroup"
                : "InGroup by " + (GetValue("GroupByLayer", false) ? "Layer" : "Branch");

            var controlMessage = "\n Control: " + (control == 2 ? "Hold" : control == 1 ? "Reset" : "Normal");
            Message = groupMessage + controlMessage;

            // Reset runs before any bake, so a reset and a bake in the same solution put the batch
            // in cell 1.
            if (control == 1 || (m_attributes as AttCounterButt).Reset) Count = 0;

            // normal process starts from here
            Da.GetDataTree(0, out GH_Structure<IGH_GeometricGoo> geometryTree);
            Da.GetDataTree(1, out GH_Structure<GH_String> layerNamesTree);

            // An empty layer tree gets one default layer name, so the later lookups of the last
            // branch and the last name find a value.
            if (layerNamesTree.DataCount < 1) layerNamesTree.Append(new GH_String("Ovulation"));
            // Without Hold or the button's Activate, the solution only updates Message and sets no
            // outputs.
            if (control == 2 || (m_attributes as AttCounterButt).Activate) {
                if (!Da.GetData(2, ref frame)) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Use a Rectangle as boundary");
                    return;
                }

                // counter -->x=Count mod cellsPerRow , y= (Count-x)/cellsPerRow
                var layerBranchCount = layerNamesTree.Branches.Count;
                var branchIndex = -1;
                // Count is incremented before the cell is computed, so the first bake after a
                // reset goes to column 1 of row 0, not column 0.
                Count++;
                Da.GetData("Text", ref text);
                var cellsPerRow = 8; // number of cells in a row
                var column = 0;

                column = Count % cellsPerRow;
                // Label height is 1/65 of the frame height; it is made positive later because the
                // interval length may be negative.
                var charheight = frame.Y.Length / 65;

                // Cell offset in frame widths and heights: for Count 10, column is 2 and row is
                // (10 - 2) / 8 = 1 by integer division, giving (2w, 1h).
                var pt = new Point3d(column * frame.X.Length, (Count - column) / cellsPerRow * frame.Y.Length, 0);
                var location = pt + frame.Corner(0);
                // The same offset moves every baked object, the frame copy and the label, so each
                // batch keeps its own layout, shifted by one cell.
                _position = new Vector3d(pt);

                var itemIndex = 0; // counter for accessing layer names



                var ids = new List<System.Collections.Generic.List<Guid>>(); //list of selection grouping


                var idsByLayer = new Dictionary<int, System.Collections.Generic.List<Guid>>(); // for LayerMode grouping
                var namesByLayer = new Dictionary<int, string>(); // for LayerMode grouping;
                var allIds = new System.Collections.Generic.List<Guid>();
                foreach (var branch in geometryTree.Branches) // branchIndex  (0 to 4 if generated by point grid) base on muiltiple input
                {
                    var branchIds = new System.Collections.Generic.List<Guid>();
                    ids.Add(branchIds);
                    branchIndex++;
                    itemIndex = 0;
                    // examining Layer names and filling null ones by the last layer

                    var branchLayerNames = ToStrings(branchIndex < layerBranchCount ? layerNamesTree.Branches[branchIndex] : layerNamesTree.Branches.Last()); //create layer tag
                    var layerNameCount = branchLayerNames.Count;
                    var lastLayerName = branchLayerNames.Last();
                    foreach (var goo in new List<object>(branch)) //principal task for baking geometry
                    {
                        var layerIndex = -1;
                        // Items past the end of the branch's names reuse its last name: names A
                        // and B over three items give A, B, B.
                        var layerName = itemIndex < layerNameCount ? branchLayerNames[itemIndex] : lastLayerName; // index might be beyond what provided
                        var attrib = new Rhino.DocObjects.ObjectAttributes();
                        // Empty or invalid names leave the default attributes and a layer index of
                        // -1; a valid name is looked up, and its layer is created when missing.
                        if (!string.IsNullOrEmpty(layerName) && Rhino.DocObjects.Layer.IsValidName(layerName)) {
                            var table = Rhino.RhinoDoc.ActiveDoc.Layers;
                            layerIndex = table.Find(layerName, true);
                            if (layerIndex < 0) {
                                var layer = new Rhino.DocObjects.Layer { Name = layerName };
                                layerIndex = table.Add(layer);
                            }

                            attrib.LayerIndex = layerIndex;
                        }
                        // The first name seen for a layer index later labels that layer's group.
                        if (!namesByLayer.ContainsKey(layerIndex)) namesByLayer.Add(layerIndex, layerName);

                        var bakedId = Baker(goo, attrib, Rhino.Geometry.Transform.Translation(_position));
                        branchIds.Add(bakedId);
                        if (!idsByLayer.ContainsKey(layerIndex)) idsByLayer.Add(layerIndex, new System.Collections.Generic.List<Guid>());
                        idsByLayer[layerIndex].Add(bakedId);
                        allIds.AddRange(branchIds);
                        itemIndex++;
                    }

                    // In branch mode each branch becomes its own group, named after the count and
                    // the branch index.
                    if (GetValue("grouptest", true) && !GetValue("GroupByLayer", false))
                        Rhino.RhinoDoc.ActiveDoc.Groups.Add($"Ovulate {Count}-{branchIndex}", branchIds);
                }

                // In layer mode the groups are made after all branches, one per layer index, so
                // objects on one layer share a group across branches.
                if (GetValue("grouptest", true) && GetValue("GroupByLayer", false))
                    foreach (var kvp in idsByLayer)
                        Rhino.RhinoDoc.ActiveDoc.Groups.Add($"Ovulate {Count}-{namesByLayer[kvp.Key]}", kvp.Value);

                // bake text frame
                var stepText = text.Replace("_step", Count.ToString("000"));
                charheight = Math.Abs(charheight);
                // The label starts four character heights right of and one above the shifted
                // frame's first corner.
                location += new Vector3d(4 * charheight, charheight, 0);
                Da.SetData(1, Count);
                Da.SetData(0, _position);

                // Copies the boundary and shifts it to the current cell; the copy is output and
                // baked as the frame curve.
                _histoframe = frame;
                _histoframe.Transform(Rhino.Geometry.Transform.Translation(_position));
                Da.SetData(2, _histoframe);

                var textplane = Rhino.Geometry.Plane.WorldXY;
                textplane.Translate(new Vector3d(location));
                var crvframe = _histoframe.ToNurbsCurve();
                var textentity = new Rhino.Geometry.TextEntity {
                    Plane = textplane,
                    Text = stepText,
                    Justification = Rhino.Geometry.TextJustification.BottomLeft,
                    FontIndex = Rhino.RhinoDoc.ActiveDoc.Fonts.FindOrCreate("Arial", false, false),
                    TextHeight = charheight
                };

                // The frame curve and the label go into allIds so the optional group-all includes
                // them.
                allIds.Add(Rhino.RhinoDoc.ActiveDoc.Objects.AddCurve(crvframe));
                allIds.Add(Rhino.RhinoDoc.ActiveDoc.Objects.AddText(textentity));

                // group all  baked stuff and text and frame ->optioanl

                if (GetValue("GroupAll", false))
                    Rhino.RhinoDoc.ActiveDoc.Groups.Add(allIds);

            }
        }

        /// <summary>
        /// Bakes one item according to the type named in its runtime class, then moves the baked
        /// object by the given transform.
        /// </summary>
        private Guid Baker(object g, Rhino.DocObjects.ObjectAttributes attrib, Rhino.Geometry.Transform transform) {
            var id = new Guid();
            var typeNames = new[] { "Point", "Line", "Rectangle", "Circle", "Curve", "Surface", "Box", "Brep", "Mesh", "" };
            var typeIndex = 0;
            var doc = Rhino.RhinoDoc.ActiveDoc;
            // Takes the text after the first underscore of the full type name, so GH_Point gives
            // Point; the loop stops at 9 when no name matches, and then nothing is baked.
            var typeName = g.GetType().ToString().Split('_')[1];
            while (typeIndex < 9 && typeName != typeNames[typeIndex]) {
                typeIndex++;
            }
            if (typeIndex == 0) (g as GH_Point).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 1) (g as GH_Line).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 2) (g as GH_Rectangle).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 3) (g as GH_Circle).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 4) (g as GH_Curve).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 5) (g as GH_Surface).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 6) (g as GH_Box).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 7) (g as GH_Brep).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 8) (g as GH_Mesh).BakeGeometry(doc, attrib, ref id);

            // Baking places the item at its original position; the grid offset is applied here
            // afterwards.
            doc.Objects.Transform(id, transform, true);

            return id;
        }
        /// <summary>
        /// Converts each GH_String to plain text with CastTo, keeping the branch's order and count.
        /// </summary>
        private List<string> ToStrings(System.Collections.Generic.List<GH_String> strings) {
            var list = new List<string>();
            foreach (var goo in strings) {
                goo.CastTo(out string value);
                list.Add(value);
            }
            return list;
        }

        /// <summary>
        ///     Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ovl;

        /// <summary>
        ///     Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid =>
            new Guid("cf5ce624-83ac-4913-b0f7-761f115a7d3a");

        /// <summary>
        /// Offset of the most recent cell, reused as the translation for every object in that bake.
        /// </summary>
        private Rhino.Geometry.Vector3d _position;
        private Rhino.Geometry.Rectangle3d _histoframe;
    }
}
