using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Heteroptera
{
    internal class AttParamSelect : GH_Attributes<SelectionKmp>
    {
        private const float Delta = 28f;

        public static readonly Brush Backbrush = new SolidBrush(Color.FromArgb(30, Color.DarkSlateGray));

        private readonly StringFormat _macen = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        private readonly StringFormat _mama = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };

        protected readonly float Mingrip = 10f;

        private int _cc;

        private float _maxw;

        private List<PointF> _nodes = new List<PointF>();

        private readonly List<Nodes4This> labels = new List<Nodes4This>();

        private readonly List<Nodes4This> nodes = new List<Nodes4This>();

        private readonly float R = 10f;

        public AttParamSelect(SelectionKmp owner) : base(owner) { }

        protected override void Layout()
        {
            _cc = Owner.Structure.Sum(i => i.Count);
            nodes.Clear();
            labels.Clear();
            if (_cc == 0) { Bounds = new RectangleF(Pivot.X, Pivot.Y - 25f, 120f, 30f); return; }
            float top = 14f;
            int ii = 0;
            var sizes = new List<float>();
            var h = _cc == 0 ? 30f : Math.Max(40f, Owner.Structure.Max(i => i.Count) * Delta) + 10f;
            var itop = Pivot.Y + (Delta - h)/2 + 20f;
            foreach (var ins in Owner.Structure)
            {
                int cob = ins.Count;
                float ds = 0f;
                float lt = Pivot.X + top;
                for (int i = 0; i < cob; i++)
                {
                    var n = Owner.Items[ii];
                    ds = Math.Max(ds, GH_FontServer.MeasureString(n.Name, GH_FontServer.Small).Width);
                    var loc = new PointF(lt, itop + i*Delta);
                    var cur = Squar(loc, R);
                    var mouseArea = cur;
                    mouseArea.Inflate(5f, 8f);
                    mouseArea.Width += ds;
                    nodes.Add(new Nodes4This(loc, n.Name, cur, ii++, n.Selected, mouseArea));
                }
                labels.Add(new Nodes4This(new PointF(lt - 8f, itop - 20f), ins.Name, ds));
                sizes.Add(ds + Delta);
                top += ds + Delta;
            }
            _maxw = sizes.Max();
            var bounds = new RectangleF(Pivot.X, Pivot.Y - h/2 - 25f, sizes.Sum(), h + 50f);
            bounds.Inflate(14f, 0f);
            Bounds = bounds;
        }

        private RectangleF Squar(PointF p, float r) { return new RectangleF(p.X - r/2, p.Y - r/2, r, r); }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
                    break;
                case GH_CanvasChannel.Overlay:
                    break;
                default:
                    var loc = Owner.Structure.Count == 0 ? Bounds : new RectangleF(Bounds.X, Bounds.Y + 25f, Bounds.Width, Bounds.Height - 25f);
                    var top = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, 25f);
                    var capsule = GH_Capsule.CreateCapsule(loc, GH_Palette.Blue, 3, 2);
                    capsule.AddInputGrip(Owner.Attributes.InputGrip);
                    capsule.AddOutputGrip(Owner.Attributes.OutputGrip);
                    capsule.Render(graphics, GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Owner.Attributes.Selected, Owner.Locked, false));
                    if (Owner.Structure.Count == 0)
                    {
                        graphics.DrawString("Item Selector", GH_FontServer.Standard, Brushes.Black, Bounds, _macen);
                        capsule.Dispose();
                        return;
                    }
                    capsule = GH_Capsule.CreateTextCapsule(top, top, GH_Palette.Normal, Owner.Title, GH_FontServer.Standard, 4, 3);
                    capsule.Render(graphics, Color.DimGray);
                    capsule.Dispose();
                    var dd = new SizeF(0f, 6f);
                    foreach (var ins in labels)
                    {
                        graphics.DrawString(ins.Text, GH_FontServer.Small, ins.Checked ? Brushes.Black : Brushes.DimGray, ins.Loc, _mama);
                        var bb = new SizeF(ins.D, dd.Height);
                        graphics.DrawLine(Pens.DimGray, ins.Loc + dd, ins.Loc + bb);
                    }
                    foreach (var ins in nodes)
                    {
                        var bounds = ins.Rect;
                        graphics.DrawString(ins.Text, GH_FontServer.Small, ins.Checked ? Brushes.Black : Brushes.DimGray, TextLoc(ins.Loc), _mama);
                        graphics.FillEllipse(Brushes.Gainsboro, bounds);
                        graphics.DrawEllipse(Pens.Black, bounds);
                        if (!ins.Checked)
                            continue;
                        bounds.Inflate(-2f, -2f);
                        graphics.FillEllipse(Brushes.Black, bounds);
                    }
                    break;
            }
        }

        private PointF TextLoc(PointF p)
        {
            p.X += R/2 + 3;
            return p;
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button != MouseButtons.Left) return base.RespondToMouseDown(sender, e);
            int t = nodes.FindIndex(i => i.Area.Contains(e.CanvasLocation));
            if (t < 0) return base.RespondToMouseDown(sender, e);
            Owner.Hot = t;
            Owner.ExpireSolution(true);
            return GH_ObjectResponse.Handled;
        }

        private class Nodes4This
        {
            public readonly bool Checked;
            public readonly float D;
            public readonly PointF Loc;
            public readonly RectangleF Rect;
            public readonly string Text;
            private int _index;

            public RectangleF Area;

            public Nodes4This(PointF loc, string text, RectangleF rect, int index, bool @checked, RectangleF area)
            {
                Loc = loc;
                Text = text;
                Rect = rect;
                _index = index;
                Checked = @checked;
                Area = area;
            }

            public Nodes4This(PointF loc, string text, float dd)
            {
                Loc = loc;
                Text = text;
                D = dd;
            }
        }
    }
}
