/*
 * Outputs the Unicode character for a non-negative code point, while negative inputs drive a
 * registration and trial routine. Indices strictly between -30000000 and -20000000 output a string
 * derived from the first network interface's physical address and seeded by the index. Other
 * indices from -100000000 up to -1 return without setting any output. Lower indices are cut into
 * digit fields for Trialer, which keeps a small log file of days and runs; the component then
 * outputs the validity flag and a status text, joined by a comma.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class ToolsUnicode : GH_Component
    {
        bool _lic;
        bool _first = true;
        string _log = "";

        public ToolsUnicode()
            : base("Unicode", "Unicode", "Generating Unicode Character", Resources.HeteroTitle, Resources.ToolSub) {}
        public override GH_Exposure Exposure => GH_Exposure.septenary ;
        protected override Bitmap Icon => Resources.imgres;
        public override Guid ComponentGuid => new Guid("{0b818ccd-9148-4b5d-ae45-ffb6ed648594}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "I", "Index of Unicode", GH_ParamAccess.item);
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Unicode", "U", "Unicode character", GH_ParamAccess.item);
        }

        

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var i = 0;
            da.GetData(0, ref i);
            if (i >= 0)
            {
                // ConvertFromUtf32 throws for values above 0x10FFFF or in the surrogate range
                // 0xD800–0xDFFF, and Grasshopper reports that on the component.
                var Character = System.Char.ConvertFromUtf32(i);
                da.SetData(0, Character);
                
                
            }
            else if (i < -20000000 && i > -30000000)
            {
                //Registery
               
                var mac =NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
                da.SetData(0, mac);
                var px = string.Empty;
                // A fixed seed makes the same index and address always give the same string.
                var r = new Random(i + 20000000);
                for (var j = 0; j < 24; j++)
                    px += char.ConvertFromUtf32(char.ConvertToUtf32(mac, j % 12) + r.Next(5, 25));
                da.SetData(0, px);
            }
            else if (i > -100000000) return;
            else
            {
                // Trialer runs on the first call and on every call below -700000000; otherwise the
                // cached result and log are output again.
                if (_first || i < -700000000)
                {
                    _first = false;
                    // The text starts with '-', so for -123456789 the suffix is "12", d = 345 and
                    // n = 6789. Every index below -100000000 has at least 10 characters, which
                    // these substrings need.
                    var myint = i.ToString();
                    var d = Convert.ToInt32(myint.Substring(3, 3));
                    var n = Convert.ToInt32(myint.Substring(6, 4));
                    var mac = myint.Substring(1, 2);

                    var l = "";
                    _lic = Trialer(d, n, mac, out l);
                    _log = l;
                    
                }
                da.SetData(0, _lic.ToString()+","+_log);
            }
        }

        /// <summary>
        /// With d = 0 it deletes the log and returns true with "Reset". Otherwise the log holds
        /// four lines: blank, start day, last-used day and run count. The result is valid while
        /// fewer than d days have passed since the start, the day is not earlier than the last use,
        /// and the count is below n or zero. It then writes the updated last day and an incremented
        /// count.
        /// </summary>
        private bool Trialer(int d, int n, string suffix, out string log)
        {


            var folderpath = @"C:\ProgramData\McNeel\Rhinoceros\5.0\logs\GH_wf\";
            var path = folderpath + "Ghw_avc876"+suffix+"c.log";

            if (!Directory.Exists(folderpath)) Directory.CreateDirectory(folderpath);

            string[] txt;
            var now = DateTime.Now;
            // Approximate day number: 365 days for each year since a fixed base year plus the day
            // of the year, with leap days ignored.
            var days = (now.Year - 2015)*365 + now.DayOfYear;
            var result = true;
            var logcom = "Reset";
            if ((d == 0) && File.Exists(path))
            {
                File.Delete(path);
            }
            else
            {
                if (File.Exists(path))
                {
                    txt = System.IO.File.ReadAllLines(path);
                    // A file with any other line count is written back unchanged and the result
                    // stays true.
                    if (txt.Length == 4)
                    {
                        var i = Convert.ToInt32(txt[1]);
                        var m = Convert.ToInt32(txt[2]);
                        var tda = days - i;
                        var w = Convert.ToInt32(txt[3]);
                        result = (tda < d) && (days >= m) && (w < n || w == 0);
                        txt[2] = days.ToString();
                        w++;
                        txt[3] = w.ToString();
                        tda = d - tda;
                        var wd = w <= n ? n - w : 0;
                        logcom = tda + " Days and " + wd + " times to expiration";
                    }
                }
                    
                else
                {
                    // A new log records today as both the start and the last-used day, with a
                    // count of 0.
                    txt = new[] {"", days.ToString(), days.ToString(), "0"};
                    logcom = "Starting the trial with " + d + " day" + (d > 1 ? "s" : "") +
                             (n == 0 ? "unlimited" : n + "running times");
                }
                File.WriteAllLines(path, txt);
            }
            log = logcom;
            return result;

        }
    }
}
