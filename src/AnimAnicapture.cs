/*
 * A Grasshopper component that, while switched on, saves the active Rhino view as a numbered image
 * file on each solve and bakes the input geometry into the document. Between solves it keeps the
 * frame counter and the ids of the objects it baked. DeleteBaked is the only place that id list is
 * emptied, and it runs before each new bake, so only one batch from this component is kept in the
 * document. Turning Activate off removes that batch, and the Reset input or the attributes' Reset
 * flag sets the numbering back to zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Runtime;
using Grasshopper.Kernel;
using GH_IO.Serialization;

namespace Heteroptera
{
    public class AnimAnicapture : GH_Component
    {
        /// <summary>
        /// Frame number used in the next file name; it grows by one per capture and only a reset
        /// sets it back to zero.
        /// </summary>
        private int _counter;
        /// <summary>
        /// Ids of the objects baked on the last active solve, so DeleteBaked can remove them before
        /// the next batch or when capture is switched off.
        /// </summary>
        private List<Guid> _guids = new List<Guid>();
        /// <summary>
        /// The document is taken once, at construction, for baking and deleting, while the capture
        /// uses the views of whichever document is active at solve time.
        /// </summary>
        readonly RhinoDoc _doc = RhinoDoc.ActiveDoc;
        /// <summary>
        /// Parallel to _extensions: the Ext input indexes both arrays, so only 0 to 4 are valid and
        /// a file's extension always matches its encoding.
        /// </summary>
        private readonly ImageFormat[] _formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Tiff, ImageFormat.Gif, ImageFormat.Bmp };
        private readonly string[] _extensions = { ".png", ".jpg", ".tif", ".gif", ".bmp" };
        public AnimAnicapture()
            : base("Capture Baked", "Baking-capture", "Bake objects and capture auto-naming shots from them, it's useful for creating animation, using viewport's graphical-style",
                Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttReset(this);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(Properties.Resources.GeoSub, "", "Geometry to capture", GH_ParamAccess.list);
            pManager.AddColourParameter("Color", "", "Color", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Activate", "", "Activation Switch", GH_ParamAccess.item, false);
            pManager.AddTextParameter("Path", "", "File path for captured frames", GH_ParamAccess.item, @"C:/Capture");
            pManager.AddTextParameter("Filename", "", "Filename for captured frames", GH_ParamAccess.item, @"Anishade");
            pManager.AddIntegerParameter("Ext", "", "Image type: 0:PNG 1:BMP 2:.JPG" + Properties.Resources.ParamOption, GH_ParamAccess.item, 0);
            var pa = (pManager[5] as Param_Integer);
            pa.AddNamedValue(".PNG", 0);
            pa.AddNamedValue(".JPG", 1);
            pa.AddNamedValue(".TIF", 2);
            pa.AddNamedValue(".GIF", 3);
            pa.AddNamedValue(".BMP", 4);
            pManager.AddIntegerParameter("X-Size", "", "Optional X pixel Size", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Y-Size", "", "Optional Y pixel Size", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[6].Optional = true;
            pManager[7].Optional = true;
            pManager.AddBooleanParameter("Reset", "", "Reset the file number", GH_ParamAccess.item, false);

            // Flattening merges all geometry branches into one list, so a single solve bakes
            // everything.
            pManager[0].DataMapping = GH_DataMapping.Flatten;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Filename", "F", "Captured file name", GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var geometry = new List<GH_ObjectWrapper>();
            var colors = new List<Color>();
            var hasColor = da.GetDataList(1, colors);
            bool activate = false;
            var path = "";
            var reset = false;
            var filename = "";

            var ext = 0;
            da.GetDataList(0, geometry);
            da.GetData(2, ref activate);
            da.GetData(3, ref path);
            da.GetData(4, ref filename);
            da.GetData(5, ref ext);

            da.GetData(8, ref reset);
            var att = m_attributes as AttReset;
            if (att != null)
            {
                // A reset returns before any capture, so no file is written, no output is set and
                // the last baked batch stays in the document.
                if (reset || att.Reset)
                {
                    _counter = 0;
                    return;
                }
            }



            

            if (activate == false)
            {
                DeleteBaked();
                return;
            }

            if (System.IO.Directory.Exists(path) == false)
                System.IO.Directory.CreateDirectory(path);

            // Example: filename Anishade, counter 7 and Ext 0 give Anishade007.png; the 000 format
            // pads to three digits and grows wider past 999.
            var shotName = filename + _counter.ToString("000") + _extensions[ext];
    

            // The output carries only the file name; the folder is joined to it afterwards for
            // saving.
            da.SetData(0, shotName);

            shotName = path + @"/" + shotName;
            ++_counter;

            var view = RhinoDoc.ActiveDoc.Views.ActiveView;
            var size = view.ActiveViewport.Size;
            var bitmapwidth = size.Width;
            var bitmapheight = size.Height;
            // ScreenPortAspect is width over height, and it is used below to fill in a missing
            // side.
            var aspect = view.ActiveViewport.ScreenPortAspect;
            var hasWidth = da.GetData(6, ref bitmapwidth);
            var hasHeight = da.GetData(7, ref bitmapheight);


            // With only a width of 800 and an aspect of 1.5, the height becomes 533; with only a
            // height of 600, the width becomes 900; with neither, the viewport's own size is kept.
            if (hasWidth)
            {
                size.Width = bitmapwidth;
                size.Height = hasHeight ? bitmapheight : (int)(bitmapwidth / aspect);

            }
            else if (hasHeight)
            {

                size = new Size((int)(bitmapheight * aspect), bitmapheight);
            }

            // The capture runs before the old batch is deleted and the new geometry is baked, so
            // each frame shows the objects baked on the previous active solve.
            var bitmap = view.CaptureToBitmap(size, false, false, false);
            bitmap.Save(shotName, _formats[ext]);
            bitmap.Dispose();
            DeleteBaked();
            for (int i = 0; i < geometry.Count; i++)
            {
                var goo = geometry[i];
                var attributes = new ObjectAttributes();
                if (hasColor)
                {
                    // Colours are clamped to the last one: with 3 colours and 5 geometries, items
                    // 3 and 4 both use colors[2].
                    var index = colors.Count - 1;
                    index = i < index ? i : index;
                    attributes.ObjectColor = colors[index];
                    attributes.ColorSource = ObjectColorSource.ColorFromObject;
                }
                var guid = new Guid();
                goo.BakeGeometry(_doc, attributes, out guid);
                if (guid.ToString().Length > 0)
                {

                    _guids.Add(guid);
                }
            }





        }

        private void DeleteBaked()
        {
            _guids.ForEach(g => {

                _doc.Objects.Delete(g, true);
            });
            _guids = new List<Guid>();
        }



        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.anicapature;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{4d8efe74-62c9-496e-b60e-4ef968ee58ef}"); }
        }


    }
}
