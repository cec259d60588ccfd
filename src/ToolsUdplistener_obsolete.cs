/*
 * Turns UDP datagrams from a phone sensor app into Grasshopper outputs: a gravity vector, a
 * compass direction, a device plane, a light value and touch points. SolveInstance starts or
 * reuses a socket bound to the chosen port. The asynchronous receive callback decodes each
 * datagram into a shared string, and the next solve parses that semicolon-separated string. The
 * byte buffer is also the lock that guards the socket and message between the receive thread and
 * the solver. When the interval is positive, each solve schedules the next one; deleting the
 * component or closing its document unhooks the events and closes the socket.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;
using Rhino.Geometry;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace Heteroptera
{
    public class ToolsUdplistener_OBSOLETE : GH_Component
    {
        /// <summary>
        /// 4096-byte receive buffer used by every BeginReceiveFrom call; it is also the lock object
        /// for the socket, the received length and the message.
        /// </summary>
        readonly byte[] _buffer;
        private bool _alreadyListening;
        private GH_Document _currentdoc;

        /// <summary>
        /// Maps a menu label to a scheduling interval in milliseconds. The -1 entry turns
        /// self-scheduling off, because SolveInstance only schedules when the value is above zero.
        /// </summary>
        readonly Dictionary<string,int> bitrates=new Dictionary<string, int>() {{"Self-Engine off",-1},{"Slow",1000},{"Edge",100},{"Fast",20}};
        /// <summary>
        /// Preset ports for the Port submenu; any other port can be typed into its text box.
        /// </summary>
        readonly int[] ports = {50025, 50060, 50061};
        private int _lastbuffersize;
        private int _lastlisteningport;
        /// <summary>
        /// Re-entrancy guard: a solve that starts while another is still parsing skips the parse.
        /// </summary>
        private bool _processing;
        /// <summary>
        /// Latest datagram decoded as ASCII. It is empty until one arrives and is reset by
        /// DestroySocket; while it is empty every output is cleared.
        /// </summary>
        private string _theMessage;
        private Socket _udpSock;

        int bitrateval;
        int portval;


        public ToolsUdplistener_OBSOLETE() : base("Android UDP listener", "Androlistener", "Android UDP Listener via 'Grasshopper Controller :\n https://play.google.com/store/apps/details?id=example.sensorremote . \n(You need to use Internal Timer or Gh_Timer to run the component)\nRight Click on the component's icon to choose internal timer (with three options), or turn-off the self-engine and use a grasshopper timer instead.", Resources.HeteroTitle, Resources.ToolSub)
        {
            _theMessage = "";
            _buffer = new byte[4096];
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Resources.phone;
        public override Guid ComponentGuid => new Guid("{0eb20130-8ee6-4b24-8a5a-163c68c0f70a}");

        /// <summary>
        /// Saves the value in the component's persistent values with an undo record, then
        /// re-solves. StartListener sees the changed port and rebinds.
        /// </summary>
        public int port
        {
            get { return portval; }
            set
            {
                RecordUndoEvent("reference mode");
                SetValue("port", value);
                portval = value;
                ExpireSolution(true);
            }
        }

        /// <summary>
        /// Same persistence and re-solve as port; the value is a millisecond interval or -1.
        /// </summary>
        public int bitrate
        {
            get { return bitrateval; }
            set
            {
                RecordUndoEvent("reference mode");
                SetValue("bitrate", value);
                bitrateval = value;
                ExpireSolution(true);
            }
        }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            // Restores saved settings, defaulting to port 50025 and the "Edge" interval of 100 ms.
            portval = GetValue("port", 50025);
            bitrateval = GetValue("bitrate", bitrates["Edge"]);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            var bitrateMenu = Menu_AppendItem(menu, "BitRate").DropDown;
            // Each label is a key of bitrates, so Menu_Clicked can look the interval up again from
            // the sender's text; the entry whose value matches is ticked.
            foreach (var entry in bitrates)
                Menu_AppendItem(bitrateMenu, entry.Key, Menu_Clicked, true, bitrate == entry.Value);
            Menu_AppendSeparator(menu);
            var portMenu = Menu_AppendItem(menu, "Port").DropDown;
            Menu_AppendSeparator(menu);              
            foreach (var p in ports)
                Menu_AppendItem(portMenu, p.ToString(), Menu_PortClicked, true, port == p);
            // Editable box showing the current port; Keydown applies it when Enter is pressed.
            Menu_AppendTextItem(portMenu, port.ToString(), Keydown, null, true);
            
            
        }

        private void Menu_PortClicked(object sender, EventArgs e)
        {
           
                // The clicked item's text is the port number itself.
                port = Convert.ToInt32(sender.ToString());
                
            
        }
        private void Menu_Clicked(object sender, EventArgs e)
        {
            bitrate = bitrates[sender.ToString()];
        }

        private void Keydown(GH_MenuTextBox sender, KeyEventArgs e)
        {
            // Ignores any key except Enter, and ignores text that is not an integer, so the port
            // stays unchanged.
            if (e.KeyCode != Keys.Enter || !int.TryParse(sender.Text, out var p)) return;
            port = p;
            ExpireSolution(true);
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Trigger", ">>", "Optional trigger input", GH_ParamAccess.item);
            pManager[0].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Local Z by Gravity", "Local-UP",
                "Local Z vector defined by Smartphone's internal gyroscope", GH_ParamAccess.item);
            pManager.Register_VectorParam("Magnetic Compass", "Direction",
                "Device direction vector based on Y-North defined by Smartphone's internal compass(magnetic sensor),\n( North is aligned on Y axis) ",
                GH_ParamAccess.item);
            pManager.Register_PlaneParam("Device Plane", "Plane", "", GH_ParamAccess.item);
            pManager.Register_DoubleParam("Light", "Light", "", GH_ParamAccess.item);
            pManager.Register_PointParam("Touching Points", "T-Points", "", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var auto = bitrate > 0;
            // Events are hooked on the first solve that has no recorded document. UnregisterEvents
            // clears the document, so a later solve hooks them again.
            if (_currentdoc == null)
            {
                _currentdoc = OnPingDocument();
                Instances.DocumentServer.DocumentRemoved += OnDocRemoved;
                _currentdoc.ObjectsDeleted += ObjectsDeleted;
            }

            if (!_processing)
            {
                _processing = true;
                try
                {
                    // C# lock is re-entrant, so the nested locks taken here, in StartListener and
                    // in DestroySocket do not block the same thread.
                    lock (_buffer)
                    {
                        StartListener();
                        // Expected fields: 0-2 gravity x, y, z; 3 azimuth; 4 elevation; 5 a
                        // rotation angle, all in radians; 6 light; then, from field 7, groups of
                        // three made of a "true" flag and touch x and y.
                        var message = _theMessage.Split(';');
                        // An empty first field, as before any datagram has arrived, takes the
                        // branch that clears every output.
                        if (message[0].Length > 0)
                        {
                            // The X and Y of gravity are negated and Z is kept.
                            var gravity = new Vector3d(-ParseDouble(message[0]), -ParseDouble(message[1]), ParseDouble(message[2]));
                            //camera plane
                            var azimuth = (Math.PI/2.0) - ParseDouble(message[3]);
                            var elevation = -ParseDouble(message[4]);
                            // camx is the unit viewing direction from azimuth and elevation. camy
                            // is the same heading flattened onto XY and is output as the compass
                            // vector.
                            var camx = new Vector3d(Math.Cos(azimuth)*Math.Cos(elevation),Math.Sin(azimuth)*Math.Cos(elevation),Math.Sin(elevation));
                            var camy = new Vector3d(Math.Cos(azimuth), Math.Sin(azimuth), 0);
                            var theta = ParseDouble(message[5]);
                            // The plane's X axis is the horizontal vector perpendicular to the
                            // view, turned about the view by field 5. Its Y axis is the view
                            // direction.
                            var camyR=Vector3d.CrossProduct(camx,Vector3d.ZAxis);
                            camyR.Rotate(theta,camx);
                            var camPlane=new Plane(Point3d.Origin,camyR,camx);
                            da.SetData(0, gravity);
                            da.SetData(1, camy);
                            da.SetData(2, camPlane);
                        
                            var light = ParseDouble(message[6]);

                            // Compresses the raw reading as light^0.3/20; for example, 1000 gives
                            // 7.94/20 ≈ 0.40.
                            light = Math.Pow(light, 0.3)/20.0;
                            da.SetData(3, light);
                            var n = 7;
                            var pts = new List<Point3d>();
                            // Reads at most ten touch groups (n = 7, 10, …, 34) and stops at the
                            // first flag that is not "true"; y is flipped as 1 - y.
                            while (n < 35 && message[n] == "true")
                            {
                                pts.Add(new Point3d(ParseDouble(message[n + 1]), 1 - ParseDouble(message[n + 2]), 0));
                                n += 3;
                            }
                            da.SetDataList(4, pts);
                        }
                        else
                        {
                            da.SetData(0, null);
                            da.SetData(1, null);
                            da.SetData(2, null);
                            da.SetData(3, null);
                            da.SetDataList(4, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse failures, such as too few fields or non-numeric text, become a
                    // warning; _processing is reset after the catch either way.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Exception: " + ex.Message);
                }
                _processing = false;
            }
            // Reschedules even when the parse was skipped, so the refresh loop keeps running at
            // the chosen interval.
            if (auto)
                _currentdoc?.ScheduleSolution(bitrate, ScheduleCallback);
        }

        private void ScheduleCallback(GH_Document document)
        {
            // Marks the component expired without recomputing at once; the scheduled solution then
            // calls SolveInstance, which schedules the next tick.
            ExpireSolution(false);
        }


        private double ParseDouble(string s)
        {
            // Uses the invariant culture so a dot decimal separator parses whatever the machine's
            // locale is.
            return Convert.ToDouble(s, CultureInfo.InvariantCulture);
        }

        private void DestroySocket()
        {
            // Clearing the message first makes the next solve output nothing until a new datagram
            // arrives.
            _theMessage = "";
            lock (_buffer)
            {
                if (_udpSock != null)
                {
                    _udpSock.Close();
                }
                _udpSock = null;
            }
            _alreadyListening = false;
        }

        /// <summary>
        /// Runs on a pool thread when a receive completes. It acts only when the completing socket
        /// is still the current one, so callbacks from a closed or replaced socket do nothing. It
        /// stores the length, re-arms the receive on the same buffer and then decodes the message.
        /// </summary>
        private void DoReceiveFrom(IAsyncResult iar)
        {
            lock (_buffer)
            {
                try
                {
                    if (_udpSock != null)
                    {
                        var socket = (Socket) iar.AsyncState;

                        if (socket == _udpSock)
                        {
                            EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                            var len = socket.EndReceiveFrom(iar, ref remote);

                            var newBuffer = new byte[len];
                            Array.Copy(_buffer, newBuffer, len);
                            _lastbuffersize = len;

                            EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                            _udpSock.BeginReceiveFrom(_buffer, 0, _buffer.Length, SocketFlags.None, ref ep, DoReceiveFrom,
                                _udpSock);
                            ReadMessage();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Receive errors show a message box and also add a warning.
                    MessageBox.Show("DoReceive Exception: " + ex.Message);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Exception: " + ex.Message);
                }
            }
        }

        public void ObjectsDeleted(object sender, GH_DocObjectEventArgs e)
        {
            // Reacts only when this component is among the deleted objects.
            if (e.Objects.Contains(this))
            {
                UnregisterEvents();
                DestroySocket();
            }
        }

        private void OnDocRemoved(GH_DocumentServer ds, GH_Document doc)
        {
            // Ignores the removal of other documents; it proceeds when the removed document is
            // this one or when no document is recorded.
            if ((_currentdoc != null) && (_currentdoc != doc)) return;
            UnregisterEvents();
            DestroySocket();
        }

        private void StartListener()
        {
            // Returns early when a socket is already bound to the current port, so repeated solves
            // reuse it. A port change falls through and rebinds.
            if (_alreadyListening && (_lastlisteningport == port) && (_udpSock != null)) return;

            lock (_buffer)
            {
                // Closes any previous socket before binding the new one. Because DestroySocket
                // also clears the message, the outputs stay empty until data arrives on the new
                // port.
                DestroySocket();
                try
                {
                    _lastlisteningport = port;
                    _alreadyListening = true;
                    _udpSock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    // Binds to the port on all IPv4 interfaces.
                    _udpSock.Bind(new IPEndPoint(IPAddress.Any, port));
                    EndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                    _udpSock.BeginReceiveFrom(_buffer, 0, _buffer.Length, SocketFlags.None, ref ep, DoReceiveFrom,
                        _udpSock);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("StartListener Exception: " + ex.Message);
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Exception: " + ex.Message);
                }
            }
        }

        private void UnregisterEvents()
        {
            Instances.DocumentServer.DocumentRemoved -= OnDocRemoved;
            if (_currentdoc != null) _currentdoc.ObjectsDeleted -= ObjectsDeleted;
            _currentdoc = null;
        }

        private void ReadMessage()
        {
            // Decodes only the received length, so bytes left over from a longer earlier datagram
            // are not included.
            if (_buffer != null)
                _theMessage = Encoding.ASCII.GetString(_buffer, 0, _lastbuffersize);
        }


    }
}
