/*
 * Wraps a netCore as Grasshopper data named TopoRegion, so region networks can pass between
 * components. It casts straight to and from netCore and falls back to the base behaviour for other
 * types, and it reports itself valid only when it holds a netCore with at least one Topology
 * entry.
 */
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public sealed class RegionGoo : GH_Goo<netCore>
    {
        public RegionGoo(netCore net)
        {
            Value = net;
        }

        public RegionGoo()
        {
            Value = new netCore();
        }

        public override bool IsValid
        {
            get
            {
                if (Value == null) return false;
                return Value.Topology.Count > 0;
            }
        }

        public override string TypeName
        {
            get { return "TopoRegion"; }
        }

        public override string TypeDescription
        {
            get { return "A Network containing TopoRegions"; }
        }  
       
      

        public override IGH_Goo Duplicate()
        {
            // The copy is a new wrapper around the same netCore reference, so a change made
            // through either is visible in both.
            return new RegionGoo(Value);
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public override bool CastFrom(object source)
        {
            var net = source as netCore;
            if (net == null) return base.CastFrom(source);
            Value = net;
            return true;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // This succeeds when Q is netCore or a type it can be assigned to, such as object;
            // other types go to the base cast.
            if (!typeof (Q).IsAssignableFrom(typeof (netCore))) return base.CastTo(ref target);
            target = (Q) (object) Value;
            return true;
        }
    }
}
