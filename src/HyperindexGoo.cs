/*
 * Carries a netCore.InterNode as Grasshopper data. HyperindexGoo wraps one node, built from a node
 * or from a path and index, and prints it as level;index. HyperItemParam is the parameter type
 * that passes such values between components.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    /// <summary>
    /// A node address (level;index) of an inter-topology, as the PIT and CIT trees carry it
    /// </summary>
    public sealed class HyperindexGoo : GH_Goo<netCore.InterNode>
    {
        public HyperindexGoo()
        {
        }

        public HyperindexGoo(netCore.InterNode node)
        {
            Value = node;
        }

        public HyperindexGoo(GH_Path path, int index)
        {
            Value = new netCore.InterNode(path, index);
        }

        /// <summary>
        /// Casting to object makes this a plain reference test, whatever == InterNode may define.
        /// </summary>
        public override bool IsValid => (object) Value != null;

        public override string TypeName => "HyperIndex";

        public override string TypeDescription => "A node of a network level: level;index";

        public override IGH_Goo Duplicate()
        {
            // The duplicate wraps the same InterNode instance, not a copy of it.
            return new HyperindexGoo(Value);
        }

        public override string ToString()
        {
            // A node at level 2, index 5 prints as "2;5".
            return (object) Value == null ? "Null" : Value.Level + ";" + Value.Index;
        }
    }

    /// <summary>
    /// A plain GH_Param, not a persistent one, so it holds only what flows in from its sources.
    /// </summary>
    public class HyperItemParam : GH_Param<HyperindexGoo>
    {
        public HyperItemParam() : base(
            new GH_InstanceDescription("Hyper Index", "HyperIndex", "Node addresses (level;index) of an inter-topology"
                , "Params", "Primitive"))
        {
        }

        public override GH_Exposure Exposure
        {
            // Places the parameter in the fourth section of its panel.
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7B2E5C3A-4F61-4D8E-9A0C-3E5B71D2C846}"); }
        }
    }
}
