// Stand-in for Grasshopper, written for Heteroptera: the canvas (over a System.Drawing Graphics), its mouse
// events and the attributes that lay out, draw and answer the mouse for each object on it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel { Groups, Wires, Objects, Overlay }
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }

    /// <summary>The canvas a host draws on: here any System.Drawing surface.</summary>
    public partial class GH_Canvas
    {
        public GH_Canvas(Graphics graphics)
        {
            Graphics = graphics;
            Painter = new GH_Painter(graphics);
        }
        public Graphics Graphics { get; }
        public GH_Painter Painter { get; }
        public GH_Viewport Viewport { get; } = new GH_Viewport();
        /// <summary>How much of the zoomed-in detail shows: 0 when zoomed far out, 255 at full size (the host draws at full size).</summary>
        public static int ZoomFadeLow => 255;
        /// <summary>Grasshopper repaints the canvas; the host draws on demand, so there is nothing to do.</summary>
        public void Refresh() { }
    }

    /// <summary>The canvas view; the host draws at full size.</summary>
    public class GH_Viewport
    {
        public float Zoom { get; set; } = 1f;
    }

    public partial class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button, int clicks)
        {
            CanvasLocation = canvasLocation;
            Button = button;
            Clicks = clicks;
        }
        public PointF CanvasLocation { get; }
        public float CanvasX => CanvasLocation.X;
        public float CanvasY => CanvasLocation.Y;
        public MouseButtons Button { get; }
        public int Clicks { get; }
    }
}

namespace Grasshopper.Kernel
{
    using Grasshopper.GUI.Canvas;

    public partial interface IGH_Attributes
    {
        IGH_DocumentObject DocObject { get; }
        IGH_Attributes Parent { get; }
        IGH_Attributes GetTopLevel { get; }
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        bool HasInputGrip { get; }
        bool HasOutputGrip { get; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract partial class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public IGH_DocumentObject DocObject => Owner;
        public virtual IGH_Attributes Parent => null;
        public IGH_Attributes GetTopLevel => Parent?.GetTopLevel ?? this;
        public RectangleF Bounds { get; set; }
        public PointF Pivot { get; set; }
        public bool Selected { get; set; }
        public virtual bool HasInputGrip => false;
        public virtual bool HasOutputGrip => false;
        public virtual PointF InputGrip => new PointF(Bounds.Left, (Bounds.Top + Bounds.Bottom) / 2);
        public virtual PointF OutputGrip => new PointF(Bounds.Right, (Bounds.Top + Bounds.Bottom) / 2);

        public virtual void ExpireLayout() { }
        public void PerformLayout() => Layout();
        protected virtual void Layout() => Bounds = new RectangleF(Pivot, new SizeF(50, 20));

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel) => Render(canvas, canvas.Graphics, channel);
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }

        /// <summary>Draws the wires from the sources' outputs to this object's input grip.</summary>
        protected void RenderIncomingWires(GH_Painter painter, IEnumerable<IGH_Param> sources, GH_ParamWireDisplay style)
        {
            if (style == GH_ParamWireDisplay.hidden) return;
            // In this stub, every style other than hidden draws the same plain connection, whereas
            // Grasshopper draws faint wires fainter than default ones.
            foreach (var source in sources) painter.DrawConnection(source.Attributes.OutputGrip, InputGrip);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.Kernel.Attributes
{
    using Grasshopper.GUI.Canvas;

    /// <summary>A parameter that belongs to a component: a grip on the component's left or right side.</summary>
    public partial class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        private readonly IGH_Component _component;
        public GH_LinkedParamAttributes(IGH_Param param, IGH_Component component) : base(param) { _component = component; }
        public override IGH_Attributes Parent => _component.Attributes;
        public override bool HasInputGrip => Owner.Kind == GH_ParamKind.input;
        public override bool HasOutputGrip => Owner.Kind == GH_ParamKind.output;
    }

    /// <summary>A parameter on its own on the canvas.</summary>
    public partial class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param param) : base(param) { }
        public override bool HasInputGrip => true;
        public override bool HasOutputGrip => true;
    }

    /// <summary>A component's box: inputs on the left, its nickname in the middle, outputs on the right.</summary>
    public partial class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        private const float Row = 20, Side = 40;
        protected RectangleF m_innerBounds;
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        protected override void Layout()
        {
            var height = Math.Max(2, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count)) * Row;
            var inner = Math.Max(30, 7 * (Owner.NickName ?? "").Length);
            m_innerBounds = new RectangleF(Pivot.X - inner / 2, Pivot.Y - height / 2, inner, height);
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
        }

        /// <summary>Stacks the inputs in a column left of the inner box.</summary>
        public static void LayoutInputParams(IGH_Component owner, RectangleF componentBox) =>
            LayoutParams(owner.Params.Input, componentBox.Left - Side, componentBox);
        /// <summary>Stacks the outputs in a column right of the inner box.</summary>
        public static void LayoutOutputParams(IGH_Component owner, RectangleF componentBox) =>
            LayoutParams(owner.Params.Output, componentBox.Right, componentBox);
        /// <summary>The inner box and the parameters around it.</summary>
        public static RectangleF LayoutBounds(IGH_Component owner, RectangleF bounds)
        {
            foreach (var p in owner.Params) bounds = RectangleF.Union(bounds, p.Attributes.Bounds);
            return bounds;
        }

        private static void LayoutParams(System.Collections.Generic.List<IGH_Param> list, float x, RectangleF box)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var step = box.Height / list.Count;
                var bounds = new RectangleF(x, box.Top + i * step, Side, step);
                list[i].Attributes.Bounds = bounds;
                list[i].Attributes.Pivot = new PointF(bounds.X + Side / 2, bounds.Y + step / 2);
            }
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            switch (channel)
            {
                case GH_CanvasChannel.Wires:
                    // Here wires are drawn for every input regardless of its WireDisplay, so
                    // hidden and faint wires show in full. Grasshopper, unlike this stub, honours
                    // each input's wire display.
                    foreach (var input in Owner.Params.Input)
                        foreach (var source in input.Sources)
                            canvas.Painter.DrawConnection(source.Attributes.OutputGrip, input.Attributes.InputGrip);
                    break;
                case GH_CanvasChannel.Objects:
                    RenderComponentCapsule(canvas, graphics, true, true, true, true, true, true);
                    break;
            }
        }

        /// <summary>Draws the box, its nickname, the parameters and the message.</summary>
        protected void RenderComponentCapsule(GH_Canvas canvas, Graphics graphics, bool drawComponentBaseBox, bool drawComponentNameBox,
            bool drawJaggedEdges, bool drawParameterGrips, bool drawParameterNames, bool drawZuiElements)
        {
            // This stub ignores drawJaggedEdges, drawParameterGrips and drawZuiElements and draws
            // no grips, jagged edges or zoomable controls, whereas Grasshopper uses those flags to
            // draw them.
            using (var font = new Font(FontFamily.GenericSansSerif, 7f))
            using (var centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                if (drawComponentBaseBox)
                {
                    graphics.FillRectangle(Selected ? Brushes.LightGreen : Brushes.LightGray, Bounds);
                    graphics.DrawRectangle(Pens.Black, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
                }
                if (drawComponentNameBox)
                {
                    graphics.FillRectangle(Brushes.DimGray, m_innerBounds);
                    graphics.DrawString(Owner.NickName, font, Brushes.White, m_innerBounds, centre);
                }
                if (drawParameterNames)
                    foreach (var p in Owner.Params)
                        graphics.DrawString(p.NickName, font, Brushes.Black, p.Attributes.Bounds, centre);
                if (!string.IsNullOrEmpty(Owner.Message))
                    graphics.DrawString(Owner.Message, font, Brushes.Black, new RectangleF(Bounds.X, Bounds.Bottom, Bounds.Width, 2 * Row), centre);
            }
        }
    }
}
