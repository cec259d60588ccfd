/*
 * Wraps Rhino object attributes as Grasshopper data for baking. Att_Goo holds an ObjectAttributes,
 * and its CastFrom builds one from incoming text or a colour. Att_Par is the parameter that
 * carries these values and offers no picking in Rhino. Each cast starts from fresh attributes, so
 * only the one property the input sets differs from the defaults. ToString reads the active Rhino
 * document's layer table to name the layer.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;

namespace Heteroptera
{
    /// <summary>
    /// Object attributes to bake with, cast from object attributes, from a string starting with '%' (the layer
    /// of that name, added if missing), from any other string (the object's name) or from a colour (the object's colour)
    /// </summary>
    public class Att_Goo : GH_Goo<ObjectAttributes>
    {
        public Att_Goo()
        {
            // Starts from fresh default attributes, so a new value is valid (non-null) before any
            // cast.
            Value = new ObjectAttributes();
        }

        public Att_Goo(ObjectAttributes attributes)
        {
            Value = attributes;
        }

        public override bool IsValid => Value != null;

        public override string TypeName => "Attribute";

        public override string TypeDescription => "Attributes of a Rhino object: layer, name, colour";

        public override IGH_Goo Duplicate()
        {
            // The copy gets its own ObjectAttributes from Duplicate, so changing one value's
            // attributes does not change the other's.
            return new Att_Goo(Value.Duplicate());
        }

        public override bool CastFrom(object source)
        {
            // The base cast handles the sources it already knows; only when it fails does this
            // fall back to strings and colours.
            if (base.CastFrom(source)) return true;
            // Goo such as a wrapped string or colour is unwrapped to its script value, so the type
            // tests below see the plain string or Color.
            if (source is IGH_Goo) source = ((IGH_Goo)source).ScriptVariable();
            // A fresh set each time: the cast replaces Value wholly, so a name cast leaves layer
            // and colour at their defaults.
            var attributes = new ObjectAttributes();
            if (source is string)
            {
                var text = (string)source;
                // For "%Walls" the layer index comes from Tools_Quickbake.layerindex("Walls"). A
                // name that Layer.IsValidName rejects keeps the default layer, yet the cast still
                // succeeds. Text without '%' becomes the object name.
                if (text.StartsWith("%")) { if (Layer.IsValidName(text.Substring(1))) attributes.LayerIndex = Tools_Quickbake.layerindex(text.Substring(1)); }
                else attributes.Name = text;
            }
            else if (source is Color)
            {
                attributes.ObjectColor = (Color)source;
                // Without ColorFromObject, Rhino would ignore ObjectColor and draw the object in
                // its layer's colour.
                attributes.ColorSource = ObjectColorSource.ColorFromObject;
            }
            else return false;
            // Reached only for a string or a Color; any other source returned false above and left
            // Value unchanged.
            Value = attributes;
            return true;
        }

        public override string ToString()
        {
            if (Value == null) return "Null";
            var layers = RhinoDoc.ActiveDoc.Layers;
            // An index inside the active document's layer table prints the layer name; any other,
            // such as -1, prints the number, giving "Attributes layer -1".
            var text = "Attributes layer " + (Value.LayerIndex >= 0 && Value.LayerIndex < layers.Count ? layers[Value.LayerIndex].Name : Value.LayerIndex.ToString());
            if (Value.Name != null) text += " name " + Value.Name;
            // Colour is listed only when the object supplies it. Color.Name gives a known name
            // such as "Red", or otherwise the ARGB hex digits.
            if (Value.ColorSource == ObjectColorSource.ColorFromObject) text += " colour " + Value.ObjectColor.Name;
            return text;
        }
    }

    /// <summary>
    /// The object-attributes parameter
    /// </summary>
    public class Att_Par : GH_PersistentParam<Att_Goo>
    {
        public Att_Par() : base(
            new GH_InstanceDescription("Object Attributes", "Att", "Attributes to bake objects with: object attributes, a '%Layer' name, an object name or a colour"
                , "Params", "Primitive"))
        {
        }

        public override Guid ComponentGuid
        {
            // This fixed Guid is how saved Grasshopper documents find the parameter again, so it
            // must not change.
            get { return new Guid("{3C9E41A7-52D8-4B6F-8E0A-1F7D2C95B3E6}"); }
        }

        /// <summary>
        /// Both prompts cancel, so values can't be picked in Rhino; they arrive through wires or
        /// casts.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref Att_Goo value) => GH_GetterResult.cancel;

        protected override GH_GetterResult Prompt_Plural(ref System.Collections.Generic.List<Att_Goo> values) => GH_GetterResult.cancel;
    }
}
