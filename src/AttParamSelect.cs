/*
 * Draws a selector as one column per branch of its owner's structure, with a radio-style circle
 * and label for each item and a title bar above. Layout flattens the items across branches into
 * one running index and builds the node and label lists. Render reads those lists, and
 * RespondToMouseDown hit-tests them, so these lists must match the last layout. Clicking an item
 * stores its index in the owner's Hot field and asks for a new solution, which updates the
 * selection state shown on the next layout.
 */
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
        /// <summary>
        /// Serves both as the vertical spacing between rows and as the gap added after each
        /// column's widest label.
        /// </summary>
        private const float Delta = 28f;

        /// <summary>
        /// A dark slate gray brush at alpha 30.
        /// </summary>
        public static readonly Brush Backbrush = new SolidBrush(Color.FromArgb(30, Color.DarkSlateGray));

        private readonly StringFormat _centered = new StringFormat
        {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
        };

        private readonly StringFormat _leftCentered = new StringFormat
        {
            Alignment = StringAlignment.Near,
            LineAlignment = StringAlignment.Center
        };

        protected readonly float Mingrip = 10f;

        private int _itemCount;

        private float _maxw;

        private List<PointF> _nodes = new List<PointF>();

        /// <summary>
        /// Branch headers, one per column. They use the width-only Node constructor, so Checked
        /// stays false and they draw in dim gray.
        /// </summary>
        private readonly List<Node> labels = new List<Node>();

        /// <summary>
        /// Item circles in flattened order. The position in this list equals the item's index in
        /// Owner.Items.
        /// </summary>
        private readonly List<Node> nodes = new List<Node>();

        private readonly float Diameter = 10f;

        public AttParamSelect(SelectionKmp owner) : base(owner) { }

        protected override void Layout()
        {
            _itemCount = Owner.Structure.Sum(i => i.Count);
            nodes.Clear();
            labels.Clear();
            // With no items, the node and label lists stay empty and the body is a fixed 120×30
            // box.
            if (_itemCount == 0) { Bounds = new RectangleF(Pivot.X, Pivot.Y - 25f, 120f, 30f); return; }
            float columnOffset = 14f;
            int index = 0;
            var sizes = new List<float>();
            // Height comes from the longest branch. With at most 3 items, 3×28=84 is above the 40
            // minimum, giving 94. The first row then lands at Pivot.Y + (28−94)/2 + 20 = Pivot.Y −
            // 13.
            var height = _itemCount == 0 ? 30f : Math.Max(40f, Owner.Structure.Max(i => i.Count) * Delta) + 10f;
            var itemTop = Pivot.Y + (Delta - height)/2 + 20f;
            foreach (var branch in Owner.Structure)
            {
                int count = branch.Count;
                float width = 0f;
                float left = Pivot.X + columnOffset;
                for (int i = 0; i < count; i++)
                {
                    // Items are read sequentially across all branches, so the branch counts must
                    // add up to the number of entries in Items.
                    var item = Owner.Items[index];
                    // The running maximum means each node's hit area uses the widest label
                    // measured so far in its column.
                    width = Math.Max(width, GH_FontServer.MeasureString(item.Name, GH_FontServer.Small).Width);
                    var loc = new PointF(left, itemTop + i*Delta);
                    var circle = Square(loc, Diameter);
                    var mouseArea = circle;
                    // Enlarges the hit target beyond the 10-unit circle and extends it rightward
                    // over the label text.
                    mouseArea.Inflate(5f, 8f);
                    mouseArea.Width += width;
                    nodes.Add(new Node(loc, item.Name, circle, index++, item.Selected, mouseArea));
                }
                // The header sits 8 units left of and 20 units above the column's first row, and
                // its underline spans the column's label width.
                labels.Add(new Node(new PointF(left - 8f, itemTop - 20f), branch.Name, width));
                sizes.Add(width + Delta);
                columnOffset += width + Delta;
            }
            _maxw = sizes.Max();
            // The box spans the summed column widths plus a 25-unit title band and padding, and is
            // then widened by 14 on each side.
            var bounds = new RectangleF(Pivot.X, Pivot.Y - height/2 - 25f, sizes.Sum(), height + 50f);
            bounds.Inflate(14f, 0f);
            Bounds = bounds;
        }

        private RectangleF Square(PointF p, float r) { return new RectangleF(p.X - r/2, p.Y - r/2, r, r); }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Wires draw only the incoming wires, and Overlay draws nothing. Every other channel
            // redraws the full body.
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    RenderIncomingWires(canvas.Painter, Owner.Sources, Owner.WireDisplay);
                    break;
                case GH_CanvasChannel.Overlay:
                    break;
                default:
                    // When there is at least one branch, the top 25 units are kept for the title
                    // bar.
                    var body = Owner.Structure.Count == 0 ? Bounds : new RectangleF(Bounds.X, Bounds.Y + 25f, Bounds.Width, Bounds.Height - 25f);
                    var titleBar = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, 25f);
                    var capsule = GH_Capsule.CreateCapsule(body, GH_Palette.Blue, 3, 2);
                    capsule.AddInputGrip(Owner.Attributes.InputGrip);
                    capsule.AddOutputGrip(Owner.Attributes.OutputGrip);
                    capsule.Render(graphics, GH_CapsuleRenderEngine.GetImpliedStyle(GH_Palette.Normal, Owner.Attributes.Selected, Owner.Locked, false));
                    if (Owner.Structure.Count == 0)
                    {
                        graphics.DrawString("Item Selector", GH_FontServer.Standard, Brushes.Black, Bounds, _centered);
                        capsule.Dispose();
                        return;
                    }
                    capsule = GH_Capsule.CreateTextCapsule(titleBar, titleBar, GH_Palette.Normal, Owner.Title, GH_FontServer.Standard, 4, 3);
                    capsule.Render(graphics, Color.DimGray);
                    capsule.Dispose();
                    var lineStart = new SizeF(0f, 6f);
                    foreach (var label in labels)
                    {
                        graphics.DrawString(label.Text, GH_FontServer.Small, label.Checked ? Brushes.Black : Brushes.DimGray, label.Loc, _leftCentered);
                        var lineEnd = new SizeF(label.Width, lineStart.Height);
                        graphics.DrawLine(Pens.DimGray, label.Loc + lineStart, label.Loc + lineEnd);
                    }
                    foreach (var node in nodes)
                    {
                        var bounds = node.Rect;
                        // The label starts just right of the circle. A selected item gets black
                        // text and a filled inner dot 2 units smaller on each side.
                        graphics.DrawString(node.Text, GH_FontServer.Small, node.Checked ? Brushes.Black : Brushes.DimGray, TextLoc(node.Loc), _leftCentered);
                        graphics.FillEllipse(Brushes.Gainsboro, bounds);
                        graphics.DrawEllipse(Pens.Black, bounds);
                        if (!node.Checked)
                            continue;
                        bounds.Inflate(-2f, -2f);
                        graphics.FillEllipse(Brushes.Black, bounds);
                    }
                    break;
            }
        }

        private PointF TextLoc(PointF p)
        {
            // Moves past the circle's radius (5) plus a 3-unit gap, 8 units in all.
            p.X += Diameter/2 + 3;
            return p;
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (e.Button != MouseButtons.Left) return base.RespondToMouseDown(sender, e);
            // Takes the first node whose hit area contains the click. Because nodes are stored in
            // flattened order, this position is also the item index.
            int index = nodes.FindIndex(i => i.Area.Contains(e.CanvasLocation));
            if (index < 0) return base.RespondToMouseDown(sender, e);
            Owner.Hot = index;
            // Passing true recomputes the solution so the owner can apply the new Hot item.
            Owner.ExpireSolution(true);
            return GH_ObjectResponse.Handled;
        }

        /// <summary>
        /// Holds either an item, with its circle, hit area and selected state, or a column header,
        /// with only its location, text and width.
        /// </summary>
        private class Node
        {
            public readonly bool Checked;
            public readonly float Width;
            public readonly PointF Loc;
            public readonly RectangleF Rect;
            public readonly string Text;
            private int _index;

            public RectangleF Area;

            public Node(PointF loc, string text, RectangleF rect, int index, bool @checked, RectangleF area)
            {
                Loc = loc;
                Text = text;
                Rect = rect;
                _index = index;
                Checked = @checked;
                Area = area;
            }

            public Node(PointF loc, string text, float width)
            {
                Loc = loc;
                Text = text;
                Width = width;
            }
        }
    }
}
