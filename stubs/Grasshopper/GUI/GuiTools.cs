// Stand-in for Grasshopper, written for Heteroptera: the menu text box of the Rhino tools' menus, and whether
// attributes are an object's own (top level) on the canvas.
using System.Windows.Forms;

namespace Grasshopper.GUI
{
    /// <summary>A text box inside a menu; its key presses and text changes go to the handlers.</summary>
    public partial class GH_MenuTextBox
    {
        public delegate void KeyDownEventHandler(GH_MenuTextBox sender, KeyEventArgs e);
        public delegate void TextChangedEventHandler(GH_MenuTextBox sender, string text);
        private readonly ToolStripTextBox _box;

        public GH_MenuTextBox(ToolStripDropDown menu, string text, KeyDownEventHandler keydown, TextChangedEventHandler textchanged)
        {
            _box = new ToolStripTextBox { Text = text };
            if (keydown != null) _box.KeyDown += (s, e) => keydown(this, e);
            if (textchanged != null) _box.TextChanged += (s, e) => textchanged(this, _box.Text);
            menu.Items.Add(_box);
        }

        public string Text { get => _box.Text; set => _box.Text = value; }
        public bool Enabled { get => _box.Enabled; set => _box.Enabled = value; }
    }
}

namespace Grasshopper.GUI.Gradient
{
    /// <summary>Grasshopper's gradients; nothing of them is called.</summary>
    internal static class Placeholder { }
}

namespace Grasshopper.Kernel
{
    public partial interface IGH_Attributes
    {
        /// <summary>Whether these are an object's own attributes, not those of a parameter inside a component.</summary>
        bool IsTopLevel { get; }
    }

    public abstract partial class GH_Attributes<T>
    {
        public bool IsTopLevel => Parent == null;
    }
}
