using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    /// <summary>
    /// Component attributes that add a push button above the component body, plus a double-click
    /// reset on the body itself.
    /// </summary>
    public class AttButt : GH_ComponentAttributes

    {
        /// <summary>
        /// Detail of Reset property which need to be enter for Args.D.(more detail for help's tip)
        /// </summary>
        public const string Resetdescription = "Control Parameter which could be used for  reset or holding  add key..\n   0: Edge State → Ready to add frame via Add_Frame button \n   1: Reset → Clearing all saved key frames from memory\n   2: Hold → Adding frame in each iteration";
        /// <summary>
        /// contain captions/Args names for button
        /// </summary>
        public static readonly List<string> Controles = new List<string> { "Edge State", "Reset", "Run (Add-Hold)" };
        /// <summary>
        /// apdation of width
        /// </summary>
        private readonly float widthOffset;
        /// <summary>
        /// _activate and _unactivate are one-shot flags. Mouse down and mouse up set them, and the
        /// first read of ActivateEvent or ActivateRelease clears them.
        /// </summary>
        private bool _activate;
        private RectangleF bound_base;
        private RectangleF bound_this;
        /// <summary>
        /// Bound of button which used be layout
        /// </summary>
        public Rectangle ButtonBounds;
        
        public string ButtonName;
        public bool Reset;
        /// <summary>
        /// height of button
        /// </summary>
        private readonly int buttonGap = 5;
        private readonly int buttonHeight = 22;
        private bool _unactivate;

        /// <summary>
        /// constructor : layout , owner or component and text of button
        /// </summary>
        public AttButt(GH_Component owner, string name, float ww) : base(owner)
                                                                       {
                                                                           ButtonName = name;
                                                                           // Every construction appends this note to the
                                                                           // owner's description again.
                                                                           owner.Description += "\nand aslo it's able to use double click on component in order to call Reset ";
                                                                           widthOffset = ww;
                                                                       }
        public AttButt(GH_Component owner, string name) : base(owner)
                                                               {
                                                                   ButtonName = name;
                                                                   owner.Description += "\nand aslo it's able to use double click on component in order to call Reset ";
                                                               }
        /// <summary>
        /// inital state of toggle (withoud any click from user)
        /// </summary>
        public bool Activate { get; private set; }
        /// <summary>
        /// adding as one unit for preventing get true for many iterator(forever return true)
        /// ac.ActivateRelease or  ac.Activate or ac.ActivateEvent est cool but ac.ActivateEvent and ac.Activate est not very cool
        /// </summary>
        public bool ActivateEvent
        {
            // Reading this property consumes the press: it is true once per mouse down on the
            // button, then false until the next press.
            get
            {
                if(!_activate) return false;
                _activate = false;
                return true;
            }
        }
        /// <summary>
        /// as one unit for preventing get true for many iterator(forever return true)
        /// </summary>
        public bool ActivateRelease
        {
            // Mouse up sets this on any release, including releases that did not start on the
            // button, and the first read clears it.
            get 
            {
                if(!_unactivate)return false;

                _unactivate = false;

                return true;
            }
        }

        /// <summary>
        /// The body keeps the base bounds widened by widthOffset. The whole bounds grow upward by
        /// 27 (22 + 5), so a body top at 100 puts a 22-high button at Y 73.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            var tot = buttonHeight + buttonGap;
            bound_base = Bounds;
            bound_base.Width += widthOffset;
            bound_this = bound_base;
            bound_this.Height += tot;
            bound_this.Y -= tot;
            ButtonBounds = Rectangle.Round(bound_this);
            ButtonBounds.Height = buttonHeight;
            ButtonBounds.Y = (int)bound_base.Top-tot;
            Bounds = bound_this;
        }

        /// <summary>
        /// override of render
        /// </summary>
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // The base capsule is drawn with body-only bounds so it does not cover the button. The
            // full bounds are then restored for hit testing.
            Bounds = bound_base;
            base.Render(canvas, graphics, channel);
            Bounds = bound_this;
            if (channel != GH_CanvasChannel.Objects)
                return;
            // The highlight is 0 while the button is held and 3 otherwise, so the press shows
            // visibly.
            GH_Capsule capsule = GH_Capsule.CreateTextCapsule(ButtonBounds, ButtonBounds, GH_Palette.Black, ButtonName, 3, Activate ? 0 : 3);            
            capsule.Render(graphics, Selected, Owner.Locked, false);
            capsule.Dispose();
            AttMethods.AddResetDisplay(this, channel, graphics, Reset);
        }
        /// <summary>
        /// button allows user to enable / disable the user input function
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Only a left click inside the button is handled here; every other click keeps the
            // base behaviour, such as dragging and selecting.
            if (e.Button != MouseButtons.Left || !ButtonBounds.Contains(new Point((int) e.CanvasX, (int) e.CanvasY))) 
                return base.RespondToMouseDown(sender, e);
            _activate = true;
            Activate = true;
            Owner.ExpireSolution(true);
            sender.Refresh();
            // Capture keeps the mouse so the matching mouse up is delivered here.
            return GH_ObjectResponse.Capture;
        }
        public override GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            _unactivate = true;
            if(!Activate)return base.RespondToMouseUp(sender, e);
            Activate = false;
            Owner.ExpireSolution(true);
            sender.Refresh();
            return GH_ObjectResponse.Release;
        }
        /// <summary>
        /// respond on dubble click of mouse in reset bound
        /// </summary>
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
                                                                {
            // A double-click on the body sets Reset only for the duration of the synchronous
            // recompute, so SolveInstance sees true during that single solve.
            if (!m_innerBounds.Contains(e.CanvasLocation))
                                                                    return base.RespondToMouseDoubleClick(sender, e);
                                                                Reset = true;
                                                                Owner.ExpireSolution(true);
                                                                sender.Refresh();
                                                                Reset = false;
            return GH_ObjectResponse.Release;
                                                            }
    }
}
