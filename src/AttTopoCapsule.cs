/*
 * Draws a component as a circular diagram. The body is a circle centered on the pivot, its
 * diameter taken from the owner's DiagramSize, with NodeCount numbered nodes spaced evenly on its
 * rim. The inputs are stacked as small dots to its left. Layout must run before Render, because
 * Render reads the node positions, rectangles and direction offsets that Layout fills. Arcs and
 * straight links are read from the owner on each render: arc rectangles are relative to the pivot,
 * and straight links name nodes by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

namespace Heteroptera {
    class AttTopoCapsule : GH_ComponentAttributes {

        /// <summary>
        /// Shared 2-pixel black pen for the outer circle and the input dots; it lives as long as
        /// the attributes.
        /// </summary>
        readonly Pen _pen = new Pen(Brushes.Black, 2);
		const float NodeSize = 10;
        readonly Topologymap _comp;
        protected readonly float Mingrip;
        public bool ShowIcon;
        public bool FillBack;

        public AttTopoCapsule(GH_Component owner)
            : base(owner) {
            ShowIcon = true;
            FillBack = true;
            Mingrip = NodeSize;
            _comp = Owner as Topologymap;
        }

        /// <summary>
        /// Parallel lists indexed by node number: _offsets holds the unit direction from the pivot,
        /// _nodes the point on the rim, and _nodrects the 10-by-10 marker box around that point.
        /// </summary>
        List<SizeF> _offsets;
        int _nodeCount;
        List<PointF> _nodes;
        List<RectangleF> _nodrects;

        protected override void Layout() {

            _nodeCount = _comp.NodeCount;
            var diameter = (float)_comp.DiagramSize;
            // Square bounds centered on the pivot, so the pivot is also the center of the circle
            // that the nodes orbit.
            Bounds = new RectangleF(Pivot.X - diameter / 2, Pivot.Y - diameter / 2, diameter, diameter);
            // Inputs start 40 units above the vertical center and step down 20 per input, so three
            // inputs sit at -40, -20 and 0.
            var top = Bounds.Top + Bounds.Height / 2 - 40;

            // distribute input params
            const int step = 20;

            var size = new Size(60, 8);
            foreach (var item in Owner.Params.Input) {
                // Each input sits 70 units left of the circle, 60 wide and 8 high.
                item.Attributes.Pivot = new PointF(Bounds.Left - 70, top);
                item.Attributes.Bounds = new RectangleF(item.Attributes.Pivot, size);
                top += step;
            }




            // With fewer than two nodes the node lists are not rebuilt, and Render draws only the
            // circle and the inputs.
            if (_nodeCount < 2) return;
            // build polygon with nn number of nodes
            var angleStep = 2 * Math.PI / _nodeCount;

            // orbit radius
            var radius = Bounds.Width / 2;

            _nodrects = new List<RectangleF>();
            _nodes = new List<PointF>();
            _offsets = new List<SizeF>();

            for (var i = 0; i < _nodeCount; i++) {
                var x = (float)Math.Cos(i * angleStep);
                // Sine is negated because screen Y grows downward, so node 0 sits at the right and
                // later nodes go counterclockwise; with 4 nodes, node 1 is at the top.
                var y = (float)-Math.Sin(i * angleStep);
                _offsets.Add(new SizeF(x, y));
                var node = PointF.Add(Pivot, new SizeF(x * radius, y * radius));
                _nodes.Add(node);
                // The box is offset by 5, half of NodeSize, so it is centered on the node.
                _nodrects.Add(new RectangleF(node.X - 5, node.Y - 5, NodeSize, NodeSize));
            }


        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) {
            // Custom drawing happens only on the wires channel; every other channel gets the
            // default rendering.
            if (channel != GH_CanvasChannel.Wires) {
                base.Render(canvas, graphics, channel);
                return;
            }

            var textSize = graphics.MeasureString("00", GH_FontServer.ConsoleSmall);

            graphics.DrawEllipse(_pen, Bounds);
            if (_nodeCount >= 2)
            {
                // Draw preview focus
                if (Owner.Hidden) {
                    var bounds = Bounds;
                    bounds.Inflate(15, 15);
                    // A hidden component gets a faint grey halo 15 units larger on every side.
                    canvas.Graphics.FillEllipse(new SolidBrush(Color.FromArgb(30, 0, 0, 0)), bounds);
                }

                if (Owner.Locked)
                    graphics.DrawLine(new Pen(Color.DarkRed, 2), Bounds.Location, new PointF(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));

                var k = 0;

                foreach (var arc in _comp.CanvasArcs) {
                    var arcRect = arc.Rect;
                    // Arc rectangles are stored relative to the pivot and are moved into canvas
                    // space here.
                    arcRect.Offset(Pivot);
                    graphics.DrawArc(Pens.DarkSlateGray, arcRect, arc.Start, arc.Sweep);
                }

                foreach (var connection in _comp.Straights) {
                    graphics.DrawLine(Pens.DarkSlateGray, _nodes[connection.A], _nodes[connection.B]);
                }


                for (var i = 0; i < _nodrects.Count; i++) {
                    var rect = _nodrects[i];
                    graphics.FillEllipse(Brushes.Gainsboro, rect);
                    graphics.DrawEllipse(Pens.Black, rect);
                    var offset = _offsets[i];

                    // Pushes the label outward along the node's unit direction by half of NodeSize
                    // plus the text width, then shifts it back by half the text size so the text
                    // box is centered there. For node 0, with direction (1,0), the left edge lands
                    // NodeSize/2 = 5 units right of the node center.
                    offset = new SizeF(offset.Width * (NodeSize + textSize.Width) / 2 - textSize.Width / 2, offset.Height * (NodeSize + textSize.Width) / 2 - textSize.Height / 2);

                    var textPoint = PointF.Add(_nodes[i], offset);

                    // Labels show the node index padded to two digits, e.g. 03.
                    graphics.DrawString((k++).ToString("00"), GH_FontServer.ConsoleSmall, Brushes.DimGray, textPoint);


                }

            }

            // Render parameters
            foreach (var par in Owner.Params.Input) {
                var r = par.Attributes.Bounds;
                // Each input is drawn as a circle as wide as its 8-unit height, with its name 10
                // units right and 3 units up.
                r.Width = r.Height;
                graphics.FillEllipse(Brushes.White, r);
                graphics.DrawEllipse(_pen, r);
                r.Offset(NodeSize, -3);
                graphics.DrawString(par.Name, GH_FontServer.Standard, Brushes.Black, r.Location);
            }
        }
    }
}
