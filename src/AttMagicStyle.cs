/*
 * Draws a component in a custom style configured through its nickname as comma-separated values:
 * width, height, grip spacing, an image path or corner radius, an inset and a line thickness.
 * Layout parses these values into fields, resizes the box and stacks the parameter grips along its
 * sides. Render then reads those fields to draw the image and, when selected, a dashed rounded
 * outline built by the static RoundedRect helpers. Render depends on Layout having run first to
 * fill the fields.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Size = System.Drawing.Size;

namespace Heteroptera
{
    internal class AttMagicStyleAttribute : GH_ComponentAttributes
    {
        /// <summary>
        /// Set once the nickname has at least two parts. Render skips all custom drawing until
        /// then.
        /// </summary>
        private bool _styled;

        private int _fillet = 10;

        /// <summary>
        /// An empty string means no image. It is filled only when the fourth nickname part names an
        /// existing file.
        /// </summary>
        private string _imagefile = "";

        private int _offset = 10;

        private float _thickness = 1.5f;

        public AttMagicStyleAttribute(IGH_Component owner) : base(owner) {}

        protected override void Layout()
        {
            base.Layout();
            int gripSpacing = 20;
            var gripSize = new Size(15, 10);
            string[] parts = Owner.NickName.Split(',');
            // Each case falls through to the next smaller one, so a six-part nickname parses every
            // field. A nickname with fewer than two parts, or more than six, keeps the default
            // look. A failed TryParse writes 0 into the field it targets.
            switch (parts.Length)
            {
                case 6:
                    float.TryParse(parts[5], out _thickness);
                    goto case 5;
                case 5:
                    int.TryParse(parts[4], out _offset);
                    goto case 4;
                case 4:
                    // A fourth part that is an existing path is used as the image, and the corner
                    // radius keeps its value. Any other text is parsed as the radius.
                    if (File.Exists(parts[3])) _imagefile = parts[3];
                    else int.TryParse(parts[3], out _fillet);
                    goto case 3;
                case 3:
                    int value;
                    if (int.TryParse(parts[2], out value)) gripSpacing = value;
                    goto case 2;
                case 2:
                    _styled = true;
                    int height;
                    if (int.TryParse(parts[0], out value) && int.TryParse(parts[1], out height))
                    {
                        // Centres the box horizontally on the pivot and puts its top a quarter of
                        // the height above it, using integer division. For example, 200,100 at
                        // pivot (0,0) gives a box from (-100,-25) to (100,75).
                        var pivot = new PointF(Pivot.X - value/2, Pivot.Y - height/4);
                        Bounds = new RectangleF(pivot, new SizeF(value, height));
                        float inputY = Bounds.Top;
                        float outputY = Bounds.Top;
                        foreach (
                            IGH_Param param in Owner.Params)
                            if (param.Attributes.HasInputGrip)
                            {
                                // Inputs step down the left edge and outputs step down the right
                                // edge, each starting one spacing below the top.
                                inputY += gripSpacing;
                                param.Attributes.Pivot = new PointF(Bounds.Left, inputY);
                                param.Attributes.Bounds =
                                    new RectangleF(param.Attributes.Pivot, gripSize);
                            }
                            else if (param.Attributes.HasOutputGrip)
                            {
                                outputY += gripSpacing;
                                param.Attributes.Pivot = new PointF(Bounds.Right, outputY);
                                var gripPivot = param.Attributes.Pivot;
                                // Shifts the output grip left by its own width so it sits inside
                                // the right edge.
                                gripPivot.X -= gripSize.Width;
                                param.Attributes.Bounds = new RectangleF(gripPivot, gripSize);
                            }
                    }
                    break;
            }
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (!_styled) return;
            if (channel == GH_CanvasChannel.Objects)
            {
                var box = Bounds;
                if (_imagefile != "")
                {
                    Image image = Image.FromFile(_imagefile);
                    // Insets the box by the offset, then shrinks one side to keep the image's
                    // aspect ratio. A 200×100 image in a 100×100 inset box gives aspect 0.5 and a
                    // desired height of 50, so the box becomes 100×50, centred vertically.
                    box.Inflate(-_offset, -_offset);
                    float aspect = image.Height/(float) image.Width;
                    float desiredHeight = box.Width*aspect;
                    if (desiredHeight < box.Height) box.Inflate(0, (desiredHeight - box.Height)/2);
                    else box.Inflate((box.Height/aspect - box.Width)/2, 0);
                    graphics.DrawImage(image, box);
                }
            }
            if (channel == GH_CanvasChannel.Overlay)
                if (Selected)
                    graphics.DrawPath(new Pen(Color.DarkOliveGreen, _thickness) {DashStyle = DashStyle.Dash},
                        RoundedRect(Rectangle.Round(Bounds), _fillet, _offset));
        }

        /// <summary>
        /// Grows the rectangle by the offset on every side before rounding it, so the selection
        /// outline sits outside the component.
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius, int offset)
        {
            bounds.Inflate(offset, offset);
            return RoundedRect(bounds, radius);
        }

        /// <summary>
        /// Builds the outline clockwise from the top-left corner, drawing a quarter arc in a
        /// 2·radius square at each corner. CloseFigure joins the arcs with straight edges. A radius
        /// of zero gives a plain rectangle.
        /// </summary>
        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius*2;
            var size = new Size(diameter, diameter);
            var arc = new Rectangle(bounds.Location, size);
            var path = new GraphicsPath();
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            path.AddArc(arc, 180, 90);
            arc.X = bounds.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }
    }
}
