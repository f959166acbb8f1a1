using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace GPSFStileserver.Tests
{
    public class Window : IDisposable //the program as Program starts it, in a scratch folder with one tileset, after a click on Start
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "GPSFSts-" + Guid.NewGuid().ToString("N"));
        public readonly Form Form;

        public Window()
        {
            string set = Path.Combine(Folder, "tilesets", "demo set");
            Directory.CreateDirectory(set);
            // Tests expect this file back for every tile outside the set.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "transparent.png"), Path.Combine(Folder, "transparent.png"));
            WriteTileset(set);
            // Nothing passes Folder to the program, so it finds tilesets/ and transparent.png
            // through the current directory.
            Directory.SetCurrentDirectory(Folder);
            // The KML checks expect decimal points, so they fail if the server formats numbers in
            // its thread's culture.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE"); //a culture that writes decimal commas
            // WinForms needs an STA thread, and IsBackground keeps the window from holding the
            // test process open.
            Thread ui = new Thread(() => typeof(GPSFSts).Assembly.EntryPoint.Invoke(null, null));
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(SpinWait.SpinUntil(() => Application.OpenForms.Count > 0 && Application.OpenForms[0].IsHandleCreated, 30000));
            Form = Application.OpenForms[0];
            ClickStart();
        }

        //two grids: 4x4 tiles at level 10 from x 8, y 4, then 2x2 at level 11; the index holds (file, offset) pairs, finest grid first
        static void WriteTileset(string dir)
        {
            // A level 10 tile's slot is (y-4)*4 + (x-8), so 10/9/5 is slot 5. Slots 16 to 19 hold
            // level 11, with 11/5/3 as slot 19.
            int[] offsets = new int[21];
            for (int i = 0; i < offsets.Length; i++) offsets[i] = -1; //empty slots
            offsets[0] = 0; //10/8/4, in GPSFS1
            offsets[1] = -7; //an empty slot after a tile holds that tile's length
            // Tile data starts at 216: the 8-byte magic, five 8-byte longs and 21 pairs of 4-byte
            // ints (8+40+168).
            offsets[5] = 216; //10/9/5, ends where the next tile starts
            // 221 = 216 + the 5 bytes of TILE5, and 227 = 221 + the 6 bytes of TILE-6.
            offsets[6] = 221;
            offsets[7] = -6;
            offsets[19] = 227; //11/5/3, the last tile runs to the end of GPSFS
            offsets[20] = 0;
            using (BinaryWriter BW = new BinaryWriter(File.Create(Path.Combine(dir, "GPSFS"))))
            {
                BW.Write(Encoding.ASCII.GetBytes("GPSFS002"));
                foreach (long value in new long[] { 8, 4, 10, 0, 20 }) BW.Write(value); //xmin, ymax, zmax, size, index length
                for (int i = 0; i < offsets.Length; i++)
                {
                    // The pair's first int picks the file: 1 for GPSFS1, 0 for GPSFS.
                    BW.Write(i == 0 ? 1 : 0);
                    BW.Write(offsets[i]);
                }
                BW.Write(Encoding.ASCII.GetBytes("TILE5TILE-6TOP19!"));
            }
            File.WriteAllText(Path.Combine(dir, "GPSFS1"), "GPSFS1!");
        }

        public void ClickStart()
        {
            // The button belongs to the UI thread, so the click is queued there.
            Form.BeginInvoke((Action)(() => ((Button)Form.Controls["StartServer"]).PerformClick()));
            // Get throws WebException while nothing listens, so this polls for up to 30 seconds
            // until the server answers.
            Assert.True(SpinWait.SpinUntil(() => { try { ServerTests.Get("/"); return true; } catch (WebException) { return false; } }, 30000));
        }

        public T OnWindow<T>(Func<T> ask) //fails where the window takes no input
        {
            // The delegate runs on the UI thread; if that thread is blocked it never runs and the
            // wait times out.
            IAsyncResult asked = Form.BeginInvoke(ask);
            Assert.True(asked.AsyncWaitHandle.WaitOne(10000), "the window handles no input");
            return (T)Form.EndInvoke(asked);
        }

        public void Dispose()
        {
            // Windows will not delete a process's current directory, so Folder is left first.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            Directory.Delete(Folder, true);
        }
    }

    public class ServerTests : IClassFixture<Window>
    {
        readonly Window window;

        public ServerTests(Window window)
        {
            this.window = window;
        }

        public static byte[] Get(string path, HttpStatusCode status = HttpStatusCode.OK)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:8080" + path);
            // Without keep-alive each request opens its own connection, so after Stop a refusal
            // shows instead of a pooled connection being reused.
            request.Proxy = null;
            request.KeepAlive = false;
            request.Timeout = 10000;
            HttpWebResponse response;
            // Error statuses like 404 throw with a response, which is checked as usual; a refused
            // connect has no response and throws to the caller.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (MemoryStream body = new MemoryStream())
            {
                Assert.Equal(status, response.StatusCode);
                response.GetResponseStream().CopyTo(body);
                return body.ToArray();
            }
        }

        static string Text(string path, HttpStatusCode status = HttpStatusCode.OK)
        {
            return Encoding.UTF8.GetString(Get(path, status));
        }

        [Fact]
        public void InfoText()
        {
            Assert.Equal("Serving at:\n\nhttp://127.0.0.1:8080/index.kml\n\ndemo set", Text("/"));
        }

        [Fact]
        public void IndexHoldsTheFourTopTilesOfEachSet()
        {
            string index = Text("/index.kml");
            Assert.Contains("<Folder>\n<name>demo set</name>", index);
            // Level 11 is the coarsest grid here, so its four tiles are the set's top.
            foreach (string top in new[] { "11/4/2", "11/5/2", "11/4/3", "11/5/3" })
                Assert.Contains("<href>http://127.0.0.1:8080/demo set/" + top + ".kml</href>", index);
            // North and west are the NW corner of 11/4/2 and south and east the NW corner of
            // 11/5/3, as LatLonXYcalcsTests checks, so this is the box of tile 11/4/2.
            Assert.Contains("<north>83.9792594988621</north><south>83.3595113303545</south>\n<east>-151.875</east><west>-157.5</west>", index);
        }

        [Fact]
        public void TileKmlLinksTheFourFinerTilesAndOverlaysTheTile()
        {
            string kml = Text("/demo%20set/10/8/4.kml");
            // One level finer doubles x and y, so 10/8/4 covers 9/16/8 to 9/17/9.
            foreach (string child in new[] { "9/16/8", "9/17/8", "9/16/9", "9/17/9" })
                Assert.Contains("<href>http://127.0.0.1:8080/demo%20set/" + child + ".kml</href>", kml);
            Assert.Contains("<drawOrder>1798</drawOrder>\n<Icon>\n<href>http://127.0.0.1:8080/demo%20set/10/8/4</href>", kml);
            // At level 10 a side has 128 tiles, so x 8 and 9 give west -157.5 and east -154.6875.
            Assert.Contains("<LatLonBox>\n<north>83.9792594988621</north><south>83.6769430484155</south>\n<east>-154.6875</east><west>-157.5</west>", kml);
        }

        [Fact]
        public void TilesAreReadThroughTheIndex()
        {
            // Slot 0 reads 7 bytes of GPSFS1, slot 5 reads GPSFS from 216 to 221, and slot 19
            // reads from 227 to the end.
            Assert.Equal("GPSFS1!", Text("/demo%20set/10/8/4"));
            Assert.Equal("TILE5", Text("/demo%20set/10/9/5"));
            Assert.Equal("TOP19!", Text("/demo%20set/11/5/3"));
        }

        [Fact]
        public void TilesOutsideTheSetAreTransparent()
        {
            byte[] png = File.ReadAllBytes(Path.Combine(window.Folder, "transparent.png"));
            // 10/9/4 is slot 1, which holds only the length of 10/8/4.
            foreach (string outside in new[] { "/9/16/8", "/12/2/1", "/10/7/4", "/10/12/4", "/10/9/4" }) //finer, coarser, before the set, past its grid, an empty slot
                Assert.Equal(png, Get("/demo%20set" + outside));
            using (TcpClient client = new TcpClient("127.0.0.1", 8080)) //a name that leaves tilesets/, sent as it is
            using (MemoryStream answer = new MemoryStream())
            {
                // HttpWebRequest would collapse /../ before sending, so the request is written by
                // hand over a raw socket.
                byte[] ask = Encoding.ASCII.GetBytes("GET /../10/8/4 HTTP/1.0\r\n\r\n");
                client.GetStream().Write(ask, 0, ask.Length);
                // Reads until the server closes the connection.
                client.GetStream().CopyTo(answer);
                string text = Encoding.ASCII.GetString(answer.ToArray());
                Assert.EndsWith("\r\n\r\n" + Encoding.ASCII.GetString(png), text);
            }
        }

        [Fact]
        public void IconsAndPathsThatNameNoTileAreNotServed()
        {
            Assert.Equal("no", Text("/favicon.ico", HttpStatusCode.NotFound));
            foreach (string none in new[] { "/robots.txt", "/demo%20set/10/x/4.kml", "/no%20set/10/8/4" }) //not a tile path, not a number, no such set
                Assert.Equal("no", Text(none, HttpStatusCode.NotFound));
        }

        [Fact]
        public void StopEndsTheServerAndStartServesAgain()
        {
            window.OnWindow(() => ((CheckBox)window.Form.Controls["StopServer"]).Checked = true); //the window takes input while the server waits
            Get("/"); //the next request lets the server see the tick
            // Stop has taken effect once Start is enabled again and Stop is disabled and unticked.
            Assert.True(SpinWait.SpinUntil(() => window.OnWindow(() => window.Form.Controls["StartServer"].Enabled && !window.Form.Controls["StopServer"].Enabled && !((CheckBox)window.Form.Controls["StopServer"]).Checked), 10000));
            WebException refused = Assert.Throws<WebException>(() => Get("/"));
            Assert.Equal(WebExceptionStatus.ConnectFailure, refused.Status);
            window.ClickStart();
            Assert.StartsWith("Serving at:", Text("/"));
        }
    }
}
