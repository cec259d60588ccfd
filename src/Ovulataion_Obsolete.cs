/*
 * Bakes the incoming geometry tree into the active Rhino document and shifts each step's output
 * into the next cell of an eight-column grid sized by the boundary rectangle. A solve bakes when
 * Control is 2 or when the counter button's Activate flag is set. It then increments Count, picks
 * the cell from it, bakes every item through Baker on the layer resolved for it, and finally bakes
 * the moved frame and a step label. Grouping is driven by three persisted flags (grouptest,
 * GroupByLayer and GroupAll), which the context menu toggles and SolveInstance reads. Count
 * carries over between solves until Control 1 or the button's Reset flag sets it back to zero.
 */
namespace Heteroptera
{
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Data;
    using Grasshopper.Kernel.Parameters;
    using Grasshopper.Kernel.Types;
    using Rhino;
    using Rhino.DocObjects;
    using Rhino.Geometry;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// Implements ICounter through the public Count property; in this class Count is read and
    /// written only by SolveInstance.
    /// </summary>
    public class Ovulataion_OBSOLETE : GH_Component, ICounter
    {
        /// <summary>
        /// Boundary rectangle moved into the current grid cell; rebuilt on each baking solve and
        /// sent to output R.
        /// </summary>
        private Rectangle3d _histoframe;
        /// <summary>
        /// Grid offset of the current step, measured from wherever the geometry and boundary
        /// already are; used to translate baked items and the frame, and sent to output V.
        /// </summary>
        private Vector3d _position;
        /// <summary>
        /// Captured before each solution so that all baking and grouping within one SolveInstance
        /// target the same document.
        /// </summary>
        private RhinoDoc doc;

        public Ovulataion_OBSOLETE()
            : base("Ovulate", "Ovulate",
                $"Bake separate items ordered in a grid ,you can use a button to ovulate new ones {Properties.Resources.s_refresh}" +
                    "\nYou can Right click on the Ovulate icon and choose \"Grouping\" mode to group baked geometries in each step, or choose both \"Grouping\" & \"Layer\" modes to group baked objects having the same layer",
            Properties.Resources.HeteroTitle
            , Properties.Resources.ToolSub)
        {
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while files that already contain it
        /// can still load it.
        /// </summary>
        public override GH_Exposure Exposure
        => GH_Exposure.hidden;

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        => Properties.Resources.ovl;


        /// <summary>
        /// Saved definitions find this component by this fixed id, so changing it breaks that link.
        /// </summary>
        public override Guid ComponentGuid
        => new Guid("{cf5ce624-83ac-4913-b0f7-761f115a7d3a}");

        /// <summary>
        /// Step counter, incremented once per baking solve before the grid cell is chosen.
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The three sub-items are enabled only while grouptest is on; By Branch and By Layer
        /// always show opposite checks because both read the single GroupByLayer flag.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Grouping:", this.Menu_Clicked,
                   true, this.GetValue("grouptest", true)).ToolTipText = "Grouping the results in each step";
            GH_DocumentObject.Menu_AppendItem(menu, "By Branch", this.Menu_Clicked,
                this.GetValue("grouptest", true), !this.GetValue("GroupByLayer", false)).ToolTipText = "Group objects in same Brace of the tree";
            GH_DocumentObject.Menu_AppendItem(menu, "By Layer", this.Menu_Clicked,
                this.GetValue("grouptest", true), this.GetValue("GroupByLayer", false)).ToolTipText = "Group objects in a same Layer";
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "By Sequence", this.Menu_Clicked,
                this.GetValue("grouptest", true), this.GetValue("GroupAll", false)).ToolTipText = "Group All objects including the frame and the text";
            GH_DocumentObject.Menu_AppendSeparator(menu);
        }

        /// <summary>
        /// Shared handler for the items added above, told apart by their text, so a renamed label
        /// must also be renamed in the switch.
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e)
        {
            // This function will be called when a Menu Item is clicked.
            // The sender is the menu item clicked.
            // You can check the name of the menu item clicked using the following code:

            RecordUndoEvent("Ovulation Grouping Mode");
            // A ToolStripItem's ToString returns its Text, which the cases match; the undo record
            // is taken before the value changes, so undo restores the earlier mode.
            switch (sender.ToString())
            {
                case ("Grouping:"):
                    this.SetValue("grouptest", !GetValue("grouptest", true));
                    break;

                // By Branch and By Layer set the flag rather than toggle it, so clicking an
                // already checked item leaves it checked; Grouping: and By Sequence flip their
                // flags.
                case ("By Branch"):
                    this.SetValue("GroupByLayer", false);
                    break;

                case ("By Layer"):
                    this.SetValue("GroupByLayer", true);
                    break;

                case ("By Sequence"):
                    this.SetValue("GroupAll", !GetValue("GroupAll", false));
                    break;
            }

            // Re-solves so Message shows the new mode; with Control at 2 this re-solve also bakes
            // another step.
            ExpireSolution(true);
        }

        /// <summary>
        /// Replaces the default attributes with a counter button; SolveInstance casts m_attributes
        /// back to AttCounterButt to read its Reset and Activate flags.
        /// </summary>
        public override void CreateAttributes()
        => m_attributes = new AttCounterButt(this, "Ovulate !", 0f, -6, 25);//initiate the button

        protected override void BeforeSolveInstance()
        {
            doc = RhinoDoc.ActiveDoc;
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(Properties.Resources.GeoSub, "G", "Geometry to bake", GH_ParamAccess.tree);
            pManager.AddTextParameter("Layer Name(Optional)", "L", "LayerName per each object", GH_ParamAccess.tree);
            pManager.AddRectangleParameter("Boundary", "R", "Bounding rectangle bound for baking geometry", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "an string to bake with geometry (use '_step' to retrieve the item number", GH_ParamAccess.item, "Gereration _step");
            // Only the values 1 and 2 are tested in SolveInstance, so any other value behaves like
            // 0.
            pManager.AddIntegerParameter("Control", "C", $"Control Parameter which could be used for  reset or holding  add key..\n   0: Edge State → Ready to add frame via Add_Frame button \n   1: Reset → Clearing all saved key frames from memory\n   2: Hold → Adding frame in each iteration\n{Properties.Resources.ParamOption}", GH_ParamAccess.item, 0);

            //adds the button name to the parameter controls
            var p0 = pManager[4] as Param_Integer;
            // Gives input C one named value per entry of AttButt.Controles, numbered by the
            // entry's position in that list.
            for (int i = 0; i < AttButt.Controles.Count; i++)
                p0.AddNamedValue(AttButt.Controles[i], i);

            // G, L and R may be empty: a missing R is reported only when a bake is attempted, and
            // a missing L falls back to the Ovulation layer name.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Outputs are set only on a baking solve; other solves leave them empty.
            pManager.Register_VectorParam("Vector", "V", "Vector of current position");
            pManager.Register_IntegerParam("Number", "N", "Number of iteration");
            pManager.Register_RectangleParam("Rectangle", "R", "The latest baking frame");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="Da">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess Da)
        {
            //Setting Parameters
            int control = 0;
            Rectangle3d frame = new Rectangle3d();
            string text = "";

            //Control mods
            Da.GetData("Control", ref control);

            //Solution message, no group - group by layer - group by branch
            string groupMessage = GetValue("grouptest", true) ? "InGroup by " + (this.GetValue("GroupByLayer", false) ? "Layer" : "Branch") : "NoGroup";
            string controlMessage = "\n Control: " + (control == 1 ? "Reset" : (control == 2 ? "Hold" : "Edge"));
            // Message is set before the reset check below, so it reflects the current mode even on
            // solves that bake nothing.
            Message = groupMessage + controlMessage;

            //Clean the counter !
            if (control == 1 || (m_attributes as AttCounterButt).Reset)
                Count = 0;

            //the geometry to bake
            GH_Structure<IGH_GeometricGoo> geometryTree;
            // With G empty there are no branches, yet a bake still advances Count and adds the
            // frame and label.
            Da.GetDataTree(0, out geometryTree);

            //new function layer for objs
            GH_Structure<GH_String> layerNamesTree = new GH_Structure<GH_String>();
            Da.GetDataTree(1, out layerNamesTree);

            // When L holds no names at all, a single "Ovulation" entry is appended, and every item
            // later falls back to it.
            if (layerNamesTree.DataCount < 1)
                layerNamesTree.Append(new GH_String("Ovulation"));

            //displacement mode and baking new geometry
            if (control == 2 || (m_attributes as AttCounterButt).Activate)
            {


                // Without a boundary the solve stops here, before Count++, so the step number does
                // not advance.
                if (!Da.GetData(2, ref frame)) //iteration frame size
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Use a Rectangle as boundary");
                    return;
                };

                //compare inputs
                int layerBranchCount = layerNamesTree.Branches.Count;
                // Starts at -1 because it is incremented at the top of each branch, which makes
                // the first branch 0.
                int branchIndex = -1;

                // Incremented before the cell is computed, so the first bake after a reset uses
                // Count 1 and lands in column 1 of row 0.
                Count++;
                Da.GetData("Text", ref text);

                //calculate new location for the geometry(bounding box, trns vctor)
                //Grid creation and position detection
                int cellsPerRow = 8, column = 0;
                // Column is Count modulo 8; the row, found on the next line, is the integer
                // quotient. For Count 10, column is 2 and (10 - 2) / 8 gives row 1.
                column = Count % cellsPerRow;
                // Label height is one sixty-fifth of the boundary's Y side, so a 130-unit tall
                // boundary gives a height of 2.
                double charHeight = frame.Y.Length / 65;

                // The row is divided out in integers before it is multiplied by the height. For
                // Count 10 with a 20 by 130 boundary, the offset is (40, 130, 0).
                Point3d new_frame = new Point3d(column * frame.X.Length, (Count - column) / cellsPerRow * frame.Y.Length, 0); //grid cell size
                // The label anchor adds the boundary's first corner, so it is in world
                // coordinates, whereas the items and the frame are only translated from where they
                // already are.
                Point3d nxt_txt_center = new_frame + frame.Corner(0);
                this._position = new Vector3d(new_frame);


                //list of all baked geometries
                int itemIndex = 0;

                // Per-step collections: branch id lists, ids keyed by layer index, the first name
                // seen for each index, and all ids for the By Sequence group.
                List<List<Guid>> branchGroups = new List<List<Guid>>();
                Dictionary<int, List<Guid>> layerGroups = new Dictionary<int, List<Guid>>();
                Dictionary<int, string> namesByLayer = new Dictionary<int, string>();
                List<Guid> allIds = new List<Guid>();
                foreach (var branch in geometryTree.Branches)
                {
                    List<Guid> idList = new List<Guid>();
                    branchGroups.Add(idList);

                    branchIndex++;
                    itemIndex = 0;

                    // Geometry branches beyond the end of the L tree reuse its last branch; with L
                    // branches {a} and {b, c} and three geometry branches, the third uses {b, c}.
                    var branchLayerNames = ToStrings((branchIndex < layerBranchCount) ? layerNamesTree.Branches[branchIndex] : layerNamesTree.Branches.Last());
                    int layerNameCount = branchLayerNames.Count;
                    string lastLayerName = branchLayerNames.Last();

                    //item
                    var sample = new List<object>(branch);

                    foreach (var item in sample)
                    {
                        // Items beyond the branch's name count reuse its last name, so a single
                        // name covers the whole branch.
                        string layername = (itemIndex < layerNameCount) ? branchLayerNames[itemIndex] : lastLayerName;

                        //Relate baking and layer name

                        ObjectAttributes attributes = new ObjectAttributes();
                        // An empty or invalid name leaves the attributes at their defaults and
                        // files the item under key 0 for layer grouping.
                        int layerIndex = 0;
                        if (!string.IsNullOrEmpty(layername) && Layer.IsValidName(layername))
                        {
                            layerIndex = Tools_QuickBake.GetLayerindex(layername, doc);
                            attributes.LayerIndex = layerIndex;
                        }

                        // Each item is baked with its attributes and then moved by this step's
                        // grid offset.
                        Guid id = Baker(item, attributes, Transform.Translation(_position));
                        idList.Add(id); //list of guid per branch

                        // The name recorded for an index is the first one that resolved to it, and
                        // it is used only to name the layer group.
                        if (!layerGroups.ContainsKey(layerIndex))
                        {
                            layerGroups.Add(layerIndex, new List<Guid>());
                            namesByLayer[layerIndex] = layername;
                        }
                        layerGroups[layerIndex].Add(id);

                        allIds.AddRange(idList);
                        itemIndex++;
                    }
                    // By Branch grouping makes one group per branch, named with the step and
                    // branch index, e.g. "Ovulate 10-0".
                    if (GetValue("grouptest", true) && !this.GetValue("GroupByLayer", false))
                        doc.Groups.Add(String.Format("Ovulate {0}-{1}", Count, branchIndex), idList);
                }

                // By Layer grouping makes one group per layer index, named with the step and
                // recorded name, e.g. "Ovulate 10-Ovulation".
                if (GetValue("grouptest", true) && this.GetValue("GroupByLayer", false))
                    foreach (var layerGroup in layerGroups)
                        doc.Groups.Add(String.Format("Ovulate {0}-{1}", Count, namesByLayer[layerGroup.Key]), layerGroup.Value);

                //Number count
                double scale = charHeight;
                // "_step" becomes Count padded to three digits: Count 7 gives "007", while Count
                // 1234 stays "1234".
                string stepText = text.Replace("_step", Count.ToString("000"));

                // frame.Y is an interval whose Length is negative when it runs backwards, so Abs
                // keeps the text height and label offset positive.
                scale = Math.Abs(scale);
                // Places the label 4 heights right and 1 height up from the anchor; with a height
                // of 2 that is (8, 2, 0).
                nxt_txt_center += new Vector3d(4 * scale, scale, 0);

                //setting output data
                Da.SetData(1, Count);
                Da.SetData(0, this._position);

                ///boundary box visualization
                _histoframe = frame;
                // Rectangle3d is a struct, so this moves a copy of the boundary into the cell and
                // leaves the input value unchanged.
                _histoframe.Transform(Transform.Translation(_position));
                Da.SetData(2, _histoframe);

                //Bake step 
                Plane plane = Rhino.Geometry.Plane.WorldXY;
                // The label lies on world XY moved to the anchor, and bottom-left justification
                // puts the text's lower-left corner there.
                plane.Translate(new Vector3d(nxt_txt_center));

                var frame_curv = _histoframe.ToNurbsCurve();

                TextEntity textEntity = new TextEntity
                {
                    Plane = plane,
                    PlainText = stepText,
                    Justification = TextJustification.BottomLeft,
                    TextHeight = scale,
                };
                var frame_goo = new GH_Curve(frame_curv);
                var frameId = new Guid();
                // The frame is baked as a curve with new default attributes, not with any item's
                // layer.
                frame_goo.BakeGeometry(doc, new ObjectAttributes(), ref frameId);
                allIds.Add(frameId);
                allIds.Add(doc.Objects.AddText(textEntity));

                // By Sequence makes one unnamed group of every id collected this step, frame and
                // label included, alongside any branch or layer group.
                if (GetValue("GroupAll", false))
                    RhinoDoc.ActiveDoc.Groups.Add(allIds);

            }
        }


        /// <summary>
        /// Builds a string such as "A255R10G20B30" from a color's alpha, red, green and blue
        /// channels.
        /// </summary>
        private static string Format(Color c) =>
           new StringBuilder("A").Append(c.A.ToString()).Append("R").Append(c.R.ToString()).Append("G").Append(c.G.ToString()).Append("B").Append(c.B.ToString())
                                 .ToString();


        /// <summary>
        /// Bakes a goo by matching its type name against a fixed list, moves the baked object by
        /// transform, and returns the id written during baking.
        /// </summary>
        private Guid Baker(object g, ObjectAttributes attrib, Rhino.Geometry.Transform transform)
        {

            Guid guid = new Guid();

            string[] typeNames = new string[] { "Point", "Line", "Rectangle", "Circle", "Curve", "Surface", "Box", "Brep", "Mesh", ""};
            int typeIndex = 0;
            RhinoDoc doc = RhinoDoc.ActiveDoc;

            string typeName = g.GetType().ToString();
            // GetType().ToString() gives the full name, such as Grasshopper.Kernel.Types.GH_Point;
            // the piece after the first '_' is "Point".
            string shortName = typeName.Split('_')[1];
            // Stops at the first match, or at 9 when nothing matches, in which case none of the
            // branches below bakes.
            while (typeIndex < 9 && shortName != typeNames[typeIndex])
                typeIndex++;

            if (typeIndex == 0)
                (g as GH_Point).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 1)
                (g as GH_Line).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 2)
                (g as GH_Rectangle).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 3)
                (g as GH_Circle).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 4)
                (g as GH_Curve).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 5)
                (g as GH_Surface).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 6)
                (g as GH_Box).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 7)
                (g as GH_Brep).BakeGeometry(doc, attrib, ref guid);

            else if (typeIndex == 8)
                (g as GH_Mesh).BakeGeometry(doc, attrib, ref guid);

            // Translates the baked object in the document; deleteOriginal is true, so the unmoved
            // copy is not kept.
            doc.Objects.Transform(guid, transform, true);
            return guid;
        }

        /// <summary>
        /// Converts one branch of layer-name goo to strings with CastTo, keeping order and count so
        /// item indexes still line up.
        /// </summary>
        private List<string> ToStrings(List<GH_String> strings)
        {
            List<string> names = new List<string>();

            foreach (IGH_Goo item in strings)
            {
                string value;
                item.CastTo<string>(out value);
                names.Add(value);
            }

            return names;
        }

    }


}
