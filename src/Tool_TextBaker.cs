/*
 * Builds one text per solve iteration from a plane, string, size, attribute and justification
 * index, previews it, and adds it to the active Rhino document as text objects or as text dots.
 * BeforeSolveInstance empties the per-solution lists. SolveInstance appends to _textEntities,
 * _atts and _displayTexts, which share one index per iteration. AfterSolveInstance bakes them all
 * if the Bake flag is set. Context-menu toggles stored with SetValue choose dot mode, on-screen 2D
 * preview and text masking. _font is set in Read and AddedToDocument before any solve uses it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using GH_IO.Serialization;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Font = Rhino.DocObjects.Font;

namespace Heteroptera
{
    public class TextBaker : GH_Component
    {
        /// <summary>
        /// Overwritten in each iteration, so the Bake value of the last iteration decides whether
        /// AfterSolveInstance bakes.
        /// </summary>
        private bool _activate;
        private string _txt = "";
        private List<ObjectAttributes> _atts;

        private readonly Font Pfont = new Font("Lucida Sans Typewriter");
        private readonly string[] _horizontal = { "Left", "Center", "Right" };
        private readonly string[] _vertical = { "Top", "Middle", "Bottom" };

        /// <summary>
        /// The order is Top, Middle, Bottom rows of Left, Center, Right columns, matching the named
        /// values 0–8 added to the Justification input. For example, 5 is MiddleRight and the input
        /// default 6 is BottomLeft.
        /// </summary>
        private readonly TextJustification[] _justifications =
        {
            TextJustification.TopLeft, TextJustification.TopCenter, TextJustification.TopRight,
            TextJustification.MiddleLeft, TextJustification.MiddleCenter, TextJustification.MiddleRight,
            TextJustification.BottomLeft, TextJustification.BottomCenter, TextJustification.BottomRight
        };

        private List<TextEntity> _textEntities;
        /// <summary>
        /// Used when the optional Attribute input has no data. Every such iteration adds this same
        /// instance to _atts.
        /// </summary>
        private readonly ObjectAttributes DefAtt = new Att_Goo().Value;
        private int _fontindex;
        private bool _hasAttribute;
        private bool _IsDotText;
        private bool _mask;
        private List<Transform> _justificationTransforms;
        private int _justification = 5;
        private List<Color> _overcol;
        public List<int> ModList;
        private List<Text3d> _displayTexts;
        /// <summary>
        /// Union of the preview Text3d boxes, reported through ClippingBox so the viewport does not
        /// clip the preview.
        /// </summary>
        private BoundingBox _clippingBox = BoundingBox.Empty;
        private Rhino.DocObjects.Font _font;

        /// <summary> Initializes a new instance of the TextBaker class. </summary>
        public TextBaker() : base("Text Baker", "Textbaker", "Either TextDot or MonoSpace-Text baking with justification, \nYou can Right click on Text Baker icon and choose to bake the string as a \"3D Text\" or as a \"Text Dot\"", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub

        ) { }

        /// <summary>
        /// The icon depends on the Dot_Text setting, which is why toggling that option destroys the
        /// icon cache.
        /// </summary>
        protected override Bitmap Icon => GetValue(Properties.Resources.Dot_Text, false) ? Properties.Resources.DOTEXT : Properties.Resources.c_Text_Baker;
        public override Guid ComponentGuid => new Guid("{998fedaa-a7ff-4643-b8b9-7d600c0f6e30}");
        /// <summary>
        /// The On_Screen and Enable_Mask items are enabled only while dot mode is off. The dot
        /// preview and dot baking do not use those settings.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            var dotText = GetValue(Properties.Resources.Dot_Text, false);
            var item = Menu_AppendItem(menu, Properties.Resources.Dot_Text, Menu_OptionClicked, Properties.Resources.DOTEXT, true, 
                dotText);
            item.ToolTipText =
                @"Insert DotText";
            Menu_AppendSeparator(menu);
    Menu_AppendItem(menu, Properties.Resources.On_Screen, Menu_OptionClicked, Properties.Resources.film, !dotText,
                GetValue(Properties.Resources.On_Screen, false)).ToolTipText = "On-Screen displaying";

          Menu_AppendItem(menu, Properties.Resources.Enable_Mask, Menu_OptionClicked, !dotText,
                GetValue(Properties.Resources.Enable_Mask, false)).ToolTipText=
                        "Enables Text background Mask" ;
          
        }

        /// <summary>
        /// The item's text doubles as the settings key, so the menu label must equal the resource
        /// string read by GetValue. Expiring the solution reruns BeforeSolveInstance, which reads
        /// _mask and _IsDotText again.
        /// </summary>
        private void Menu_OptionClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Menu");
            var option = sender.ToString();
            SetValue(option, !GetValue(option, false));
            if (option == Properties.Resources.Dot_Text) DestroyIconCache();
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            
            pManager.AddPlaneParameter("Location", "L", "Location of the Text", GH_ParamAccess.item);
            pManager.AddTextParameter("Text", "T", "Text to bake", GH_ParamAccess.item);
            pManager.AddNumberParameter("Size", "S", "Text Size", GH_ParamAccess.item, 1);
            pManager.AddParameter(new Att_Par(), "Attribute", "A", QHatch.AttributeDescription, GH_ParamAccess.item);
            pManager.AddIntegerParameter("Justification", "J", @"Text Justification" + Properties.Resources.ParamOption,
                GH_ParamAccess.item, 6);
            pManager.AddBooleanParameter("Bake", "B", "Baking the text", GH_ParamAccess.item, false);
            // Attribute, at index 3, may be left unconnected, in which case DefAtt is used.
            pManager[3].Optional = true;
            // Index 4 is the Justification input. The cast yields null only if that order changes,
            // and the null-conditional call then skips naming.
            var justificationParam = pManager[4] as Param_Integer;
            
            int i = 0;
            // SelectMany produces "Top Left", "Top Center", … "Bottom Right" with values 0–8, in
            // the same order as _justifications.
            foreach (var name in _vertical.SelectMany(v=>_horizontal.Select(h=>v + " " + h)))
                justificationParam?.AddNamedValue(name, i++);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        /// <summary>
        /// Sets the font before deserialising, so a component loaded from a file has a font before
        /// its first solve.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            ResetFont();
            return base.Read(reader);
        }
        /// <summary>
        /// FindOrCreate returns an index into the active document's font table. The font is looked
        /// up there rather than kept from Pfont.
        /// </summary>
        private void ResetFont() => _font = RhinoDoc.ActiveDoc.Fonts[RhinoDoc.ActiveDoc.Fonts.FindOrCreate("Lucida Sans Typewriter", false, false)];

        /// <summary>
        /// Runs when the component is placed on a canvas, so a new component also has _font before
        /// solving.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            ResetFont();
            _font = RhinoDoc.ActiveDoc.Fonts[RhinoDoc.ActiveDoc.Fonts.FindOrCreate("Lucida Sans Typewriter", false, false)];
        }

        /// <summary>
        /// Clears every per-solution list and reads the menu settings once, so each solution
        /// previews and bakes only the texts of its own iterations.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _textEntities = new List<TextEntity>();
            _justificationTransforms = new List<Transform>();
            _overcol = new List<Color>();
            _atts = new List<ObjectAttributes>();
            _mask = GetValue(Properties.Resources.Enable_Mask,false);
            ModList= new List<int>();
            _hasAttribute = false;
            _IsDotText = GetValue(Properties.Resources.Dot_Text,false);
            _clippingBox = BoundingBox.Empty;
            _displayTexts = new List<Text3d>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var plane = new Plane();
            var size = 0.0;
            DA.GetData("Text", ref _txt);
            DA.GetData("Size", ref size);
            DA.GetData("Location", ref plane);
            DA.GetData("Bake", ref _activate);
            DA.GetData("Justification", ref _justification);
            // Maps non-negative inputs onto 0–8; for example, 12 becomes 3 (MiddleLeft).
            _justification %= 9;
            Message = _justifications[_justification].ToString();
            var attributes = DefAtt;
            // GetData returns whether data was present, and the local keeps DefAtt when nothing
            // was supplied.
            _hasAttribute = DA.GetData("Attribute", ref attributes);
            
            _atts.Add(attributes);

            // Used for baking and for the dot and 2D previews. The mask offset is half the text
            // height, and the mask takes the viewport colour.
            var textEntity = new TextEntity
            {
                Plane = plane,
                PlainText = _txt,
                Justification = _justifications[_justification],
                TextHeight = size,
                Font = _font,
                MaskEnabled = _mask,
                MaskUsesViewportColor = true,
                MaskOffset = size/2,
            };
            _textEntities.Add(textEntity);
            // Built on WorldXY first, so BoundingBox.Max.X below measures the text width in its
            // own coordinates before the plane is moved.
            var text3d = new Text3d(_txt, Plane.WorldXY, size)
            {
                FontFace = _font.FamilyPlusFaceName
            };
            var baseheight = 0.0;
            var basewidth = 0.0;
            // Vertical shift of the preview: top rows (0–2) move down by the full size, middle
            // rows (3–5) by half, and bottom rows stay put. With size 2 and index 4, baseheight is
            // -1.
            switch (_justification)
            {
                case 0:
                case 1:
                case 2:
                    baseheight = -1.0 * size;
                    break;
                case 3:
                case 4:
                case 5:
                    baseheight = -.5 * size;
                    break;
            }
            // Horizontal shift: the center column (1, 4, 7) moves left by half the measured width,
            // and the right column (2, 5, 8) by the full width. With width 6 and index 5,
            // basewidth is -6.
            switch (_justification)
            {
                case 1:
                case 4:
                case 7:
                    basewidth = -.5 * text3d.BoundingBox.Max.X;
                    break;
                case 2:
                case 5:
                case 8:
                    basewidth = -1.0 * text3d.BoundingBox.Max.X;
                    break;
            }
            // Plane is a value type, so this moves only the local copy. textEntity keeps the
            // unshifted plane and applies its own Justification, while only the Text3d preview
            // uses the shifted origin.
            plane.Origin = plane.PointAt(basewidth, baseheight);
            text3d.TextPlane = plane;
            _displayTexts.Add(text3d);
            // Taken after TextPlane is set, so the box covers the positioned preview.
            _clippingBox.Union(text3d.BoundingBox);
            _justificationTransforms.Add(GetJustificationTransform(textEntity));
        }

        /// <summary>
        /// Grasshopper reads this so the preview texts are inside the view's clipping range.
        /// </summary>
        public override BoundingBox ClippingBox => _clippingBox;

        /// <summary>
        /// Bakes on every solution where the last Bake value is true, so an input held true adds a
        /// new set of objects each time the component solves.
        /// </summary>
        protected override void AfterSolveInstance()
        {
            if(_activate)
            BakeTexts(RhinoDoc.ActiveDoc);
        }

        /// <summary>
        /// Chooses a readable label colour for a dot. A brightness below 0.5 gives white text, so a
        /// dark blue dot gets white text and yellow gets black.
        /// </summary>
        private Color ContrastColor(Color c)
        {
            return c.GetBrightness() < 0.5 ? Color.White : Color.Black;
        }
        
        /// <summary>
        /// Picks one mode in order: dots in dot mode, 3D text in the selection colour when
        /// selected, 2D screen text when On_Screen is set, and otherwise 3D text in each
        /// attribute's colour. The early returns come before the depth mode changes, and the mode
        /// is restored to Neutral afterwards.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            if (Locked) return;
            if (!_textEntities.Any()) return;
            var selectedColor = OnPingDocument().PreviewColourSelected;
            args.Display.DepthMode=DepthMode.AlwaysInFront;
            if (GetValue(Properties.Resources.Dot_Text,false))
            {
                // The index pairs each entity with its attribute, relying on _textEntities and
                // _atts growing together in SolveInstance.
                var pairs = _textEntities.Select((t, i) => new {loc = t.Plane.Origin, color=_atts[i].ObjectColor, text=t.PlainText});
                // A selected component draws every dot in the document's selection colour with
                // white text. Otherwise each dot uses its own attribute colour.
                if (Attributes.Selected)
                {
                    foreach (var p in pairs)
                    args.Display.DrawDot(p.loc, p.text, selectedColor, System.Drawing.Color.White);
                }
                else
                {
                    foreach (var p in pairs)
                    args.Display.DrawDot(p.loc, p.text, p.color, ContrastColor(p.color));
                }
            }
            else if (Attributes.Selected)
                _displayTexts.Select((t, i) => new {t, c = _atts[i].ObjectColor}).ToList()
                    .ForEach(i => args.Display.Draw3dText(i.t, selectedColor));
            else if (GetValue(Properties.Resources.On_Screen, false))
                _textEntities.Select((t, i) => new{text=t.PlainText, loc=t.Plane.Origin, C=_atts[i].ObjectColor}).ToList()
                    .ForEach(i => args.Display.Draw2dText(i.text, i.C, i.loc,true));
            else
                _displayTexts.Select((t, i) => new {t, c = _atts[i].ObjectColor}).ToList()
                    .ForEach(i =>args.Display.Draw3dText(i.t, i.c));
            args.Display.DepthMode = DepthMode.Neutral;
        }

        /// <summary>
        /// Derives offset factors from bit groups of the justification enum value: xFactor from the
        /// bits above bit 0, and yFactor from the bits from bit 17. Scaled by the entity's
        /// bounding-box diagonal, they give a point on the plane that becomes the translation.
        /// </summary>
        private Transform GetJustificationTransform(TextEntity textEntity)
        {
            var bbox = textEntity.GetBoundingBox(textEntity.Plane);
            var size = bbox.Diagonal;
            var index = (int)textEntity.Justification;
            var xFactor = -((index >> 1) & 3) / 2.0;
            var yFactor = 1.0 - ((index >> 17) & 3) / 2.0;
            var filterVector = (Vector3d)(textEntity.Plane.PointAt(size.X * xFactor, size.Y * yFactor));
            return Transform.Translation(filterVector);
        }

        /// <summary>
        /// Uses the single attribute object passed in for every text instead of the per-item
        /// attributes. Dots are placed at each entity's plane origin.
        /// </summary>
        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> objIds)
        {
            if (_IsDotText)
                objIds.AddRange(_textEntities.Select((t, i) => RhinoDoc.ActiveDoc.Objects
                    .AddTextDot(t.PlainText, t.Plane.Origin, att)));
            else
            objIds.AddRange(
                _textEntities.Select(t => RhinoDoc.ActiveDoc.Objects.AddText(t, att)));
        }

        /// <summary>
        /// Without passed attributes, each text is baked with the attribute collected in its own
        /// iteration.
        /// </summary>
        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            objIds.AddRange(BakeTexts(doc));
        }

        /// <summary>
        /// Returns the new object IDs in iteration order, as text dots or text objects according to
        /// the dot setting read for this solution.
        /// </summary>
        private List<Guid> BakeTexts(RhinoDoc doc)
        {
            var ids = new List<Guid>();
            ids.AddRange(_IsDotText
                 ? _textEntities.Select((t, i) => RhinoDoc.ActiveDoc.Objects.AddTextDot(t.PlainText, t.Plane.Origin, _atts[i]))
                 : _textEntities.Select((t, i) => RhinoDoc.ActiveDoc.Objects.AddText(t, _atts[i])));
            return ids;
        }
    }
}
