/*
 * Keeps a running sum of number lists across solutions. Each solve adds the incoming list, element
 * by element, onto the stored list _bufs and outputs it. The stored list is first resized to the
 * input length, so the indices line up with the current input. Any of three things empties the
 * stack and leaves the output empty for that solve: the Reset input, the attributes' Reset flag,
 * or a Numbers input that carries no data.
 */
using System;
using System.Data;
using System.Xml.XPath;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;



namespace Heteroptera
{
    public class AnimNumberMassBuffer : GH_Component
    {
        /// <summary>
        /// Running sums kept between solutions. It is null until the first solve that resets it or
        /// adds to it.
        /// </summary>
        List<double> _bufs;
        public AnimNumberMassBuffer() : base("Mass Additive Numbers Buffer", "NBMA", "Once recalled, it adds the input number to the previous stack of inputted numbers", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.NumberBufferMassAddition; } }
        public override Guid ComponentGuid { get { return new Guid("{01b26c10-9097-46fa-ab98-4fb33d301818}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Reset", "Rs", "Vacate the stack", GH_ParamAccess.item, false);
            pManager.AddNumberParameter("Numbers", "N", "Numbers to add to previous stack", GH_ParamAccess.list);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Result", "R", "Result Stack", GH_ParamAccess.list);
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttReset(this);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool reset = false;
            List<double> numbers = new List<double>();
            DA.GetData(0, ref reset);
            // GetDataList returns false when the optional input carries no data, so disconnecting
            // Numbers also empties the stack.
            if (!DA.GetDataList(1, numbers) || reset || ((AttReset)m_attributes).Reset)
            {
                _bufs = new List<double>();
                return;
            }
            int nLen = numbers.Count;
            int bLen;
            // On the first adding solve _bufs can still be null; reading Count then throws, and
            // the catch starts an empty list.
            try
            {
                bLen = _bufs.Count;
            }
            catch (Exception)
            {
                _bufs = new List<double>();
                bLen = 0;
            }

            // Example: stored [5] with input [1,1,1] is padded to [5,0,0] and becomes [6,1,1].
            // Stored [1,2,3] with input [10,20] is trimmed to [1,2] and becomes [11,22].
            if (bLen < nLen)
            {
                for (int i = bLen; i < nLen; i++)
                    _bufs.Add(0);
            }
            else if (bLen > nLen)
                _bufs.RemoveRange(nLen, bLen - nLen);

            for (int i = 0; i < nLen; i++)
            {
                _bufs[i] += numbers[i];
            }
            DA.SetDataList(0, _bufs);
            return;
        }
    }
}
