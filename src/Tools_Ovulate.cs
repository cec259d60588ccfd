/*
 * Bakes a geometry tree into the Rhino document as one step of a growing grid: each button press,
 * or each solve while Control is 2, increments Count, places the geometry in the next grid cell
 * and adds a copy of the boundary rectangle plus a label beside it. Layer names from a parallel
 * text tree are matched to branches and items. Menu toggles decide whether the baked ids are
 * grouped per branch, per layer or all together. Count lives on the component, so steps build up
 * across solves until Control is 1 or the attributes report Reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Tools_Ovulate : GH_Component, ICounter
    {
        /// <summary>
        /// Boundary moved to the latest cell; output on R.
        /// </summary>
        Rectangle3d _histoframe;
        /// <summary>
        /// Offset of the latest cell from the boundary's own location; every item baked in a step
        /// is moved by it.
        /// </summary>
        Vector3d _position;
        private RhinoDoc doc;
        public Tools_Ovulate()
            : base("Ovulate", "Ovulate", "Bake separate items ordered in a grid ,you can use a button to ovulate new ones (You can also use F5 key or Grasshopper Timer to refresh the component)\nYou can " +
                  "Right click on the Ovulate icon and choose \"Grouping\" mode to group baked geometries in each step, or choose both \"Grouping\" & \"Layer\" modes to group baked objects having the same layer" 
                   , Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }
        protected override Bitmap Icon => Properties.Resources.ovl;
        public override Guid ComponentGuid => new Guid("36988c77-8e5e-496e-8611-d9d48dc414be");

        /// <summary>
        /// Number of steps baked so far; set to 0 on reset and incremented before each step, so the
        /// first step uses 1.
        /// </summary>
        public int Count { get; set; }
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Grouping:", Menu_Clicked, true, GetValue("grouptest", true)).ToolTipText = "Grouping the results in each step";
            // By Branch and By Layer act as one choice, enabled only while grouping is on; By
            // Branch shows checked whenever GroupByLayer is false.
            Menu_AppendItem(menu, "By Branch", Menu_Clicked, GetValue("grouptest", true), !GetValue("GroupByLayer", false)).ToolTipText = "Group objects in same Brace of the tree";
            Menu_AppendItem(menu, "By Layer", Menu_Clicked, GetValue("grouptest", true), GetValue("GroupByLayer", false)).ToolTipText = "Group objects in a same Layer";
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "By Sequence", Menu_Clicked, GetValue("grouptest", true), GetValue("GroupAll", false)).ToolTipText = "Group All objects including the frame and the text";
            Menu_AppendSeparator(menu);
        }

        /// <summary>
        /// Branches on sender.ToString(), which for a menu item gives its text, so the cases must
        /// match the labels added in AppendAdditionalComponentMenuItems. By Branch and By Layer set
        /// GroupByLayer directly, while Grouping: and By Sequence flip their stored values.
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Ovulation Grouping Mode");
            switch (sender.ToString())
            {
                case "Grouping:":
                    SetValue("grouptest", !GetValue("grouptest", true));
                    break;
                case "By Branch":
                    SetValue("GroupByLayer", false);
                    break;
                case "By Layer":
                    SetValue("GroupByLayer", true);
                    break;
                case "By Sequence":
                    SetValue("GroupAll", !GetValue("GroupAll", false));
                    break;
            }
            ExpireSolution(true);
        }
        public override void CreateAttributes() => m_attributes = new AttCounterButt(this, "Ovulate !", 0, -6, 25);

        protected override void BeforeSolveInstance()
        {
            // The document is taken once per solution and used for creating groups and baking the
            // frame and label.
            doc = RhinoDoc.ActiveDoc;
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(Properties.Resources.GeoSub, "G", "Geometry to bake", GH_ParamAccess.tree);
            pManager.AddTextParameter("Layer Name(Optional)", "L", "LayerName per each object", GH_ParamAccess.tree);
            pManager.AddRectangleParameter("Boundary", "R", "Bounding rectangle bound for baking geometry", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "an string to bake with geometry (use '_step' to retrieve the item number", GH_ParamAccess.item, "Generation item #_step");
        pManager.AddIntegerParameter("Control", "C", "Control Parameter which could be used for  reset or holding  add key..\n   0: Normal State → Ready to add frame via Add_Frame button " +
                                             "\n   1: Reset → Clearing all saved key frames from memory\n   2: Hold → Adding frame in each iteration\n" + Properties.Resources.ParamOption, GH_ParamAccess.item, 0);

            var p4 = pManager[4] as Param_Integer;
            // Each entry of AttButt.Controles becomes a named value equal to its index, so the
            // options map to 0, 1, 2 and onward.
            for (int i = 0; i < AttButt.Controles.Count; i++)
                p4.AddNamedValue(AttButt.Controles[i], i);

            pManager[0].Optional = true; pManager[1].Optional = true; pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Vector", "V", "Vector of current position", GH_ParamAccess.item);
            pManager.Register_IntegerParam("Number", "N", "Number of iteration", GH_ParamAccess.item);
            pManager.Register_RectangleParam("Rectangle", "R", "The latest baking frame");
        }

        protected override void SolveInstance(IGH_DataAccess Da)
        {
            int control = 0;
            Rectangle3d frame = new Rectangle3d();
            string text = "";
            Da.GetData("Control", ref control);

            base.Message = (GetValue("grouptest", true) ? "InGroup by " + ((GetValue("GroupByLayer", false)) ? "Layer" : "Branch") : "NoGroup")
                            + "\n Control: " + ((control == 1) ? "Reset" : (control == 2 ? "Hold" : "Normal"));

            // Reset clears the counter before anything is baked, so a step baked in the same solve
            // starts again at 1.
            if (control == 1 || ((AttCounterButt)m_attributes).Reset) Count = 0;

            Grasshopper.Kernel.Data.GH_Structure<IGH_GeometricGoo> geometryTree;
            Da.GetDataTree(0, out geometryTree);

            Grasshopper.Kernel.Data.GH_Structure<GH_String> layerNamesTree;
            Da.GetDataTree(1, out layerNamesTree);
            // With no layer names given, one default name is appended so the branch and item
            // lookups below always find a last entry.
            if (layerNamesTree.DataCount < 1) layerNamesTree.Append(new GH_String("Ovulation"));

            // Control 2 bakes a new step on every solve; otherwise a step is baked only when the
            // button attributes report Activate. A missing boundary stops the step with an error
            // and leaves Count unchanged.
            if (control == 2 || ((AttCounterButt)m_attributes).Activate)
                if (!Da.GetData(2, ref frame)) AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Use a Rectangle as boundary");
                else
                {
                    int layerBranchCount = layerNamesTree.Branches.Count;
                    int branchIndex = -1; Count++;
                    Da.GetData("Text", ref text);

                    int stepCount = 8, column = 0;
                    // Eight cells per row: column is Count mod 8 and the row is (Count - column) /
                    // 8, so Count 10 gives column 2, row 1, and Count 8 starts row 1 at column 0.
                    column = Count % stepCount;
                    // Text height is one 65th of the boundary height; the sign is dropped later
                    // because an interval length can be negative.
                    double scale = frame.Y.Length / 65;

                    // Offset is column times the frame width along X and row times its height
                    // along Y; a 10 by 20 frame at Count 10 gives (20, 20, 0).
                    var transVector = new Point3d((column * frame.X.Length), (Count - column) / stepCount * frame.Y.Length, 0);
                    // Label anchor starts at the frame's corner 0 moved by the same offset.
                    var textPoint = transVector + (Vector3d)frame.Corner(0);
                    _position = new Vector3d(transVector);

                    var itemIndex = 0;
                    var ids = new List<List<Guid>>();
                    var idsByLayer = new Dictionary<int, List<Guid>>();
                    var namesByLayer = new Dictionary<int, string>();

                    List<Guid> allIds = new List<Guid>();
                    foreach (var branch in geometryTree.Branches)
                    {
                        var branchIds = new List<Guid>();
                        ids.Add(branchIds); branchIndex++; itemIndex = 0;

                        // Layer branch i serves geometry branch i, and geometry branches beyond
                        // the layer tree reuse its last branch; items likewise reuse the last name
                        // in their branch.
                        var branchLayerNames = ToStrings((branchIndex < layerBranchCount) ? layerNamesTree.Branches[branchIndex] : layerNamesTree.Branches.Last());
                        var layerNameCount = branchLayerNames.Count; var lastLayerName = branchLayerNames.Last();

                        var curBranch = new List<object>(branch);
                        foreach (var geometry in curBranch)
                        {
                            string layerName = (itemIndex < layerNameCount) ? branchLayerNames[itemIndex] : lastLayerName;
                            ObjectAttributes attributes = new ObjectAttributes();
                            var layerIndex = 0;
                            // Empty or invalid names keep the default attributes and file the item
                            // under index 0; otherwise Tools_Quickbake.layerindex supplies the
                            // index for the name.
                            if (!string.IsNullOrEmpty(layerName) && Layer.IsValidName(layerName))
                            {
                                layerIndex = Tools_Quickbake.layerindex(layerName);
                                attributes.LayerIndex = layerIndex;
                            }
                            // Only the first name seen for each layer index is kept for the group
                            // label.
                            if (!namesByLayer.ContainsKey(layerIndex)) namesByLayer.Add(layerIndex, layerName);

                            var id = Baker(geometry, attributes, Transform.Translation(_position));
                            branchIds.Add(id);
                            if (!idsByLayer.ContainsKey(layerIndex)) idsByLayer.Add(layerIndex, new List<Guid>());
                            idsByLayer[layerIndex].Add(id);

                            allIds.AddRange(branchIds);
                            itemIndex++;
                        }
                        // Branch grouping makes one group per branch, named with the step and
                        // branch index, e.g. "Ovulate 3-0".
                        if (GetValue("grouptest", true) && (!GetValue("GroupByLayer", false)))
                            doc.Groups.Add(string.Format("Ovulate {0}-{1}", Count, branchIndex), branchIds);
                    }

                    // Layer grouping replaces branch grouping: one group per layer index across
                    // all branches, named with the step and that layer's name.
                    if (GetValue("grouptest", true) && GetValue("GroupByLayer", false))
                        foreach (var item in idsByLayer)
                            doc.Groups.Add(String.Format("Ovulate {0}-{1}", Count, namesByLayer[item.Key]), item.Value);

                    // _step becomes Count padded to three digits, so step 7 reads "007".
                    var stepText = text.Replace("_step", Count.ToString("000"));

                    scale = System.Math.Abs(scale);
                    // Moves the label 4 text heights right and 1 up from the cell corner; with a
                    // 65-unit-tall frame that is (4, 1).
                    textPoint += new Vector3d(4 * scale, 1 * scale, 0);

                    Da.SetData(1, Count);
                    Da.SetData(0, _position);
                    // Rectangle3d is a struct, so transforming _histoframe leaves frame as read.
                    _histoframe = frame; _histoframe.Transform(Transform.Translation(_position));
                    Da.SetData(2, _histoframe);

                    var plane = Plane.WorldXY; plane.Translate((Vector3d)textPoint);

                    var frameCurve = _histoframe.ToNurbsCurve();
                    var textEntity = new TextEntity { Plane = plane, PlainText = stepText, Justification = TextJustification.BottomLeft, TextHeight = scale };

                    var rectGoo = new GH_Curve(frameCurve); Guid frameId = new Guid();
                    rectGoo.BakeGeometry(doc, new ObjectAttributes(), ref frameId);
                    allIds.Add(frameId);
                    allIds.Add(doc.Objects.AddText(textEntity));
                    // By Sequence puts the collected item ids together with the frame and label
                    // into one group.
                    if (GetValue("GroupAll", false)) Rhino.RhinoDoc.ActiveDoc.Groups.Add(allIds);
                }
        }
        /// <summary>
        /// Builds a string such as "A255R10G20B30" from the alpha, red, green and blue channels.
        /// </summary>
        private static string Format(Color c) => new System.Text.StringBuilder("A").Append(c.A.ToString()).Append("R").Append(c.R.ToString()).Append("G").Append(c.G.ToString()).Append("B").Append(c.B.ToString()).ToString();
        /// <summary>
        /// Bakes one geometry goo into the active document and moves the new object by transform,
        /// returning its id.
        /// </summary>
        private Guid Baker(object g, ObjectAttributes attrib, Transform transform)
        {
            var id = new Guid();
            string[] typeNames = { "Point", "Line", "Rectangle", "Circle", "Curve", "Surface", "Box", "Brep", "Mesh", "" };
            int typeIndex = 0; var doc = Rhino.RhinoDoc.ActiveDoc;
            var typeName = g.GetType().ToString();
            // The goo's type name is split at underscores and the part after the first one is
            // matched against typeNames, e.g. Grasshopper.Kernel.Types.GH_Brep yields Brep, index
            // 7; any unlisted type stops at index 9 and nothing is baked.
            var shortName = typeName.Split('_')[1];
            while ((typeIndex < 9) && (shortName != typeNames[typeIndex])) typeIndex++;
            if (typeIndex == 0) (g as GH_Point).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 1) (g as GH_Line).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 2) (g as GH_Rectangle).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 3) (g as GH_Circle).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 4) (g as GH_Curve).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 5) (g as GH_Surface).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 6) (g as GH_Box).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 7) (g as GH_Brep).BakeGeometry(doc, attrib, ref id);
            else if (typeIndex == 8) (g as GH_Mesh).BakeGeometry(doc, attrib, ref id);

            // The true argument asks Rhino to delete the untransformed original.
            doc.Objects.Transform(id, transform, true);
            return id;
        }
        /// <summary>
        /// Converts each GH_String with CastTo, keeping order so item indices line up with geometry
        /// indices.
        /// </summary>
        private List<string> ToStrings(List<GH_String> strings) { var list = new List<string>(); foreach (var goo in strings) { string value; goo.CastTo(out value); list.Add(value); } return list; }
    }
}
