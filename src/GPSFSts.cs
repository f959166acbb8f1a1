/*
 * Serves tile pyramids stored under a tilesets folder to a KML client over HTTP on port 8080, from
 * a small window. On load it lists each tileset folder, reads the header of its GPSFS index file
 * and builds one root KML document with four network links per tileset; that text and a plain
 * listing are kept in fields that the request handlers read. The start button runs a blocking
 * accept loop on a background thread, which hands each request to the thread pool. A handler
 * parses the path into folder, z, x and y. It then either writes KML that links to the four finer
 * tiles and adds a ground overlay, or looks the tile up in the packed index and returns its bytes,
 * falling back to transparent.png.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Text;
using System.Data;
using System.IO;
using System.Globalization;

namespace GPSFStileserver
{
    /// <summary>
    /// Holds both the window and the server state; fields filled in GPSFSts_Load are read, not
    /// changed, by the handler threads.
    /// </summary>
    public class GPSFSts : Form
    {
        /// <summary>
        /// Created in GPSFSts_Load with one prefix, so Start must not run before the form has
        /// loaded.
        /// </summary>
        private HttpListener _listener;
        private Button StartServer;
        private CheckBox StopServer;
        private RichTextBox NFOtxt;
        string Sport = ""; //server address
        /// <summary>
        /// Two columns, name and ord; ord is the 1-based position in name order and feeds the draw
        /// order in kml.
        /// </summary>
        DataTable dirs = new DataTable(); //list of tileset directiories
        string NFO = ""; //networklinks to "/index.kml"
        string INDEX = ""; //"/index.kml"
        string appdir = "";
        string tiledir = "";
        LatLonXYcalcs LLXY = new LatLonXYcalcs(); //calculation object to convert slippy map coordinates to latitudes and longitudes
        /// <summary>
        /// Used as minLodPixels in every network link, and RegionKML multiplies it by its span; -1
        /// for maxLodPixels means no upper limit in KML.
        /// </summary>
        int scale_low = 200; //minLodPixels
        int scale_high = -1; //maxLodPixels
        private TextBox Surl;
        private Label label1;
        private System.ComponentModel.IContainer components = null;

        public GPSFSts()
        {
            InitializeComponent();
        }

        private void GPSFSts_Load(object sender, EventArgs e) //prepares the listener and the index
        {
            // Keeps 50 pool threads ready, so a burst of tile requests starts at once instead of
            // waiting for the pool to grow.
            ThreadPool.SetMaxThreads(50, 1000);
            ThreadPool.SetMinThreads(50, 50);
            _listener = new HttpListener();
            // The + wildcard accepts any host name on port 8080; this port must match the ":8080"
            // added to Sport below.
            _listener.Prefixes.Add("http://+:8080/");
            // Paths are relative to the working directory, not the executable's folder;
            // transparent.png and tilesets\ are looked up there.
            appdir = Directory.GetCurrentDirectory() + "\\";
            tiledir = appdir + "tilesets\\";
            string INDEX1 = "<kml>\n<Document>";
            INDEX1 += "\n<name>GPSFStileserver</name><open>1</open>";
            dirs.Columns.Add("name", typeof(string));
            dirs.Columns.Add("ord", typeof(int));
            DirectoryInfo RD = new DirectoryInfo(tiledir);
            // Each subfolder becomes a tileset, and DirectoryKML opens its GPSFS file, so a folder
            // without one makes loading throw.
            foreach(DirectoryInfo D in RD.GetDirectories())
            {
                DataRow DR = dirs.NewRow();
                DR["name"] = D.Name;
                dirs.Rows.Add(DR);
            }
            // Sport is read once here, so every link in INDEX and in later KML uses the address
            // the box held at load time.
            Sport = Surl.Text + ":8080";
            NFO = "Serving at:\n\n" + Sport + "/index.kml\n";
            int ord = 1;
            // Sorting by name gives ord 1, 2, 3 and so on, so tilesets are listed alphabetically
            // and the first name gets the highest draw order within a level.
            foreach (DataRow dr in dirs.Select("", "name"))
            {
                dr["ord"] = ord;
                ord++;
                INDEX1 += DirectoryKML(Convert.ToString(dr["name"]));
                NFO += "\n" + Convert.ToString(dr["name"]);
            }
            INDEX1 += "\n</Document>\n</kml>";
            INDEX = INDEX1;
            NFOtxt.Text = NFO;
        }

        string DirectoryKML(string dir) //creates a networklink array based on directory
        {
            string kml = "";
            // The header is 8 chars, then five Int64 values: the x and y origins at the finest
            // level, the finest z, a value read into tmplong, and the number of index entries.
            BinaryReader inIDX = new BinaryReader(new FileStream(tiledir + dir + "/GPSFS", FileMode.Open, FileAccess.Read, FileShare.Read));
            string head = "";
            int xmin = -1;
            int ymax = -1;
            int zmax = 0;
            long tmplong = -1;
            int IDXl = -1;
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            xmin = Convert.ToInt32(inIDX.ReadInt64());
            ymax = Convert.ToInt32(inIDX.ReadInt64());
            zmax = Convert.ToInt32(inIDX.ReadInt64());
            tmplong = inIDX.ReadInt64();
            IDXl = Convert.ToInt32(inIDX.ReadInt64());
            inIDX.Close();
            int zfactor = 1;
            int total_tiles = 0;
            // TotalTiles(1)=4, TotalTiles(2)=20 and TotalTiles(4)=84. Example: with IDXl 20 the
            // loop stops with zfactor 4 and zmax raised by 2, and the two steps below undo one
            // pass, leaving zfactor 2 and a top level one above the finest.
            while (total_tiles < IDXl) //find largest zoom level so that the top tile and all 4 tile top are included in the kml array
            {
                total_tiles = TotalTiles(zfactor);
                zfactor *= 2;
                zmax += 1;
            }
            zfactor /= 2;
            zmax -= 1;
            // Dividing the finest-level origin by zfactor gives the top tile, e.g. xmin 4096 with
            // zfactor 2 gives topx 2048; the four links cover a 2×2 block there.
            int topx = xmin / zfactor;
            int topy = ymax / zfactor;
            int topz = zmax;
            kml += "\n<Folder>\n<name>" + dir + "</name>";
            kml += "\n<Style><ListStyle><listItemType>checkHideChildren</listItemType></ListStyle></Style>"; //standard style for tilesets folder
            kml += "\n" + NetworkLink(topx, topy, topz, dir, false);
            kml += "\n" + NetworkLink(topx + 1, topy, topz, dir, false);
            kml += "\n" + NetworkLink(topx, topy + 1, topz, dir, false);
            kml += "\n" + NetworkLink(topx + 1, topy + 1, topz, dir, false);
            kml += "\n</Folder>";
            return kml;
        }

        /// <summary>
        /// Runs on a background thread. GetContext blocks until a request arrives, so the stop box
        /// is only read after the next request has been accepted.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            while (!(StopServer.Checked))
            {
                HttpListenerContext context = _listener.GetContext();
                // Each request goes to a pool thread, so the accept loop returns straight to
                // waiting.
                ThreadPool.QueueUserWorkItem(ProcessRequest, context);
            }
            Stop();
            // The controls belong to the window's thread, hence Invoke; re-enabling Start lets the
            // loop run again on the same listener.
            Invoke((MethodInvoker)delegate
            {
                StopServer.Checked = false;
                StopServer.Enabled = false;
                StartServer.Enabled = true;
            });
        }

        /// <summary>
        /// Called from Start after the loop; stopping rather than closing leaves the listener able
        /// to start again.
        /// </summary>
        public void Stop()
        {
            _listener.Stop();
        }

        private void StartServer_Click(object sender, EventArgs e)
        {
            StartServer.Enabled = false;
            StopServer.Enabled = true;
            // Lets the window repaint the swapped button states before the server thread starts.
            Application.DoEvents();
            new Thread(Start) { IsBackground = true }.Start(); //serves off the window's thread, so that the window takes input and closes
        }

        private void ProcessRequest(Object listenerContext) //takes GE request and returns kml or tile
        {
            HttpListenerContext context = (HttpListenerContext)listenerContext;
            // RawUrl is undecoded, so a space in a folder name arrives as %20; tile and kml turn
            // it back into a space.
            string request = context.Request.RawUrl;
            byte[] rtn;
            int start, next;
            try
            {
                // Any path ending in .ico, such as /favicon.ico, gets a 404.
                if (request.EndsWith(".ico")) //tell GE to ignore this default request
                {
                    context.Response.StatusCode = 404;
                    rtn = Encoding.UTF8.GetBytes("no");
                }
                else if (request == "/")
                {
                    context.Response.StatusCode = 200;
                    rtn = Encoding.UTF8.GetBytes(NFO);
                }
                else if (request == "/index.kml")
                {
                    context.Response.StatusCode = 200;
                    rtn = Encoding.UTF8.GetBytes(INDEX);
                }
                else if (request.EndsWith(".kml"))
                {
                    // Expects /dir/z/x/y.kml; e.g. /Maps/12/2048/1360.kml gives Maps, 12, 2048,
                    // 1360. A missing slash makes IndexOf return -1 and Substring throw, and the
                    // catch answers 404.
                    start = 1; //get tileset directory
                    next = request.IndexOf("/", start);
                    string dir = request.Substring(start, next - start);
                    start = next + 1; //get zoom level
                    next = request.IndexOf("/", start);
                    int zoom = int.Parse(request.Substring(start, next - start));
                    start = next + 1; //get x value
                    next = request.IndexOf("/", start);
                    int x = int.Parse(request.Substring(start, next - start));
                    start = next + 1; //get y value
                    next = request.IndexOf(".", start);
                    int y = int.Parse(request.Substring(start, next - start));
                    context.Response.StatusCode = 200;
                    string tile = Sport + request.Replace(".kml", "");
                    rtn = Encoding.UTF8.GetBytes(kml(dir, zoom, x, y, tile));
                }
                else //if it does not end with ".kml" then it must be a tile request
                {
                    // Same layout as the .kml branch, but y runs to the end of the path because
                    // tile paths have no extension.
                    start = 1; //get tileset directory
                    next = request.IndexOf("/", start);
                    string dir = request.Substring(start, next - start);
                    start = next + 1; //get zoom level
                    next = request.IndexOf("/", start);
                    int zoom = int.Parse(request.Substring(start, next - start));
                    start = next + 1; //get x value
                    next = request.IndexOf("/", start);
                    int x = int.Parse(request.Substring(start, next - start));
                    start = next + 1; //get y value
                    next = request.Length;
                    int y = int.Parse(request.Substring(start, next - start));
                    context.Response.StatusCode = 200;
                    rtn = tile(dir, zoom, x, y);
                }
            }
            catch //a path that names no tile
            {
                context.Response.StatusCode = 404;
                rtn = Encoding.UTF8.GetBytes("no");
            }
            // Set before the body is written, so the header carries the exact length.
            context.Response.ContentLength64 = rtn.Length;
            try
            {
                // Disposing the output stream ends the response; exceptions while writing are
                // dropped so they do not escape the pool thread.
                using (Stream stream = context.Response.OutputStream) stream.Write(rtn, 0, rtn.Length);
            }
            catch
            {
            }
        }

        /// <summary>
        /// z counts down as tiles get finer: tile 12/5/3 links to 11/10/6, 11/11/6, 11/10/7 and
        /// 11/11/7. From ProcessRequest, tile always holds the server address, so the overlay is
        /// added there.
        /// </summary>
        string kml(string dir, int z, int x, int y, string tile) //creates sub re-roots for super resolution tile pyramid
        {
            string kml = "<kml>\n<Document>\n";
            kml += "\n" + NetworkLink(x * 2, y * 2, z - 1, dir, false); //create networklink that goes root 2
            kml += "\n" + NetworkLink(x * 2 + 1, y * 2, z - 1, dir, false);
            kml += "\n" + NetworkLink(x * 2, y * 2 + 1, z - 1, dir, false);
            kml += "\n" + NetworkLink(x * 2 + 1, y * 2 + 1, z - 1, dir, false);
            if (tile != "")
            {
                // Index [0] is used as longitude and [1] as latitude; the corner of tile x+1, y+1
                // gives the south-east edges.
                decimal[] LL = LLXY.getLatLong(x, y, z);
                decimal north = LL[1];
                decimal west = LL[0];
                decimal[] LL1 = LLXY.getLatLong(x + 1, y + 1, z);
                decimal south = LL1[1];
                decimal east = LL1[0];
                int order = 0;
                // The name is decoded and its quotes doubled to fit the DataTable filter syntax;
                // with no matching row, order stays 0.
                foreach (DataRow dr in dirs.Select("name = '" + dir.Replace("%20", " ").Replace("'", "''") + "'"))
                {
                    order = Convert.ToInt32(dr["ord"]);
                }
                kml += "\n<GroundOverlay>\n";
                // Finer levels draw above coarser ones, and within a level earlier-named tilesets
                // draw on top. Example: z 20, order 1 gives 100*7 + 98 = 798, while z 21 gives
                // 698.
                kml = kml + "<drawOrder>" + (100 * (27 - z) + (99 - order)) + "</drawOrder>\n";
                kml += "<Icon>\n";
                kml = kml + "<href>" + tile + "</href>\n";
                kml += "</Icon>\n";
                kml += "<LatLonBox>\n"; //overlay image on map
                kml = kml + "<north>" + north.ToString(CultureInfo.InvariantCulture) + "</north><south>" + south.ToString(CultureInfo.InvariantCulture) + "</south>\n";
                kml = kml + "<east>" + east.ToString(CultureInfo.InvariantCulture) + "</east><west>" + west.ToString(CultureInfo.InvariantCulture) + "</west>\n";
                kml += "</LatLonBox>\n";
                kml += "</GroundOverlay>";
            }
            kml += "\n</Document>\n</kml>";
            return kml;
        }

        /// <summary>
        /// Every shown call passes always_visible false, giving minLodPixels 200 and maxLodPixels
        /// -1; the href leads back to the .kml branch of ProcessRequest.
        /// </summary>
        string NetworkLink(int x, int y, int z, string dir, bool always_visible) //creates a networklink based on x, y, z & always_visible
        {
            decimal[] LL = LLXY.getLatLong(x, y, z);
            decimal north = LL[1];
            decimal west = LL[0];
            decimal[] LL1 = LLXY.getLatLong(x + 1, y + 1, z);
            decimal south = LL1[1];
            decimal east = LL1[0];
            int minpx = scale_low, maxpx = scale_high;
            if (always_visible)
            {
                minpx = 0;
                maxpx = -1;
            }
            string kml = "<NetworkLink>\n";
            kml = kml + "<name>" + dir + "/" + z + "/" + x + "/" + y + ".kml</name>\n";
            kml += "<Region>\n";
            kml += "<LatLonAltBox>\n";
            kml = kml + "<north>" + north.ToString(CultureInfo.InvariantCulture) + "</north><south>" + south.ToString(CultureInfo.InvariantCulture) + "</south>\n";
            kml = kml + "<east>" + east.ToString(CultureInfo.InvariantCulture) + "</east><west>" + west.ToString(CultureInfo.InvariantCulture) + "</west>\n";
            kml += "<minAltitude>0.000000</minAltitude><maxAltitude>0.000000</maxAltitude>\n";
            kml += "</LatLonAltBox>\n";
            kml += "<Lod>\n";
            kml = kml + "<minLodPixels>" + minpx + "</minLodPixels><maxLodPixels>" + maxpx + "</maxLodPixels>\n";
            kml += "<minFadeExtent>0</minFadeExtent><maxFadeExtent>0</maxFadeExtent>\n";
            kml += "</Lod>\n";
            kml += "</Region>\n";
            kml += "<Link>\n";
            kml = kml + "<href>" + Sport + "/" + dir + "/" + z + "/" + x + "/" + y + ".kml</href>\n";
            // onRegion has the client fetch the link only while its region is in view and within
            // the Lod limits.
            kml += "<viewRefreshMode>onRegion</viewRefreshMode>\n";
            kml += "</Link>\n";
            kml += "</NetworkLink>";
            return kml;
        }

        /// <summary>
        /// Like NetworkLink's region, but spanning span tiles per side with minLodPixels scaled to
        /// match, e.g. span 4 gives 800.
        /// </summary>
        string RegionKML(int x, int y, int z, int span, bool always_visible) //creates a region
        {
            decimal[] LL = LLXY.getLatLong(x, y, z);
            decimal north = LL[1];
            decimal west = LL[0];
            decimal[] LL1 = LLXY.getLatLong(x + span, y + span, z);
            decimal south = LL1[1];
            decimal east = LL1[0];
            int minpx = scale_low * span, maxpx = scale_high * span;
            // Keeps -1 as "no upper limit" instead of multiplying it by the span.
            if (scale_high == -1) maxpx = -1;
            if (always_visible)
            {
                minpx = 0;
                maxpx = -1;
            }
            string kml = "<Region>\n";
            kml += "<LatLonAltBox>\n";
            kml = kml + "<north>" + north.ToString(CultureInfo.InvariantCulture) + "</north><south>" + south.ToString(CultureInfo.InvariantCulture) + "</south>\n";
            kml = kml + "<east>" + east.ToString(CultureInfo.InvariantCulture) + "</east><west>" + west.ToString(CultureInfo.InvariantCulture) + "</west>\n";
            kml += "<minAltitude>0.000000</minAltitude><maxAltitude>0.000000</maxAltitude>\n";
            kml += "</LatLonAltBox>\n";
            kml += "<Lod>\n";
            kml = kml + "<minLodPixels>" + minpx + "</minLodPixels><maxLodPixels>" + maxpx + "</maxLodPixels>\n";
            kml += "<minFadeExtent>0</minFadeExtent><maxFadeExtent>0</maxFadeExtent>\n";
            kml += "</Lod>\n";
            kml += "</Region>";
            return kml;
        }

        /// <summary>
        /// Returns the stored bytes, or transparent.png for an unknown folder, a level out of
        /// range, a position before the origin or a missing entry.
        /// </summary>
        byte[] tile(string dir, int zoom, int x, int y)
        {
            // Decoded before the folder check so the check sees the same path that is opened
            // below.
            dir = dir.Replace("%20", " ");
            // Names that resolve outside tilesets\, such as "..", fail this check.
            if (!IsTilesetDir(dir))
            {
                return File.ReadAllBytes(appdir + "transparent.png");
            }
            byte[] rtn;
            int currentIDXf = 0;
            BinaryReader inIDX = new BinaryReader(new FileStream(tiledir + dir + "/GPSFS", FileMode.Open, FileAccess.Read, FileShare.Read));
            string head = "";
            int xmin = -1;
            int ymax = -1;
            int zmax = 0;
            long tmplong = -1;
            int IDXl = -1;
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            head = head + inIDX.ReadChar();
            xmin = Convert.ToInt32(inIDX.ReadInt64());
            ymax = Convert.ToInt32(inIDX.ReadInt64());
            zmax = Convert.ToInt32(inIDX.ReadInt64());
            tmplong = inIDX.ReadInt64();
            IDXl = Convert.ToInt32(inIDX.ReadInt64());
            // One entry more than IDXl, each 8 bytes: a file number and an offset as two Int32
            // values. The extra entry lets TileFileOffsetLength read the entry after the last
            // tile.
            byte[] IDXb = inIDX.ReadBytes(8 * (IDXl + 1));
            // A z below the finest stored z is finer than the set holds.
            if (zoom < zmax)
            {
                inIDX.Close();
                return File.ReadAllBytes(appdir + "transparent.png");
            }
            int zfactor = 1;
            int zoomfactor = 1;
            int total_tiles = 0;
            // Same walk as DirectoryKML, but while the counter is below the requested zoom it also
            // halves the origin and doubles zoomfactor. Example: finest z 10, IDXl 20, request 11
            // gives one halving, zoomfactor 2, zfactor 2, zmax 11.
            while (total_tiles < IDXl)
            {
                total_tiles = TotalTiles(zfactor);
                zfactor *= 2;
                if (zoom > zmax)
                {
                    xmin /= 2;
                    ymax /= 2;
                    zoomfactor *= 2;
                }
                zmax += 1;
            }
            zfactor /= 2;
            zmax -= 1;
            // Requests above the top level get the transparent image.
            if (zoom > zmax)
            {
                inIDX.Close();
                return File.ReadAllBytes(appdir + "transparent.png");
            }
            // Now relative to the level's origin, so 0, 0 is its first stored tile.
            x -= xmin;
            y -= ymax;
            if (x < 0 || y < 0)
            {
                inIDX.Close();
                return File.ReadAllBytes(appdir + "transparent.png");
            }
            // OL holds file number, offset and length; length 0 means no usable entry.
            int[] OL = TileFileOffsetLength(zoomfactor, x, y, zfactor, IDXb, dir, IDXl);
            if (OL[2] > 0)
            {
                // File 0 is the GPSFS file already open; any other number n opens GPSFS followed
                // by n in the same folder.
                if (currentIDXf != OL[0])
                {
                    currentIDXf = OL[0];
                    inIDX.Close();
                    string s = currentIDXf.ToString();
                    if (s == "0") s = "";
                    inIDX = new BinaryReader(new FileStream(tiledir + dir + "/GPSFS" + s, FileMode.Open, FileAccess.Read, FileShare.Read));
                }
                inIDX.BaseStream.Position = OL[1];
                rtn = inIDX.ReadBytes(OL[2]);
            }
            else
            {
                inIDX.Close();
                return File.ReadAllBytes(appdir + "transparent.png");
            }
            inIDX.Close();
            return rtn;
        }

        private bool IsTilesetDir(string dir) //true if dir names a folder inside the tilesets directory
        {
            // GetFullPath resolves ".." and relative parts, so the comparison runs on the resolved
            // path.
            string root = Path.GetFullPath(tiledir);
            string full = Path.GetFullPath(Path.Combine(root, dir));
            // Requiring a longer path excludes tilesets\ itself; the case-insensitive prefix test
            // keeps the result beneath it.
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sums (2·2^k)² for each k with 2^k ≤ top_dir: 1 gives 4, 2 gives 20, 4 gives 84. Other
        /// values count like the next lower power of two, e.g. 3 gives 20.
        /// </summary>
        public int TotalTiles(int top_dir) //basically here for the below function: calculates the total number in increasing pyramid tiler generation
        {
            int rtn = 0;
            int index = 1;
            int side = 2;
            while (index <= top_dir)
            {
                rtn += side * side;
                index *= 2;
                side *= 2;
            }
            return rtn;
        }

        /// <summary>
        /// Entries run from the finest level upward, row by row within a level. zoom is 1 at the
        /// finest level and doubles per level above it; max_zoom is the top level's factor.
        /// </summary>
        int[] TileFileOffsetLength(int zoom, int x, int y, int max_zoom, byte[] IDXba, string dir, int max_size = 0) //returns the file, offset, length for a tile file on the server
        {
            int tile_index = 0;
            int find_file = -1;
            int find_offset = -1;
            int find_length = 0;
            int find_zoom = 1;
            // Skips every finer level: with max_zoom 2 and zoom 2 it skips the 16 tiles of the 4×4
            // level, since (2/1·2)² = 16.
            while (find_zoom < zoom) //get current index
            {
                tile_index += Convert.ToInt32(Math.Pow(max_zoom / find_zoom * 2, 2));
                find_zoom *= 2;
            }
            // Tiles per row at this level: with max_zoom 2, that is 4 at zoom 1 and 2 at zoom 2.
            int maxd = 2 * max_zoom / find_zoom; //maximum tile index at current level
            if (x < maxd && y < maxd)
            {
                tile_index += maxd * y;
                tile_index += x;
                if (tile_index < max_size)
                {
                    find_file = BitConverter.ToInt32(IDXba, tile_index * 8);
                    find_offset = BitConverter.ToInt32(IDXba, tile_index * 8 + 4);
                    // A negative offset leaves length 0, so tile returns the transparent image.
                    if (find_offset >= 0)
                    {
                        // Length comes from the next entry: a positive offset gives the gap, a
                        // negative one holds the length negated, and 0 means the tile runs to the
                        // end of its file.
                        int next_offset = BitConverter.ToInt32(IDXba, (tile_index + 1) * 8 + 4);
                        if (next_offset > 0)
                        {
                            find_length = next_offset - find_offset;
                        }
                        else if (BitConverter.ToInt32(IDXba, (tile_index + 1) * 8 + 4) < 0)
                        {
                            find_length = next_offset * -1;
                        }
                        else
                        {
                            string s = find_file.ToString();
                            if (s == "0") s = "";
                            // Convert.ToInt32 throws for a file longer than Int32.MaxValue bytes,
                            // and ProcessRequest then answers 404.
                            find_length = Convert.ToInt32(new FileInfo(tiledir + dir + "/GPSFS" + s).Length) - find_offset;
                        }
                    }
                }
            }
            int[] rtn = new int[3];
            rtn[0] = find_file;
            rtn[1] = find_offset;
            rtn[2] = find_length;
            return rtn;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the window: StopServer and Surl start disabled, Surl holds its default address,
        /// and Load and the start button are wired to GPSFSts_Load and StartServer_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.StartServer = new System.Windows.Forms.Button();
            this.StopServer = new System.Windows.Forms.CheckBox();
            this.NFOtxt = new System.Windows.Forms.RichTextBox();
            this.Surl = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // StartServer
            // 
            this.StartServer.Location = new System.Drawing.Point(12, 12);
            this.StartServer.Name = "StartServer";
            this.StartServer.Size = new System.Drawing.Size(208, 50);
            this.StartServer.TabIndex = 0;
            this.StartServer.Text = "Start GPSFStileserver";
            this.StartServer.UseVisualStyleBackColor = true;
            this.StartServer.Click += new System.EventHandler(this.StartServer_Click);
            // 
            // StopServer
            // 
            this.StopServer.AutoSize = true;
            this.StopServer.Enabled = false;
            this.StopServer.Location = new System.Drawing.Point(92, 77);
            this.StopServer.Name = "StopServer";
            this.StopServer.Size = new System.Drawing.Size(48, 17);
            this.StopServer.TabIndex = 1;
            this.StopServer.Text = "Stop";
            this.StopServer.UseVisualStyleBackColor = true;
            // 
            // NFOtxt
            // 
            this.NFOtxt.Location = new System.Drawing.Point(12, 165);
            this.NFOtxt.Name = "NFOtxt";
            this.NFOtxt.ReadOnly = true;
            this.NFOtxt.Size = new System.Drawing.Size(208, 235);
            this.NFOtxt.TabIndex = 3;
            this.NFOtxt.Text = "";
            // 
            // Surl
            // 
            this.Surl.Enabled = false;
            this.Surl.Location = new System.Drawing.Point(12, 128);
            this.Surl.Name = "Surl";
            this.Surl.Size = new System.Drawing.Size(208, 20);
            this.Surl.TabIndex = 4;
            this.Surl.Text = "http://127.0.0.1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 112);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(184, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Serve beyond 127.0.0.1 (eg. 192. ...):";
            // 
            // GPSFSts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(232, 412);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Surl);
            this.Controls.Add(this.NFOtxt);
            this.Controls.Add(this.StopServer);
            this.Controls.Add(this.StartServer);
            this.Name = "GPSFSts";
            this.Text = "GPSFStileserver 0.2a";
            this.Load += new System.EventHandler(this.GPSFSts_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
