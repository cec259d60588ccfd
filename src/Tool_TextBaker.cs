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
        private bool _activate;
        private string _txt = "";
        private List<ObjectAttributes> _atts;

        private readonly Font Pfont = new Font("Lucida Sans Typewriter");
        private readonly string[] _ha = { "Left", "Center", "Right" };
        private readonly string[] _va = { "Top", "Middle", "Bottom" };

        private readonly TextJustification[] _just =
        {
            TextJustification.TopLeft, TextJustification.TopCenter, TextJustification.TopRight,
            TextJustification.MiddleLeft, TextJustification.MiddleCenter, TextJustification.MiddleRight,
            TextJustification.BottomLeft, TextJustification.BottomCenter, TextJustification.BottomRight
        };

        private List<TextEntity> _textentlist;
        private readonly ObjectAttributes DefAtt = new Att_Goo().Value;
        private int _fontindex;
        private bool _hasAttribute;
        private bool _IsDotText;
        private bool _mask;
        private List<Transform> _justiforms;
        private int mod = 5;
        private List<Color> _overcol;
        public List<int> ModList;
        private List<Text3d> distexts;
        private BoundingBox c_clip = BoundingBox.Empty;
        private Rhino.DocObjects.Font Rfont;

        /// <summary> Initializes a new instance of the TextBaker class. </summary>
        public TextBaker() : base("Text Baker", "Textbaker", "Either TextDot or MonoSpace-Text baking with justification, \nYou can Right click on Text Baker icon and choose to bake the string as a \"3D Text\" or as a \"Text Dot\"", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub

        ) { }

        protected override Bitmap Icon => GetValue(Properties.Resources.Dot_Text, false) ? Properties.Resources.DOTEXT : Properties.Resources.c_Text_Baker;
        public override Guid ComponentGuid => new Guid("{998fedaa-a7ff-4643-b8b9-7d600c0f6e30}");
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            var doTxt = GetValue(Properties.Resources.Dot_Text, false);
            var itm = Menu_AppendItem(menu, Properties.Resources.Dot_Text, HitMask, Properties.Resources.DOTEXT, true, 
                doTxt);
            itm.ToolTipText =
                @"Insert DotText";
            Menu_AppendSeparator(menu);
    Menu_AppendItem(menu, Properties.Resources.On_Screen, HitMask, Properties.Resources.film, !doTxt,
                GetValue(Properties.Resources.On_Screen, false)).ToolTipText = "On-Screen displaying";

          Menu_AppendItem(menu, Properties.Resources.Enable_Mask, HitMask, !doTxt,
                GetValue(Properties.Resources.Enable_Mask, false)).ToolTipText=
                        "Enables Text background Mask" ;
          
        }

        private void HitMask(object sender, EventArgs e)
        {
            RecordUndoEvent("Menu");
            var mn = sender.ToString();
            SetValue(mn, !GetValue(mn, false));
            if (mn == Properties.Resources.Dot_Text) DestroyIconCache();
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
            pManager[3].Optional = true;
            var modname = pManager[4] as Param_Integer;
            
            int i = 0;
            foreach (var n in _va.SelectMany(v=>_ha.Select(h=>v + " " + h)))
                modname?.AddNamedValue(n, i++);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        public override bool Read(GH_IReader reader)
        {
            resetFont();
            return base.Read(reader);
        }
        private void resetFont() => Rfont = RhinoDoc.ActiveDoc.Fonts[RhinoDoc.ActiveDoc.Fonts.FindOrCreate("Lucida Sans Typewriter", false, false)];

        public override void AddedToDocument(GH_Document document)
        {
            resetFont();
            Rfont = RhinoDoc.ActiveDoc.Fonts[RhinoDoc.ActiveDoc.Fonts.FindOrCreate("Lucida Sans Typewriter", false, false)];
        }

        protected override void BeforeSolveInstance()
        {
            _textentlist = new List<TextEntity>();
            _justiforms = new List<Transform>();
            _overcol = new List<Color>();
            _atts = new List<ObjectAttributes>();
            _mask = GetValue(Properties.Resources.Enable_Mask,false);
            ModList= new List<int>();
            _hasAttribute = false;
            _IsDotText = GetValue(Properties.Resources.Dot_Text,false);
            c_clip = BoundingBox.Empty;
            distexts = new List<Text3d>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var plane = new Plane();
            var size = 0.0;
            DA.GetData("Text", ref _txt);
            DA.GetData("Size", ref size);
            DA.GetData("Location", ref plane);
            DA.GetData("Bake", ref _activate);
            DA.GetData("Justification", ref mod);
            mod %= 9;
            Message = _just[mod].ToString();
            var bluh = DefAtt;
            _hasAttribute = DA.GetData("Attribute", ref bluh);
            
            _atts.Add(bluh);

            var te = new TextEntity
            {
                Plane = plane,
                PlainText = _txt,
                Justification = _just[mod],
                TextHeight = size,
                Font = Rfont,
                MaskEnabled = _mask,
                MaskUsesViewportColor = true,
                MaskOffset = size/2,
            };
            _textentlist.Add(te);
            var t = new Text3d(_txt, Plane.WorldXY, size)
            {
                FontFace = Rfont.FamilyPlusFaceName
            };
            var baseheight = 0.0;
            var basewidth = 0.0;
            switch (mod)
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
            switch (mod)
            {
                case 1:
                case 4:
                case 7:
                    basewidth = -.5 * t.BoundingBox.Max.X;
                    break;
                case 2:
                case 5:
                case 8:
                    basewidth = -1.0 * t.BoundingBox.Max.X;
                    break;
            }
            plane.Origin = plane.PointAt(basewidth, baseheight);
            t.TextPlane = plane;
            distexts.Add(t);
            c_clip.Union(t.BoundingBox);
            _justiforms.Add(GetJustifrom(te));
        }

        public override BoundingBox ClippingBox => c_clip;

        protected override void AfterSolveInstance()
        {
            if(_activate)
            Bakerman(RhinoDoc.ActiveDoc);
        }

        private Color bk(Color c)
        {
            return c.GetBrightness() < 0.5 ? Color.White : Color.Black;
        }
        
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            if (Locked) return;
            if (!_textentlist.Any()) return;
            var cs = OnPingDocument().PreviewColourSelected;
            args.Display.DepthMode=DepthMode.AlwaysInFront;
            if (GetValue(Properties.Resources.Dot_Text,false))
            {
                var pairs = _textentlist.Select((t, i) => new {loc = t.Plane.Origin, color=_atts[i].ObjectColor, text=t.PlainText});
                if (Attributes.Selected)
                {
                    foreach (var p in pairs)
                    args.Display.DrawDot(p.loc, p.text, cs, System.Drawing.Color.White);
                }
                else
                {
                    foreach (var p in pairs)
                    args.Display.DrawDot(p.loc, p.text, p.color, bk(p.color));
                }
            }
            else if (Attributes.Selected)
                distexts.Select((t, i) => new {t, c = _atts[i].ObjectColor}).ToList()
                    .ForEach(i => args.Display.Draw3dText(i.t, cs));
            else if (GetValue(Properties.Resources.On_Screen, false))
                _textentlist.Select((t, i) => new{text=t.PlainText, loc=t.Plane.Origin, C=_atts[i].ObjectColor}).ToList()
                    .ForEach(i => args.Display.Draw2dText(i.text, i.C, i.loc,true));
            else
                distexts.Select((t, i) => new {t, c = _atts[i].ObjectColor}).ToList()
                    .ForEach(i =>args.Display.Draw3dText(i.t, i.c));
            args.Display.DepthMode = DepthMode.Neutral;
        }

        private Transform GetJustifrom(TextEntity a)
        {
            var bbox = a.GetBoundingBox(a.Plane);
            var sz = bbox.Diagonal;
            var index = (int)a.Justification;
            var vz = -((index >> 1) & 3) / 2.0;
            var vy = 1.0 - ((index >> 17) & 3) / 2.0;
            var filterVector = (Vector3d)(a.Plane.PointAt(sz.X * vz, sz.Y * vy));
            var transNormal = Transform.Translation(filterVector);
            return transNormal;
        }

        public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> objIds)
        {
            if (_IsDotText)
                objIds.AddRange(_textentlist.Select((t, i) => RhinoDoc.ActiveDoc.Objects
                    .AddTextDot(t.PlainText, t.Plane.Origin, att)));
            else
            objIds.AddRange(
                _textentlist.Select(t => RhinoDoc.ActiveDoc.Objects.AddText(t, att)));
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            objIds.AddRange(Bakerman(doc));
        }

        private List<Guid> Bakerman(RhinoDoc doc)
        {
            var ids = new List<Guid>();
            ids.AddRange(_IsDotText
                 ? _textentlist.Select((t, i) => RhinoDoc.ActiveDoc.Objects.AddTextDot(t.PlainText, t.Plane.Origin, _atts[i]))
                 : _textentlist.Select((t, i) => RhinoDoc.ActiveDoc.Objects.AddText(t, _atts[i])));
            return ids;
        }
    }
}
