/*
 * Turns each script line into an action on a GH_Document. Execute sorts lines into placements
 * (name = Component), input assignments (name.input = value) and keyword commands, and passes each
 * to a public method. Every placed or pasted object is kept under its script name in _placed, and
 * Find, Input and Output resolve later lines against it, so an object must be placed or copied
 * before any line names it. Literal turns text into typed values for persistent data, while a
 * value naming a placed object's output becomes a wire. Solve, Print, Preview, PrintDocument and
 * Draw run solutions and write their results to the writer given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Example
{
    /// <summary>
    /// Thrown for lines that cannot be carried out: unknown commands, unplaced names, unknown
    /// components, parameters or menu items, disabled items, bad mouse kinds and values an input
    /// rejects.
    /// </summary>
    public class ScriptException : Exception
    {
        public ScriptException(string message) : base(message) { }
    }

    /// <summary>
    /// Does the Grasshopper user's part: places components, types values, wires, clicks menus and the mouse,
    /// solves, and prints outputs. The document and its solutions are the Grasshopper stand-in's GH_Document.
    /// </summary>
    public class ScriptHost
    {
        /// <summary>
        /// Lazy, so the assembly is loaded and registered with the component server once per
        /// process, however many hosts are built.
        /// </summary>
        private static readonly Lazy<Assembly> Plugin = new Lazy<Assembly>(() =>
        {
            var plugin = Assembly.Load("Heteroptera");
            Instances.ComponentServer.LoadAssembly(plugin);
            return plugin;
        });
        private readonly TextWriter _out;
        /// <summary>
        /// Script names to placed or pasted objects. Reusing a name replaces the entry, but the
        /// earlier object stays in the document, and Count sets the row of the next placement.
        /// </summary>
        private readonly Dictionary<string, IGH_DocumentObject> _placed = new Dictionary<string, IGH_DocumentObject>();

        public ScriptHost(TextWriter output)
        {
            _out = output;
            // Each new host makes a fresh headless document the active Rhino document, replacing
            // any set before; PrintDocument reads whichever is active.
            Rhino.RhinoDoc.ActiveDoc = Rhino.RhinoDoc.CreateHeadless(null);
            // GetName only reads Plugin.Value, forcing the lazy load before any component type is
            // looked up.
            Plugin.Value.GetName();
        }

        public GH_Document Document { get; } = new GH_Document();
        public IGH_DocumentObject this[string name] => Find(name);

        public void PrintInfo()
        {
            foreach (var info in Instances.ComponentServer.Libraries)
            {
                _out.WriteLine($"{info.Name} {info.Version}");
                _out.WriteLine(info.Description);
                _out.WriteLine($"{info.AuthorName} <{info.AuthorContact}>");
            }
            _out.WriteLine($"{Instances.ComponentServer.ObjectTypes.Count()} objects loaded");
        }

        public void Run(IEnumerable<string> lines)
        {
            // Stops at the first line that throws, and the lines before it stay applied.
            foreach (var line in lines) Execute(line);
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Match m;
            // A placement needs a line without a dot: "a = Slider" places, while "a.N = 1;2|3"
            // sets input N. "x = 1.5" matches neither pattern and ends as an unknown command.
            if ((m = Regex.Match(line, @"^(\w+)\s*=\s*(\S+)$")).Success && !line.Contains("."))
                Place(m.Groups[1].Value, m.Groups[2].Value);
            else if ((m = Regex.Match(line, @"^(\w+)\.(\S+)\s*=\s*(.*)$")).Success)
                SetInput(m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value.Trim());
            else switch (words[0])
            {
                // "menu a Reverse Order" clicks the item "Reverse Order". A keyword with too few
                // words throws IndexOutOfRangeException from words rather than ScriptException.
                case "menu": Menu(words[1], string.Join(" ", words.Skip(2))); break;
                case "mouse": Mouse(words[1], words[2], Num(words[3]), Num(words[4])); break;
                case "copy": Copy(words[1], words[2]); break;
                // A bare "solve" runs one solution.
                case "solve": Solve(words.Length > 1 ? int.Parse(words[1]) : 1); break;
                case "print": Print(words[1]); break;
                case "draw": Draw(words[1], words[2]); break;
                case "preview": Preview(words[1]); break;
                case "doc": PrintDocument(); break;
                default: throw new ScriptException("unknown command: " + line);
            }
        }

        /// <summary>
        /// Invariant culture, so "1.5" parses the same under any machine locale.
        /// </summary>
        private static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private IGH_DocumentObject Find(string name) =>
            _placed.TryGetValue(name, out var obj) ? obj : throw new ScriptException("nothing placed as " + name);

        /// <summary>A component type by class name, then Name, then NickName.</summary>
        public static Type FindType(string name)
        {
            // Class names are matched first, without creating anything. Only if that fails is
            // every type instantiated once, to compare Name and then NickName, so a Name match
            // anywhere wins over an earlier NickName match.
            var types = Instances.ComponentServer.ObjectTypes.ToList();
            var byClass = types.FirstOrDefault(t => t.Name == name);
            if (byClass != null) return byClass;
            var objects = types.Select(t => (IGH_DocumentObject)Activator.CreateInstance(t)).ToList();
            var found = objects.FirstOrDefault(o => o.Name == name) ?? objects.FirstOrDefault(o => o.NickName == name);
            return found?.GetType() ?? throw new ScriptException("no component called " + name);
        }

        public IGH_DocumentObject Place(string name, string component)
        {
            var obj = (IGH_DocumentObject)Activator.CreateInstance(FindType(component));
            obj.CreateAttributes();
            // Placements stack in a column at x 100, 100 units apart. The third placement (Count
            // 2) gets pivot 100,300.
            obj.Attributes.Pivot = new PointF(100, 100 + 100 * _placed.Count);
            Document.AddObject(obj, false);
            _placed[name] = obj;
            return obj;
        }

        private static IGH_Param Param(IList<IGH_Param> list, string key, string owner)
        {
            // An in-range number picks by position, so "0" is the first parameter even if another
            // is nicknamed "0". Numbers out of range, such as "7" on two parameters, fall through
            // to the NickName and Name search.
            if (int.TryParse(key, out var i) && i >= 0 && i < list.Count) return list[i];
            return list.FirstOrDefault(p => p.NickName == key) ?? list.FirstOrDefault(p => p.Name == key)
                ?? throw new ScriptException($"{owner} has no parameter {key}");
        }
        // a parameter on its own is its own input and output
        private IGH_Param Input(string name, string key) =>
            Find(name) is IGH_Param p ? p : Param(((IGH_Component)Find(name)).Params.Input, key, name);
        /// <summary>
        /// Anything placed that is not a parameter is cast to IGH_Component, which throws
        /// InvalidCastException for other object kinds.
        /// </summary>
        private IGH_Param Output(string name, string key) =>
            Find(name) is IGH_Param p ? p : Param(((IGH_Component)Find(name)).Params.Output, key, name);

        public void SetInput(string name, string input, string value)
        {
            var target = Input(name, input);
            // A value is a wire only when its first part is a placed name. "1.5" also matches the
            // pattern, but "1" is not placed, so it is parsed as data.
            var wire = Regex.Match(value, @"^(\w+)\.(\S+)$");
            if (wire.Success && _placed.ContainsKey(wire.Groups[1].Value))
            {
                target.AddSource(Output(wire.Groups[1].Value, wire.Groups[2].Value));
                return;
            }
            // '|' separates branches and ';' separates items, and blank items are dropped. "1;2|3"
            // gives branches {1, 2} and {3}, each item read by Literal.
            var branches = value.Split('|')
                .Select(b => (IList<object>)b.Split(';').Where(s => s.Trim().Length > 0).Select(Literal).ToList())
                .ToList();
            if (!target.SetPersistentValues(branches))
                throw new ScriptException($"{name}.{input} does not take {value}");
        }

        /// <summary>A typed literal: number, integer, boolean, point/vector, interval, geometry or text.</summary>
        public static object Literal(string text)
        {
            text = text.Trim();
            var inv = CultureInfo.InvariantCulture;
            Match m;
            // The integer check comes before the double check, so "3" stays int while "3.0" and
            // "1e3" become double. All-digit text beyond the int range throws OverflowException
            // instead of falling back to double.
            if (Regex.IsMatch(text, @"^-?\d+$")) return int.Parse(text, inv);
            if (double.TryParse(text, NumberStyles.Float, inv, out var d)) return d;
            // Only lowercase words become booleans. "True" falls through to the default and is
            // returned as text.
            if (text == "true" || text == "false") return text == "true";
            // "0 To 1 x 2 To 3" gives a UVInterval whose two intervals are each read by a
            // recursive call.
            if ((m = Regex.Match(text, @"^(\S+\s+To\s+\S+)\s+x\s+(\S+\s+To\s+\S+)$")).Success)
                return new UVInterval((Interval)Literal(m.Groups[1].Value), (Interval)Literal(m.Groups[2].Value));
            // "1 To 5" gives Interval(1, 5). Non-numeric ends throw FormatException.
            if ((m = Regex.Match(text, @"^(\S+)\s+To\s+(\S+)$")).Success)
                return new Interval(double.Parse(m.Groups[1].Value, inv), double.Parse(m.Groups[2].Value, inv));
            if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"")) return text.Substring(1, text.Length - 2);
            // Every {x,y,z} group with exactly three comma-separated parts becomes a point, in
            // order of appearance.
            var points = Regex.Matches(text, @"\{([^,}]+),([^,}]+),([^,}]+)\}").Cast<Match>()
                .Select(p => new Point3d(double.Parse(p.Groups[1].Value, inv), double.Parse(p.Groups[2].Value, inv), double.Parse(p.Groups[3].Value, inv)))
                .ToList();
            // Braces become spaces and the keyword is skipped: "circle {0,0,0} 5" leaves the
            // single number 5. The numbers are parsed lazily, only when a case reads them.
            var numbers = Regex.Replace(text, @"\{[^}]*\}", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)
                .Select(n => double.Parse(n, inv));
            // The keyword is the text before the first space or brace. A bare "{1,2,3}" gives ""
            // and one point, so a Point3d. Two bare points match no case and come back as text.
            switch (text.Split(' ', '{')[0])
            {
                case "" when points.Count == 1: return points[0];
                case "line": return new Line(points[0], points[1]);
                case "polyline": return new Polyline(points);
                case "circle": return new Circle(points[0], numbers.ElementAt(0));
                // "rect {0,0,0} 4 2" is a 4 by 2 rectangle on a world-XY-aligned plane at that
                // point.
                case "rect": return new Rectangle3d(new Plane(points[0], Vector3d.XAxis, Vector3d.YAxis), numbers.ElementAt(0), numbers.ElementAt(1));
                // The box is the world-aligned bounding box of all given points.
                case "box": return Brep.CreateFromBox(new Box(new BoundingBox(points)));
                // A second point's coordinates are used as the plane's normal vector, not as a
                // point on the plane.
                case "plane": return points.Count > 1 ? new Plane(points[0], new Vector3d(points[1])) : new Plane(points[0], Vector3d.XAxis, Vector3d.YAxis);
                default: return text;
            }
        }

        /// <summary>Builds the object's right-click menu and clicks the item with that text.</summary>
        public void Menu(string name, string text)
        {
            // A fresh menu on each call, so the items reflect the object's current state.
            var menu = new ToolStripDropDownMenu();
            Find(name).AppendMenuItems(menu);
            // The whole tree is searched, parents before their sub-items, and the first item whose
            // text matches after whitespace runs are collapsed wins.
            var item = Items(menu.Items).FirstOrDefault(i => Regex.Replace(i.Text, @"\s+", " ").Trim() == text)
                ?? throw new ScriptException($"{name} has no menu item '{text}'");
            if (!item.Enabled) throw new ScriptException($"menu item '{text}' of {name} is disabled");
            // WinForms PerformClick does nothing on a disabled item, which is why the check above
            // raises an error instead.
            item.PerformClick();
        }
        private static IEnumerable<ToolStripMenuItem> Items(ToolStripItemCollection items) =>
            items.OfType<ToolStripMenuItem>().SelectMany(i => new[] { i }.Concat(Items(i.DropDownItems)));

        public void Mouse(string name, string kind, float x, float y)
        {
            var attributes = Find(name).Attributes;
            // Layout first, so the bounds that x and y are tested against match the object's
            // current state.
            attributes.PerformLayout();
            // The 1x1 bitmap only supplies a Graphics for the canvas; nothing is drawn.
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var canvas = new GH_Canvas(graphics);
                // Always the left button, with a click count of 2 only for "dbl".
                var e = new GH_CanvasMouseEvent(new PointF(x, y), MouseButtons.Left, kind == "dbl" ? 2 : 1);
                GH_ObjectResponse response;
                switch (kind)
                {
                    case "down": response = attributes.RespondToMouseDown(canvas, e); break;
                    case "up": response = attributes.RespondToMouseUp(canvas, e); break;
                    case "move": response = attributes.RespondToMouseMove(canvas, e); break;
                    case "dbl": response = attributes.RespondToMouseDoubleClick(canvas, e); break;
                    default: throw new ScriptException("mouse event must be down, up, move or dbl");
                }
                _out.WriteLine($"mouse {name} {kind} {x} {y}: {response}");
            }
        }

        /// <summary>Copy and paste: writes the object, then reads it into a new one of its kind.</summary>
        public void Copy(string name, string copy)
        {
            var original = Find(name);
            var chunk = new GH_LooseChunk("Object");
            original.Write(chunk);
            // The pasted object is emitted from the original's ComponentGuid and then reads what
            // the original wrote, so it carries whatever Write stores.
            var pasted = Instances.ComponentServer.EmitObject(original.ComponentGuid);
            pasted.CreateAttributes();
            pasted.Read(chunk);
            // 200 units to the right of the original, at the same height.
            pasted.Attributes.Pivot = new PointF(original.Attributes.Pivot.X + 200, original.Attributes.Pivot.Y);
            Document.AddObject(pasted, false);
            _placed[copy] = pasted;
        }

        /// <summary>A full solution, then the next count-1 solutions that components scheduled.</summary>
        public void Solve(int count)
        {
            Document.NewSolution(true);
            // Up to count-1 scheduled solutions follow, stopping as soon as none runs. "solve 3"
            // runs at most three solutions, and 0 or 1 runs only the first.
            for (var i = 1; i < count && Document.RunScheduledSolution(); i++) { }
        }

        public void Print(string name)
        {
            var obj = Find(name);
            _out.WriteLine($"{name} ({obj.Name})");
            // A parameter prints its own data and a component prints each output.
            var outputs = obj is IGH_Component component ? component.Params.Output : new List<IGH_Param> { (IGH_Param)obj };
            // Newlines become " / " so the message stays on one line.
            if (obj is IGH_Component c && !string.IsNullOrEmpty(c.Message)) _out.WriteLine($"  message: {c.Message.Replace("\n", " / ")}");
            {
                foreach (var output in outputs)
                {
                    _out.WriteLine($"  {output.NickName}:");
                    var data = output.VolatileData;
                    // One line per branch: the path, then the items joined by "; ", with null
                    // items shown as <null>.
                    for (var b = 0; b < data.PathCount; b++)
                        _out.WriteLine($"    {data.Paths[b]} " +
                            string.Join("; ", data.get_Branch(b).Cast<IGH_Goo>().Select(g => g?.ToString() ?? "<null>")));
                }
            }
            if (obj is IGH_ActiveObject active)
                foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                    foreach (var message in active.RuntimeMessages(level))
                        _out.WriteLine($"  {level}: {message}");
        }

        /// <summary>Redraws the viewport and prints what the component drew there.</summary>
        public void Preview(string name)
        {
            var display = new Rhino.Display.DisplayPipeline();
            var args = new GH_PreviewArgs(display);
            // Only GH_Component objects draw, meshes before wires. Anything else reports 0 drawn.
            if (Find(name) is GH_Component component)
            {
                component.DrawViewportMeshes(args);
                component.DrawViewportWires(args);
            }
            _out.WriteLine($"preview {name}: {display.Drawn.Count} drawn");
            foreach (var drawn in display.Drawn) _out.WriteLine("  " + drawn);
        }

        /// <summary>The Rhino document's objects (type, name, layer, colour, box), then its groups and undo records.</summary>
        public void PrintDocument()
        {
            var doc = Rhino.RhinoDoc.ActiveDoc;
            var objects = doc.Objects;
            _out.WriteLine($"doc: {objects.Count} objects");
            foreach (var o in objects)
            {
                var a = o.Attributes;
                // An index outside the layer table prints the raw number, for example -1, instead
                // of a name.
                var layer = a.LayerIndex >= 0 && a.LayerIndex < doc.Layers.Count ? doc.Layers[a.LayerIndex].Name : a.LayerIndex.ToString();
                var text = o.Geometry is TextEntity t ? $" \"{t.PlainText}\"" : o.Geometry is TextDot d ? $" \"{d.Text}\"" : "";
                _out.WriteLine($"  {o.TypeName}{text}{(a.Name == null ? "" : " name " + a.Name)} layer {layer} colour {a.ObjectColor.Name} ({a.ColorSource}) box {o.BoundingBox()}");
            }
            _out.WriteLine("  layers: " + string.Join("; ", doc.Layers.Select(l => l.Name)));
            _out.WriteLine("  fonts: " + string.Join("; ", Enumerable.Range(0, doc.Fonts.Count).Select(f => doc.Fonts[f].FamilyPlusFaceName)));
            for (var g = 0; g < doc.Groups.Count; g++)
                _out.WriteLine($"  group {g} {doc.Groups.GroupName(g) ?? "(no name)"}: {doc.Groups.GroupMembers(g).Length} objects");
            // The undo line appears only when records exist.
            if (doc.UndoRecords.Count > 0) _out.WriteLine("  undo: " + string.Join("; ", doc.UndoRecords));
        }

        /// <summary>Renders the object's attributes on a canvas to a PNG and prints their bounds.</summary>
        public void Draw(string name, string file)
        {
            var attributes = Find(name).Attributes;
            attributes.PerformLayout();
            // The bounds are grown by 20 on each side, then stretched up to a point 200 above the
            // top. Bounds at 100,100 sized 80x40 give an area from 80,-100 to 200,160, and a
            // 320x320 bitmap.
            var area = RectangleF.Inflate(attributes.Bounds, 20, 20);
            area = RectangleF.Union(area, new RectangleF(attributes.Bounds.X - 20, attributes.Bounds.Y - 200, 1, 1));
            using (var bitmap = new Bitmap((int)Math.Ceiling(area.Width) + 200, (int)Math.Ceiling(area.Height) + 60))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                // Shifts the drawing so the area's corner lands at the bitmap origin.
                graphics.TranslateTransform(-area.X, -area.Y);
                var canvas = new GH_Canvas(graphics);
                // Every channel is rendered in enum order, so later channels paint over earlier
                // ones.
                foreach (GH_CanvasChannel channel in Enum.GetValues(typeof(GH_CanvasChannel)))
                    attributes.RenderToCanvas(canvas, channel);
                bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            _out.WriteLine($"draw {name}: {Format(attributes.Bounds)} pivot {attributes.Pivot.X.ToString(CultureInfo.InvariantCulture)},{attributes.Pivot.Y.ToString(CultureInfo.InvariantCulture)}");
            // Parameter bounds are printed only for components.
            if (Find(name) is IGH_Component component)
                foreach (var p in component.Params)
                    _out.WriteLine($"  {p.NickName}: {Format(p.Attributes.Bounds)}");
        }

        private static string Format(RectangleF r) =>
            string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3}", r.X, r.Y, r.Width, r.Height);
    }
}
