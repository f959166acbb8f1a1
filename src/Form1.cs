/*
 * Runs a local HTTP server behind a small window that serves KML and tile images from tilesets
 * stored as GPSFS files in the tilesets folder. On load, the form numbers the tileset folders by
 * name in dirs and builds the root KML once into INDEX. The start button runs a listener loop on a
 * background thread, which hands each request to the thread pool. ProcessRequest sends a URL to
 * the info text, the index, per-tile KML from kml(), or raw tile bytes from tile(). tile() finds
 * those bytes through the index at the head of each GPSFS file.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace GPSFStileserver
{
	public class Form1 : Form
	{
		/// <summary>
		/// One row per tileset folder: "name" is the folder name, and "ord" is its 1-based rank in
		/// name order. kml() reads the rank to build drawOrder.
		/// </summary>
		DataTable dirs=new DataTable();
		string NFO="";
		string INDEX="";
		string appdir="";
		string tiledir="";
		
		LatLonXYcalcs LLXY=new LatLonXYcalcs();
		
		/// <summary>
		/// These become minLodPixels and maxLodPixels in the generated regions; in KML, -1 for the
		/// maximum means no upper limit.
		/// </summary>
		int scale_low=200;
		int scale_high=-1;

		public Form1()
		{
			InitializeComponent();
		}
		
		void Form1_Load(object sender, EventArgs e)
		{
			//set threadpool size
			ThreadPool.SetMaxThreads(50,1000);
			// Fifty threads are kept ready so that a viewer's burst of tile requests does not wait
			// for the pool to grow.
			ThreadPool.SetMinThreads(50,50);
			
			//set up HttpListener
			this._listener = new HttpListener();
			this._listener.Prefixes.Add("http://+:8080/");
			
			//set up variables
			NFO="There is a tileserver here, serving <LIST> at index.KML";
			// Both paths end in a backslash so that folder and file names can be appended
			// directly.
			appdir=Directory.GetCurrentDirectory()+"\\";
			tiledir=appdir+"tilesets\\";

			string ind="<kml>\n<Document>";
			ind+="\n<name>GPSFStileserver</name><open>1</open>";

			dirs.Columns.Add("name",typeof(String));
			dirs.Columns.Add("ord",typeof(int));

			// Get the subdirectories for the specified directory.
			DirectoryInfo dir = new DirectoryInfo(tiledir);
			// GetDirectories throws if the tilesets folder is missing, and that would stop the
			// form from loading.
			DirectoryInfo[] dirs2 = dir.GetDirectories();

			//output to dirs table
			foreach (DirectoryInfo d in dirs2)
			{
				DataRow nr=dirs.NewRow();
				nr["name"]=d.Name;
				dirs.Rows.Add(nr);
			}
			
			int num=1;
			
			//sort by name, then number the rows in that order
			foreach (DataRow r in dirs.Select("","name"))
			{
				r["ord"]=num;
				num++;
				ind+=DirectoryKML((string)r["name"]);
			}
			
			ind+="\n</Document>\n</kml>";
			
			this.INDEX=ind;
		}
		
		/// <summary>
		/// Reads one tileset's GPSFS header, finds the coarsest level its index holds, and returns
		/// a KML Folder with NetworkLinks for the 2x2 tiles at that level.
		/// </summary>
		string DirectoryKML(string dir)
		{
			string retme="";
			
			//open binary tileset file
			BinaryReader inIDX=new BinaryReader(new FileStream(tiledir+dir+"/GPSFS",FileMode.Open,FileAccess.Read,FileShare.Read));
				
			//read constants
			string head="";
			int x=-1;
			int y=-1;
			int z=0;
			long fsize=-1;
			int longsize=-1;

			// The eight header characters are read only to move past them; their value is not
			// used.
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();

			// The header gives the origin tile x, y at zoom z, a size field that is not used here,
			// and longsize, the number of index entries.
			x=Convert.ToInt32(inIDX.ReadInt64());
			y=Convert.ToInt32(inIDX.ReadInt64());
			z=Convert.ToInt32(inIDX.ReadInt64());

			fsize=inIDX.ReadInt64();

			longsize=Convert.ToInt32(inIDX.ReadInt64());
			
			inIDX.Close();
			/////////////////////
			//make region index
			int step=1;
			int total=0;

			//find max size
			while (total<longsize)
			{
				total=TotalTiles(step);
				step=step*2;
				z=z+1;
			}

			step=step/2;
			z=z-1;
			
			//half it
			int hx=x/step;
			int hy=y/step;
			int hgridsize=z;

			retme+="\n<Folder>\n<name>"+dir+"</name>";
			
			//do not obscure the tiles
			retme+="\n<Style><ListStyle><listItemType>checkHideChildren</listItemType></ListStyle></Style>";
			
			//make the four top tiles
			retme+="\n"+NetworkLink(hx,hy,hgridsize,dir,false);
			retme+="\n"+NetworkLink(hx+1,  hy,  hgridsize,  dir,  false);
			retme+="\n"+NetworkLink(hx,  hy+1,  hgridsize,  dir,  false);
			retme+="\n"+NetworkLink(hx+1,  hy+1,  hgridsize,  dir,  false);

			retme+="\n</Folder>";
			
			return retme;
		}
		
		public void Start()
		{
			this._listener.Start();
			// The checkbox is read once per accepted request, because GetContext blocks until a
			// request arrives.
			while (!StopServer.Checked)
			{
				HttpListenerContext context = this._listener.GetContext();
				// accept client connection and receives a message
				ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessRequest), context);
			}
			Stop();
			// This runs on the background thread, so the controls are reset through Invoke on the
			// window's thread.
			Invoke((MethodInvoker)delegate
			{
				StopServer.Checked=false;
				StopServer.Enabled=false;
				StartServer.Enabled=true;
			});
		}
		
		public void Stop()
		{
			this._listener.Stop();
		}
		 
		void StartServer_Click(object sender, EventArgs e)
		{
			StartServer.Enabled=false;
			StopServer.Enabled=true;
			// Lets the buttons repaint their new state before the server thread starts.
			Application.DoEvents();
			//serve off the window's thread, so that the window takes input and closes
			new Thread(Start){IsBackground=true}.Start();
		}
		
		/// <summary>
		/// Runs on a pool thread per request. RawUrl is not URL-decoded, so names keep "%20". A URL
		/// with too few slashes makes IndexOf return -1 and Substring throw, and non-numeric parts
		/// make int.Parse throw; both fall into the catch and give 404.
		/// </summary>
		void ProcessRequest(object listenerContext)
		{
			HttpListenerContext context=(HttpListenerContext)listenerContext;
			string qs=context.Request.RawUrl;

			byte[] buf0;

			int s=0;
			int e=0;

			try
			{
				//make sure ico files are not served up
				if (qs.EndsWith(".ico"))
				{
					context.Response.StatusCode=404;
					buf0=Encoding.UTF8.GetBytes("no");
				}
				else if (qs=="/")
				{
					context.Response.StatusCode=200;
					buf0=Encoding.UTF8.GetBytes(NFO);
				}
				else if (qs=="/index.kml")
				{
					context.Response.StatusCode=200;
					buf0=Encoding.UTF8.GetBytes(INDEX);
				}
				else if (qs.EndsWith(".kml"))
				{
					//parse dir, z, x, y
					s=1;
					e=qs.IndexOf("/",s);
					string dir=qs.Substring(s,e-s);
					s=e+1;
					e=qs.IndexOf("/",s);
					int z=int.Parse(qs.Substring(s,e-s));
					s=e+1;
					e=qs.IndexOf("/",s);
					int x=int.Parse(qs.Substring(s,e-s));
					s=e+1;
					e=qs.IndexOf(".",s);
					int y=int.Parse(qs.Substring(s,e-s));
				
					context.Response.StatusCode=200;
					string tile="http://127.0.0.1:8080"+qs.Replace(".kml","");
					buf0=Encoding.UTF8.GetBytes(kml(dir,z,x,y,tile));
				}
				else
				{
					//parse dir, z, x, y
					s=1;
					e=qs.IndexOf("/",s);
					string dir=qs.Substring(s,e-s);
					s=e+1;
					e=qs.IndexOf("/",s);
					int z=int.Parse(qs.Substring(s,e-s));
					s=e+1;
					e=qs.IndexOf("/",s);
					int x=int.Parse(qs.Substring(s,e-s));
					s=e+1;
					e=qs.Length;
					int y=int.Parse(qs.Substring(s,e-s));
				
					context.Response.StatusCode=200;
					buf0=tile(dir,z,x,y);
				}
			}
			catch
			{
				//a path that names no tile
				context.Response.StatusCode=404;
				buf0=Encoding.UTF8.GetBytes("no");
			}

			// The length is set before the body is written, as HttpListener requires.
			context.Response.ContentLength64=buf0.Length;
			
			try
			{
				// Disposing the stream ends the response; write errors, such as a client that has
				// gone, are ignored.
				using (var output=context.Response.OutputStream)
				{
					output.Write(buf0,0,buf0.Length);
				}
			}
			catch {}
		}
		
		/// <summary>
		/// Builds the KML for one tile: links to its four children at z-1, plus a GroundOverlay of
		/// its own image when tile is not empty. A smaller z therefore means a finer level.
		/// </summary>
		string kml(string dir,int z,int x,int y,string tile)
		{
			string retme="<kml>\n<Document>\n";

			//make four tiles below
			retme+="\n"+NetworkLink(x*2,   y*2,   z-1,dir,false);
			retme+="\n"+NetworkLink(x*2+1, y*2,   z-1,dir,false);
			retme+="\n"+NetworkLink(x*2,   y*2+1, z-1,dir,false);
			retme+="\n"+NetworkLink(x*2+1, y*2+1, z-1,dir,false);
			
			//add an image
			if (tile!="")
			{
				//figure out bounds for tile
				decimal[] ll=LLXY.getLatLong(x,y,z);
				decimal north=ll[1];
				decimal west=ll[0];
				
				//figure out bounds for tile above
				decimal[] ll2=LLXY.getLatLong(x+1,y+1,z);
				decimal south=ll2[1];
				decimal east=ll2[0];
				
				//temp for drawOrder
				int temp=0;
				// Turns "%20" back into spaces and doubles quotes so that the DataTable filter
				// matches the folder name; if nothing matches, temp stays 0.
				foreach (DataRow r in dirs.Select("name = '"+dir.Replace("%20"," ").Replace("'","''")+"'"))
				{
					temp=(int)r["ord"];
				}

				retme+="\n<GroundOverlay>\n";
				// With z 10 and ord 3 this gives 100*17+96=1796. Finer levels and names earlier in
				// sort order get higher values, so they draw on top.
				retme+="<drawOrder>"+(100*(27-z)+(99-temp))+"</drawOrder>\n";
				retme+="<Icon>\n";
				retme+="<href>"+tile+"</href>\n";
				retme+="</Icon>\n";
				retme+="<LatLonBox>\n";
				retme+="<north>"+north.ToString(CultureInfo.InvariantCulture)+"</north><south>"+south.ToString(CultureInfo.InvariantCulture)+"</south>\n";
				retme+="<east>"+east.ToString(CultureInfo.InvariantCulture)+"</east><west>"+west.ToString(CultureInfo.InvariantCulture)+"</west>\n";
				retme+="</LatLonBox>\n";
				retme+="</GroundOverlay>";
			}
			
			retme+="\n</Document>\n</kml>";
			
			return retme;
		}

		/// <summary>
		/// Builds a link whose Region is the tile from corner (x,y) to (x+1,y+1). With onRegion,
		/// the viewer fetches that tile's KML only once the region passes minLodPixels. When
		/// always_visible is set, the Lod runs from 0 with no maximum.
		/// </summary>
		string NetworkLink(int x,int y,int z,string dir,bool always_visible)
		{
			//figure out bounds for tile
			decimal[] ll=LLXY.getLatLong(x,y,z);
			decimal north=ll[1];
			decimal west=ll[0];
			
			//figure out bounds for tile above
			decimal[] ll2=LLXY.getLatLong(x+1,y+1,z);
			decimal south=ll2[1];
			decimal east=ll2[0];
			
			int slow=scale_low;
			int shigh=scale_high;
			
			if (always_visible)
			{
				slow=0;
				shigh=-1;
			}

			string retme="<NetworkLink>\n";
			retme+="<name>"+dir+"/"+z+"/"+x+"/"+y+".kml</name>\n";
			retme+="<Region>\n";
			retme+="<LatLonAltBox>\n";
			retme+="<north>"+north.ToString(CultureInfo.InvariantCulture)+"</north><south>"+south.ToString(CultureInfo.InvariantCulture)+"</south>\n";
			retme+="<east>"+east.ToString(CultureInfo.InvariantCulture)+"</east><west>"+west.ToString(CultureInfo.InvariantCulture)+"</west>\n";
			retme+="<minAltitude>0.000000</minAltitude><maxAltitude>0.000000</maxAltitude>\n";
			retme+="</LatLonAltBox>\n";
			retme+="<Lod>\n";
			retme+="<minLodPixels>"+slow+"</minLodPixels><maxLodPixels>"+shigh+"</maxLodPixels>\n";
			retme+="<minFadeExtent>0</minFadeExtent><maxFadeExtent>0</maxFadeExtent>\n";
			retme+="</Lod>\n";
			retme+="</Region>\n";
			
			retme+="<Link>\n";
			retme+="<href>http://127.0.0.1:8080/"+dir+"/"+z+"/"+x+"/"+y+".kml</href>\n";
			retme+="<viewRefreshMode>onRegion</viewRefreshMode>\n";
			retme+="</Link>\n";
			retme+="</NetworkLink>";

			return retme;
		}
		
		/// <summary>
		/// Works like the region in NetworkLink but spans span×span tiles. minLodPixels is scaled
		/// by span, and a scale_high of -1 stays -1 instead of becoming -span.
		/// </summary>
		string RegionXML(int x,int y,int z,int span,bool always_visible)
		{
			//figure out bounds for tile
			decimal[] ll=LLXY.getLatLong(x,y,z);
			decimal north=ll[1];
			decimal west=ll[0];
			
			//figure out bounds for tile above
			decimal[] ll2=LLXY.getLatLong(x+span,y+span,z);
			decimal south=ll2[1];
			decimal east=ll2[0];
			
			int slow=scale_low*span;
			int shigh=scale_high*span;
			
			if (scale_high==-1) shigh=-1;
			
			if (always_visible)
			{
				slow=0;
				shigh=-1;
			}
			
			string retme="<Region>\n";
			retme+="<LatLonAltBox>\n";
			retme+="<north>"+north.ToString(CultureInfo.InvariantCulture)+"</north><south>"+south.ToString(CultureInfo.InvariantCulture)+"</south>\n";
			retme+="<east>"+east.ToString(CultureInfo.InvariantCulture)+"</east><west>"+west.ToString(CultureInfo.InvariantCulture)+"</west>\n";
			retme+="<minAltitude>0.000000</minAltitude><maxAltitude>0.000000</maxAltitude>\n";
			retme+="</LatLonAltBox>\n";
			retme+="<Lod>\n";
			retme+="<minLodPixels>"+slow+"</minLodPixels><maxLodPixels>"+shigh+"</maxLodPixels>\n";
			retme+="<minFadeExtent>0</minFadeExtent><maxFadeExtent>0</maxFadeExtent>\n";
			retme+="</Lod>\n";
			retme+="</Region>";

			return retme;
		}

		/// <summary>
		/// Finds one tile's bytes in a tileset. It returns transparent.png for a folder outside
		/// tilesets, a zoom outside the stored levels, a position before the origin, or an index
		/// entry with no length.
		/// </summary>
		byte[] tile(string dir,int zoom,int x,int y)
		{
			//change weird %20 chars to spaces
			dir=dir.Replace("%20"," ");
			
			//only tilesets directly inside the tile folder are served
			if (!InTileDir(dir))
			{
				return File.ReadAllBytes(appdir+"transparent.png");
			}
			
			byte[] retme;
			
			int current_collection=0;
			
			//open binary tileset file
			BinaryReader inIDX=new BinaryReader(new FileStream(tiledir+dir+"/GPSFS",FileMode.Open,FileAccess.Read,FileShare.Read));
			
			//read constants
			string head="";
			int fx=-1;
			int fy=-1;
			int fzoom=0;
			long fsize=-1;
			int longsize=-1;

			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();
			head+=inIDX.ReadChar();

			fx=Convert.ToInt32(inIDX.ReadInt64());
			fy=Convert.ToInt32(inIDX.ReadInt64());
			fzoom=Convert.ToInt32(inIDX.ReadInt64());

			fsize=inIDX.ReadInt64();

			longsize=Convert.ToInt32(inIDX.ReadInt64());

			//read in rest of file
			byte[] IDXba=inIDX.ReadBytes(8*(longsize+1));
			
			//return a transparent tile if the zoom is wrong
			if (zoom<fzoom)
			{
				inIDX.Close();
				return File.ReadAllBytes(appdir+"transparent.png");
			}
			
			int step=1;
			int lgc=1;
			int total=0;

			//work out the collection size
			while (total<longsize)
			{
				total=TotalTiles(step);
				
				//reset things
				step=step*2;
				if (zoom>fzoom)
				{
				fx=fx/2;
				fy=fy/2;
				lgc=lgc*2;
				}
				
				fzoom++;
			}
			
			step=step/2;
			fzoom--;
			if (zoom>fzoom)
			{
				inIDX.Close();
				return File.ReadAllBytes(appdir+"transparent.png");
			}

			// Makes x and y relative to the origin at this zoom. Upper bounds are checked against
			// gridsize in TileFileOffsetLength.
			x=x-fx;
			y=y-fy;
			
			//any values below the current collection should show a transparent tile
			if (x<0 || y<0)
			{
				inIDX.Close();
				return File.ReadAllBytes(appdir+"transparent.png");
			}
			
			int[] gg=TileFileOffsetLength(lgc,x,y,step,IDXba,dir,longsize);
			
			//if length<=0, return a blank/transparent image
			if (gg[2]>0)
			{
				//assume the index file is small, so don't worry about length
				if (current_collection!=gg[0])
				{
					current_collection=gg[0];
					inIDX.Close();
					
					string j=Convert.ToString(current_collection);
					if (j=="0") j="";
					inIDX=new BinaryReader(new FileStream(tiledir+dir+"/GPSFS"+j,FileMode.Open,FileAccess.Read,FileShare.Read));
				}
				
				//find collection file and tile on disk
				inIDX.BaseStream.Position=gg[1];
				
				//read the tile from disk
				retme=inIDX.ReadBytes(gg[2]);
			}
			else
			{
				inIDX.Close();
				return File.ReadAllBytes(appdir+"transparent.png");
			}
			
			inIDX.Close();
			
			return retme;
		}

		private bool InTileDir(string dir)
		{
			// ".." passes the character check but resolves to the parent of tilesets, which is
			// shorter than root, so it is rejected. The length test also rejects names that
			// resolve to tilesets itself.
			if (dir.Length==0 || dir.IndexOfAny(Path.GetInvalidFileNameChars())>=0) return false;
			string root=Path.GetFullPath(tiledir);
			string full=Path.GetFullPath(tiledir+dir);
			return full.Length>root.Length && full.StartsWith(root,StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Sums the 2x2, 4x4, 8x8 … grids for steps 1, 2, 4 … up to top_dir: 1 gives 4, 2 gives 20,
		/// and 4 gives 84.
		/// </summary>
		public int TotalTiles(int top_dir)
		{
			int total=0;
			int step=1;
			int on=2;
			while (step<=top_dir)
			{
				total+=on*on;
				step=step*2;
				on=2*on;
			}
			
			return total;
		}

		/// <summary>
		/// The index stores the finest level first, then each coarser level row by row. With
		/// max_zoom 2, lgc 1 starts at entry 0 with a 4x4 grid, and lgc 2 skips 16 entries to a 2x2
		/// grid. Each entry holds an int32 collection number and an int32 byte position. The method
		/// returns {collection, position, length}, and {-1,-1,0} when the tile is out of the grid
		/// or absent.
		/// </summary>
		int[] TileFileOffsetLength(int zoom,int x,int y,int max_zoom,byte[] IDXba,string dir,int max_size)
		{
			int offset=0;
			int tilefile=-1;
			int tileoffset=-1;
			int TilelengthX=0;
			
			//which directory to pull the file from
			int dzoom=1;
			while (dzoom<zoom)
			{
				offset+=Convert.ToInt32(Math.Pow(max_zoom/dzoom*2,2));
				dzoom=dzoom*2;
			}
			
			int gridsize=2*max_zoom/dzoom;
			
			if (x<gridsize && y<gridsize)
			{
				//count tiles at the current zoom level
				offset+=gridsize*y;
				offset+=x;

				if (offset<max_size)
				{
					//make sure the tile exists at this zoom (might not, if the metro area is small)
					tilefile=BitConverter.ToInt32(IDXba,offset*8);
					
					//the next number in the Idx
					tileoffset=BitConverter.ToInt32(IDXba,offset*8+4);
					
					// A negative position marks a tile that is not stored.
					if (tileoffset>=0)
					{
						//grab the offset of the next tile (or the footer)
						int next_offset=BitConverter.ToInt32(IDXba,(offset+1)*8+4);
						
						// A positive next position gives the length as the difference. A negative
						// one is taken as the length itself. Zero means the tile runs to the end
						// of its collection file.
						if (next_offset>0)
						{
							TilelengthX=next_offset-tileoffset;
						}
						else if (BitConverter.ToInt32(IDXba,(offset+1)*8+4)<0)
						{
							TilelengthX=next_offset*(-1);
						}
						else
						{
							//this is the last tile, make sure to grab the footer
							string name=Convert.ToString(tilefile);
							if (name=="0") name="";
							TilelengthX=Convert.ToInt32(new FileInfo(tiledir+dir+"/GPSFS"+name).Length)-tileoffset;
						}
					}
				}
			}
			
			int[] retme=new int[3];
			retme[0]=tilefile;
			retme[1]=tileoffset;
			retme[2]=TilelengthX;
			
			return retme;
		}
	#region Windows Forms Designer

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// StopServer starts disabled and is enabled by StartServer_Click; Load is wired to
		/// Form1_Load, which creates the listener.
		/// </summary>
		private void InitializeComponent()
		{
			this.StartServer = new System.Windows.Forms.Button();
			this.StopServer = new System.Windows.Forms.CheckBox();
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
			this.StopServer.Location = new System.Drawing.Point(92, 82);
			this.StopServer.Name = "StopServer";
			this.StopServer.Size = new System.Drawing.Size(48, 17);
			this.StopServer.TabIndex = 1;
			this.StopServer.Text = "Stop";
			this.StopServer.UseVisualStyleBackColor = true;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(232, 111);
			this.Controls.Add(this.StopServer);
			this.Controls.Add(this.StartServer);
			this.Name = "Form1";
			this.Text = "GPSFStileserver";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Created in Form1_Load, so Start works only after the form has loaded.
		/// </summary>
		private System.Net.HttpListener _listener;
		private Button StartServer;
		private CheckBox StopServer;
		#endregion
	}
}
