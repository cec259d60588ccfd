// Stand-in for RhinoCommon, written for Heteroptera: Rhino's command-line point getters, which the meta-vector
// parameter prompts with. The stand-in has no one at the command line: every get is cancelled.
using System;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
}

namespace Rhino.Input
{
    public enum GetResult { NoResult, Cancel, Nothing, Option, Number, Point }

    public static partial class RhinoGet
    {
        public static Commands.Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            point = Point3d.Unset;
            return Commands.Result.Cancel;
        }
    }
}

namespace Rhino.Input.Custom
{
    public partial class CommandLineOption
    {
        internal CommandLineOption(string englishName) { EnglishName = englishName; }
        public string EnglishName { get; }
    }

    public partial class GetPointMouseEventArgs : EventArgs
    {
        public GetPointMouseEventArgs(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    public partial class GetPointDrawEventArgs : EventArgs
    {
        public GetPointDrawEventArgs(DisplayPipeline display) { Display = display; }
        public DisplayPipeline Display { get; }
    }

    public partial class GetPoint
    {
        private readonly System.Collections.Generic.List<CommandLineOption> _options = new System.Collections.Generic.List<CommandLineOption>();
        private CommandLineOption _option;
        public string CommandPrompt { get; private set; }
        public Point3d BasePoint { get; private set; } = Point3d.Unset;
        public bool AcceptsNothing { get; private set; }

        /// <summary>
        /// Never raised here, as Get returns at once. RhinoCommon raises both while the cursor
        /// moves during a get.
        /// </summary>
        public event EventHandler<GetPointMouseEventArgs> MouseMove;
        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        public void SetCommandPrompt(string prompt) => CommandPrompt = prompt;
        public void AcceptNothing(bool enable) => AcceptsNothing = enable;
        /// <summary>
        /// Stores no constraint and only reports whether the plane is valid. RhinoCommon limits
        /// later picks to the plane.
        /// </summary>
        public bool Constrain(Plane plane, bool allowElevator) => plane.IsValid;
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) => BasePoint = basePoint;
        public int AddOption(string englishName)
        {
            _options.Add(new CommandLineOption(englishName));
            return _options.Count;
        }
        public CommandLineOption Option() => _option;
        public Point3d Point() => Point3d.Unset;
        /// <summary>Waits for the user: there is none, so the get is cancelled.</summary>
        public GetResult Get() => GetResult.Cancel;
    }
}
