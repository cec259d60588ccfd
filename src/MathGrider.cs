/*
 * Places the indices 0 to N-1 into a grid, filling each row left to right, with a given number of
 * columns per row. For each index it reports the column, the row and an offset vector scaled by
 * the X and Y spacing. SolveInstance reads the inputs and calls GridPosition once per index. It
 * collects three parallel lists that all have N entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

// Put the number in the grid of M number div by N row output the Column and Row position, sparated or vectory
namespace Heteroptera
{
    public class MathGrider : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the MathGrider class.
        /// </summary>
        public MathGrider()
          : base("Number Grid", "Gridizer",
              "Put number in a grid with a specified max column number and return the row number and the column number ",
              Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        {
              
        }



        public override GH_Exposure Exposure => HExposure.FND_Math;

        protected override Bitmap Icon => Properties.Resources.n_Grider;

        public override Guid ComponentGuid => new Guid("{68201ce2-db0e-472e-ad5c-ac232d382c85}");

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Number to put in the grid", GH_ParamAccess.item, 17);
            pManager.AddIntegerParameter("Row Size", "S", "Number of items in a row", GH_ParamAccess.item, 5);
            pManager.AddNumberParameter("X", "", "X size", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Y", "", "Y size", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Column", "C", "Column of the number of the grid", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Row", "R", "Column of the number of the grid", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vectors", "V", "Output vectors", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            // These initial values are replaced by the inputs, which are registered with defaults
            // of 17 and 5.
            int n = 9;
            int rowSize = 5;
            da.GetData(0, ref n);
            da.GetData(1, ref rowSize);
            List<int> outputCol = new List<int>();
            List<int> outputRow = new List<int>();
            List<Vector3d> vectors = new List<Vector3d>();
            double x = 0;
            double y = 0;
            da.GetData(2, ref x);
            da.GetData(3, ref y);

            // A count of zero or less skips the loop and outputs three empty lists.
            for (int i = 0; i < n; i++)
            {
                int colPos;
                int rowPos;
                // GridPosition returns the vector and fills the column and row through out
                // parameters, so all three lists stay aligned by index.
                vectors.Add(GridPosition(i, rowSize, x, y, out colPos, out rowPos));
                outputCol.Add(colPos);
                outputRow.Add(rowPos);
            }
            da.SetDataList(0, outputCol);
            da.SetDataList(1, outputRow);
            da.SetDataList(2, vectors);
        }

        private Vector3d GridPosition(int n, int rowSize, double x, double y, out int column, out int row)
        {
            // Index 7 with row size 5 gives column 2 and row 1. With X = 2 and Y = 3 that becomes
            // the vector (4, 3, 0). A row size of 0 makes the modulo throw DivideByZeroException.
            column = n % rowSize;
            row = n / rowSize;
            return new Vector3d(x * column, y * row, 0);
        }
    }
}
