using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;

namespace Heteroptera
{
    public partial class Tools_Quickbake
    {
        /// <summary>
        /// Bakes G with the layer, colour or attributes of L when B is true or the "Bake !" button is pressed,
        /// keeps the ids (deleted by the next solution in "Temporary Bake"), groups them by the menu's mode
        /// and outputs them.
        /// The groups: historyGroup is the group of the bake in progress ("Group Each History"), allHistoriesGroup the one group
        /// of all bakes ("Group All Histories"), stepGroups the group of each branch over all bakes ("Group Each Step").
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var geometry = new List<IGH_GeometricGoo>();
            IGH_Goo layer = null;
            var bake = false;
            DA.GetDataList(0, geometry);
            DA.GetData(2, ref bake);
            // Nothing is baked unless the B input is true or the button is active; the outputs are
            // then left unset.
            if (!bake && !((AttButt)m_attributes).Activate) return;

            var att = new ObjectAttributes();
            var goo = new Att_Goo();
            if (DA.GetData(1, ref layer))
            {
                var name = layer as GH_String;
                if (name != null)
                {
                    // An invalid name leaves the attributes on their default layer.
                    if (Layer.IsValidName(name.Value)) att.LayerIndex = layerindex(name.Value);
                }
                else if (goo.CastFrom(layer)) att = goo.Value;
            }

            var ids = new List<Guid>();
            foreach (var g in geometry)
                if (g is IGH_BakeAwareData data && data.BakeGeometry(doc, att, out var id)) ids.Add(id);
            // guids gathers the ids of every bake, not just this one.
            guids.AddRange(ids);

            switch (mode)
            {
                case 2:
                    doc.Groups.Add(ids);
                    break;
                case 3:
                    // Iteration 0 starts a new group and later iterations join it, so one solution
                    // makes one group.
                    if (DA.Iteration == 0) historyGroup = doc.Groups.Add(ids);
                    else doc.Groups.AddToGroup(historyGroup, ids);
                    break;
                case 4:
                    if (allHistoriesGroup.Count == 0) allHistoriesGroup.Add(doc.Groups.Add(ids));
                    else doc.Groups.AddToGroup(allHistoriesGroup[0], ids);
                    break;
                case 5:
                    // Keyed by DA.Iteration, so the n-th branch of every bake ends up in the same
                    // group.
                    if (!stepGroups.ContainsKey(DA.Iteration)) stepGroups.Add(DA.Iteration, doc.Groups.Add(ids));
                    else doc.Groups.AddToGroup(stepGroups[DA.Iteration], ids);
                    break;
            }
            DA.SetDataList(0, ids);
        }
    }
}
