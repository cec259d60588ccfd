/*
 * Adds up vectors per index across solutions. Each solve resizes the stored list _buffV to the
 * input length, adds each incoming vector onto the stored vector at the same index, then outputs
 * the sums. The Reset input or the attributes' reset flag empties the stack and skips output for
 * that solve. Stored entries beyond the current input length are discarded.
 */
using System;
using System.Data;
using System.Xml.XPath;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Rhino.UI.Controls;
using Rhino.Geometry;
using Rhino;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Special;

namespace Heteroptera
{
    public class AnimVectorMassBuffer : GH_Component
    {
        /// <summary>
        /// Running vector sums kept between solutions. It is null until the first reset or adding
        /// solve.
        /// </summary>
        List<Vector3d> _buffV;
        public AnimVectorMassBuffer() : base("Mass Additive Vectors Buffer", "VBMA", "Once recalled, it adds the input vector to the previous stack of inputted vectors", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub) { }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.VectorBufferMassAddition; } }
        public override Guid ComponentGuid { get { return new Guid("{196fc676-6935-4443-bfe6-9c0c3fbddf07}"); } }
        public override void CreateAttributes()
        {
            m_attributes = new AttReset(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Reset", "Rs", "Vacate the stack", GH_ParamAccess.item, false);
            pManager.AddVectorParameter("Vectors", "V", "Vector to add to previous stack", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Result", "R", "Result Stack", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool reset = false;
            List<Vector3d> vecs = new List<Vector3d>();
            DA.GetDataList(1, vecs);
            DA.GetData(0, ref reset);

            if (reset || ((AttReset)m_attributes).Reset)
            {
                _buffV = new List<Vector3d>();
                return;
            }
            int nLen = vecs.Count;
            int bLen;
            // While _buffV is still null, reading Count throws, and the catch puts an empty list
            // in its place.
            try
            {
                bLen = _buffV.Count;
            }
            catch (Exception)
            {
                _buffV = new List<Vector3d>();
                bLen = 0;
            }

            // New indices start at the zero vector. For example, stored [(1,0,0)] with input
            // [(0,1,0),(0,0,1)] becomes [(1,1,0),(0,0,1)].
            if (bLen < nLen)
            {
                for (int i = bLen; i < nLen; i++)
                    _buffV.Add(Vector3d.Zero);
            }
            else if (bLen > nLen)
                _buffV.RemoveRange(nLen, bLen - nLen);

            for (int i = 0; i < nLen; i++)
            {
                _buffV[i] += vecs[i];
            }
            DA.SetDataList(0, _buffV);
            return;
        }
    }
}
