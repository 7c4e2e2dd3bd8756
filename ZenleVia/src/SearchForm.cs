/*
 * Runs a single-instance tray program that searches the web for images through plugin search
 * engines and sets the results, one at a time, as the desktop wallpaper. On load the form reads
 * settings and plugins from an XML file into an AppWork object, which all the handlers then share.
 * A search fetches one page of results. The next and previous buttons and an optional timer walk
 * through all the results, fetching new pages when the indices cross a page boundary and skipping
 * entries that cannot be set. Settings are written back when the program exits and when option
 * changes are confirmed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace ZenleVia
{
	public class SearchForm : System.Windows.Forms.Form
	{
		public const string SAVE_FILE = "ZenleVia.xml";

		private System.Windows.Forms.Label label_Result;
		private System.Windows.Forms.Button button_Before;
		private System.Windows.Forms.Button button_Next;
		private System.Windows.Forms.Button button_Serch;
		private System.Windows.Forms.Timer timer_WallChange;
		private System.Windows.Forms.ContextMenu contextMenu_RightClick;
		private System.Windows.Forms.MenuItem menuItem_Config;
		private System.Windows.Forms.MenuItem menuItem_Exit;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.ComboBox comboBox_SerchText;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.ContextMenu contextMenu_TaskBar;
		private System.Windows.Forms.MenuItem menuItem_TaskBarConfig;
		private System.Windows.Forms.MenuItem menuItem_TaskBarExit;
		private System.Windows.Forms.MenuItem menuItem_TaskBarShow;
		/// <summary>
		/// Shared settings and search state; it is null until SearchForm_Load assigns it, and every
		/// handler that uses it relies on that having happened.
		/// </summary>
		private AppWork App;
		private System.Windows.Forms.MenuItem menuItem_SaveWallpaper;
		private System.Windows.Forms.MenuItem menuItem_TaskBarSaveWallpaper;

		private static System.Threading.Mutex mutexObject;
		private static string strAppConstName = "ZenleVia";

		public SearchForm()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SearchForm));
			this.label_Result = new System.Windows.Forms.Label();
			this.button_Before = new System.Windows.Forms.Button();
			this.button_Next = new System.Windows.Forms.Button();
			this.button_Serch = new System.Windows.Forms.Button();
			this.timer_WallChange = new System.Windows.Forms.Timer(this.components);
			this.contextMenu_RightClick = new System.Windows.Forms.ContextMenu();
			this.menuItem_Config = new System.Windows.Forms.MenuItem();
			this.menuItem_SaveWallpaper = new System.Windows.Forms.MenuItem();
			this.menuItem_Exit = new System.Windows.Forms.MenuItem();
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.comboBox_SerchText = new System.Windows.Forms.ComboBox();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu_TaskBar = new System.Windows.Forms.ContextMenu();
			this.menuItem_TaskBarShow = new System.Windows.Forms.MenuItem();
			this.menuItem_TaskBarConfig = new System.Windows.Forms.MenuItem();
			this.menuItem_TaskBarExit = new System.Windows.Forms.MenuItem();
			this.menuItem_TaskBarSaveWallpaper = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
			this.SuspendLayout();
			// 
			// label_Result
			// 
			this.label_Result.Location = new System.Drawing.Point(0, 48);
			this.label_Result.Name = "label_Result";
			this.label_Result.Size = new System.Drawing.Size(216, 14);
			this.label_Result.TabIndex = 1;
			// 
			// button_Before
			// 
			this.button_Before.Enabled = false;
			this.button_Before.Location = new System.Drawing.Point(224, 40);
			this.button_Before.Name = "button_Before";
			this.button_Before.Size = new System.Drawing.Size(24, 24);
			this.button_Before.TabIndex = 2;
			this.button_Before.Text = "<";
			this.button_Before.Click += new System.EventHandler(this.button_Before_Click);
			// 
			// button_Next
			// 
			this.button_Next.Enabled = false;
			this.button_Next.Location = new System.Drawing.Point(248, 40);
			this.button_Next.Name = "button_Next";
			this.button_Next.Size = new System.Drawing.Size(24, 24);
			this.button_Next.TabIndex = 3;
			this.button_Next.Text = ">";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// button_Serch
			// 
			this.button_Serch.Location = new System.Drawing.Point(224, 8);
			this.button_Serch.Name = "button_Serch";
			this.button_Serch.Size = new System.Drawing.Size(48, 24);
			this.button_Serch.TabIndex = 1;
			this.button_Serch.Text = "検索";
			this.button_Serch.Click += new System.EventHandler(this.button_Serch_Click);
			// 
			// timer_WallChange
			// 
			this.timer_WallChange.Tick += new System.EventHandler(this.timer_WallChange_Tick);
			// 
			// contextMenu_RightClick
			// 
			this.contextMenu_RightClick.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem_Config,
				this.menuItem_SaveWallpaper,
				this.menuItem_Exit});
			this.contextMenu_RightClick.Popup += new System.EventHandler(this.contextMenu_RightClick_Popup);
			// 
			// menuItem_Config
			// 
			this.menuItem_Config.Index = 0;
			this.menuItem_Config.Text = "設定";
			this.menuItem_Config.Click += new System.EventHandler(this.menuItem_Config_Click);
			// 
			// menuItem_SaveWallpaper
			// 
			this.menuItem_SaveWallpaper.Index = 1;
			this.menuItem_SaveWallpaper.Text = "名前を付けて壁紙を保存";
			this.menuItem_SaveWallpaper.Click += new System.EventHandler(this.menuItem_SaveWallpaper_Click);
			// 
			// menuItem_Exit
			// 
			this.menuItem_Exit.Index = 2;
			this.menuItem_Exit.Text = "終了";
			this.menuItem_Exit.Click += new System.EventHandler(this.menuItem_Exit_Click);
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 72);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
				this.statusBarPanel1});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(282, 24);
			this.statusBar1.TabIndex = 5;
			// 
			// statusBarPanel1
			// 
			this.statusBarPanel1.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanel1.Width = 266;
			// 
			// comboBox_SerchText
			// 
			this.comboBox_SerchText.Font = new System.Drawing.Font("MS UI Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.comboBox_SerchText.Location = new System.Drawing.Point(8, 8);
			this.comboBox_SerchText.Name = "comboBox_SerchText";
			this.comboBox_SerchText.Size = new System.Drawing.Size(208, 24);
			this.comboBox_SerchText.TabIndex = 0;
			this.comboBox_SerchText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_SerchText_KeyPress);
			this.comboBox_SerchText.SelectedIndexChanged += new System.EventHandler(this.comboBox_SerchText_SelectedIndexChanged);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu_TaskBar;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Yahoo!壁紙チェンジャー";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
			this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
			// 
			// contextMenu_TaskBar
			// 
			this.contextMenu_TaskBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem_TaskBarShow,
				this.menuItem_TaskBarConfig,
				this.menuItem_TaskBarSaveWallpaper,
				this.menuItem_TaskBarExit});
			// 
			// menuItem_TaskBarShow
			// 
			this.menuItem_TaskBarShow.Index = 0;
			this.menuItem_TaskBarShow.Text = "検索ウィンドウ";
			this.menuItem_TaskBarShow.Click += new System.EventHandler(this.menuItem_TaskBarShow_Click);
			// 
			// menuItem_TaskBarConfig
			// 
			this.menuItem_TaskBarConfig.Index = 1;
			this.menuItem_TaskBarConfig.Text = "設定";
			this.menuItem_TaskBarConfig.Click += new System.EventHandler(this.menuItem_TaskBarConfig_Click);
			// 
			// menuItem_TaskBarExit
			// 
			this.menuItem_TaskBarExit.Index = 3;
			this.menuItem_TaskBarExit.Text = "終了";
			this.menuItem_TaskBarExit.Click += new System.EventHandler(this.menuItem_TaskBarExit_Click);
			// 
			// menuItem_TaskBarSaveWallpaper
			// 
			this.menuItem_TaskBarSaveWallpaper.Index = 2;
			this.menuItem_TaskBarSaveWallpaper.Text = "名前を付けて壁紙を保存";
			this.menuItem_TaskBarSaveWallpaper.Click += new System.EventHandler(this.menuItem_TaskBarSaveWallpaper_Click);
			// 
			// SearchForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(282, 96);
			this.ContextMenu = this.contextMenu_RightClick;
			this.Controls.Add(this.comboBox_SerchText);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.button_Serch);
			this.Controls.Add(this.button_Next);
			this.Controls.Add(this.button_Before);
			this.Controls.Add(this.label_Result);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SearchForm";
			this.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ShowInTaskbar = false;
			this.Text = "Yahoo!壁紙チェンジャー";
			this.Click += new System.EventHandler(this.SearchForm_Click);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SearchForm_Closing);
			this.Load += new System.EventHandler(this.SearchForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// アプリケーションのメイン エントリ ポイント
		/// </summary>
		[STAThread]
		static void Main()
		{
			try
			{
				mutexObject = new System.Threading.Mutex(false, strAppConstName);
			}
			catch (ApplicationException)
			{
				return;
			}

			// 多重起動の防止
			if (mutexObject.WaitOne(0, false))
			{
				// This is reached only when this process owns the named mutex. It holds the mutex
				// for the whole message loop, so a second start during that time closes its handle
				// and ends without a window.
				Application.Run(new SearchForm());
				mutexObject.ReleaseMutex();
			}
			mutexObject.Close();
		}

		/// <summary>
		/// 設定の保存
		/// </summary>
		public void SaveIniFile()
		{
			// The window position is copied into App first so that it is serialized with the other
			// settings and restored by LoadIniFile.
			App.m_SerchWindowX = this.DesktopLocation.X;
			App.m_SerchWindowY = this.DesktopLocation.Y;

			string fileName = SAVE_FILE;
			XmlSerializer serializer = new XmlSerializer(typeof(AppWork));
			// FileMode.Create replaces any existing file, so the XML holds only the current App.
			FileStream fs = new FileStream(fileName, FileMode.Create);
			serializer.Serialize(fs, App);
			fs.Close();

			App.GePluginInfo().SaveIniFile();
		}

		/// <summary>
		/// 設定の読み込み
		/// </summary>
		public AppWork LoadIniFile()
		{
			AppWork app;
			string fileName = SAVE_FILE;
			XmlSerializer serializer = new XmlSerializer(typeof(AppWork));
			try
			{
				using (FileStream fs = new FileStream(fileName, FileMode.Open))
				{
					app = (AppWork)serializer.Deserialize(fs);
				}
			}
			catch (Exception e)
			{
				// Any failure, including a missing file on first run or unreadable XML, falls back
				// to default settings instead of stopping startup.
				Console.WriteLine("ロード失敗[{0}]", e.Message);
				app = new AppWork();
			}

			this.DesktopLocation = new Point(app.m_SerchWindowX, app.m_SerchWindowY);
			app.SetProxy();

			// プラグインの読み込み
			DirectoryInfo pluginDir = new DirectoryInfo("Plugin");
			// The Plugin folder is resolved against the current directory. m_PluginInfo and
			// m_WebImageSearch are parallel arrays that share the same index.
			app.m_PluginInfo = PluginInfo.FindPlugins(pluginDir.FullName);
			app.m_WebImageSearch = new WebImageSearch.IWebImageSearch[app.m_PluginInfo.Length];
			for (int i = 0; i < app.m_PluginInfo.Length; i++)
			{
				// A stored engine choice of zero or more is kept. Only when none is stored does
				// the first plugin with this class name become the engine; if none matches, the
				// index stays negative.
				if (app.m_SelectEngineIndex < 0 && app.m_PluginInfo[i].ClassName == "ZenleVia.YahooService")
				{
					app.m_SelectEngineIndex = i;
				}
				app.m_WebImageSearch[i] = app.m_PluginInfo[i].LoadIniFile();
				app.m_WebImageSearch[i].SetDialogOption_FromPligin();
			}
			return app;
		}

		private void comboBox_SerchText_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				GetNewImageStart();
			}
		}

		private void button_Serch_Click(object sender, EventArgs e)
		{
			GetNewImageStart();
		}

		public void GetNewImageStart()
		{
			// The timer is stopped so that no tick runs while the search and download block the UI
			// thread. It is restarted with the configured interval only when automatic changing is
			// on.
			timer_WallChange.Enabled = false;
			GetNewImage();
			if (App.m_AutoChange)
			{
				SetTimer(App.m_WallChangeTime);
				timer_WallChange.Enabled = true;
			}
		}

		private void GetNewImage()
		{
			// An empty search box does nothing, so the buttons and the current wallpaper stay as
			// they were.
			if (comboBox_SerchText.Text.Length == 0)
			{
				return;
			}

			InsertSerchText();
			button_Next.Enabled = false;
			button_Before.Enabled = false;

			// All three indices return to zero so that the walk starts at the first result of the
			// first page.
			App.m_WallIndex = 0;
			App.m_UrlIndex = 0;
			App.m_StartIndex = 0;
			int resultNum = SerchImage();
			if (resultNum <= 0)
			{
				return;
			}

			// When the first result is unusable, NextImage tries each following entry, at most
			// once per result, before giving up.
			if (!App.m_ResultList[App.m_UrlIndex].IsEnable())
			{
				for (int i = 0; i < App.m_ResultNum; i++)
				{
					if (NextImage())
					{
						SetStatusText(App.m_ResultList[App.m_UrlIndex].url);
						button_Next.Enabled = true;
						button_Before.Enabled = true;
						return;
					}
					SetStatusText("画像ファイル読み込み失敗:次画像読み込み");
				}
				SetStatusText("有効な画像ファイルが見つかりませんでした");
				return;
			}

			if (WallpaperChanger.SetWebWallpaper(App.m_ResultList[App.m_UrlIndex].url, App.m_WallLocate))
			{
				SetStatusText(App.m_ResultList[App.m_UrlIndex].url);
				button_Next.Enabled = true;
				button_Before.Enabled = true;
				return;
			}

			// The first result was usable but could not be set, so the later results are tried in
			// turn; the buttons stay disabled if none of them works.
			for (int i = 0; i < resultNum; i++)
			{
				if (NextImage())
				{
					button_Next.Enabled = true;
					button_Before.Enabled = true;
					return;
				}
				SetStatusText("画像ファイル読み込み失敗:次画像読み込み");
			}
			SetStatusText("有効な画像ファイルが見つかりませんでした");
		}

		private void timer_WallChange_Tick(object sender, EventArgs e)
		{
			// Ticks are ignored while the last search found nothing. Otherwise a tick acts like
			// the next button, which also re-arms the timer.
			if (App.m_ResultNum > 0)
			{
				button_Next_Click(sender, e);
			}
		}

		private void contextMenu_RightClick_Popup(object sender, EventArgs e)
		{
		}

		private void SearchForm_Load(object sender, EventArgs e)
		{
			App = LoadIniFile();
			comboBox_SerchText.Text = App.m_SerchText;
			if (comboBox_SerchText.Text.Length > 0)
			{
				GetNewImageStart();
			}
		}

		private void SearchForm_Click(object sender, EventArgs e)
		{
		}

		private void menuItem_Exit_Click(object sender, EventArgs e)
		{
			SaveIniFile();
			Application.Exit();
		}

		private void menuItem_Config_Click(object sender, EventArgs e)
		{
			// The timer is paused while the modal dialog is open. OK saves the settings and runs a
			// new search, which re-arms the timer from the new settings.
			bool timerEnabled = timer_WallChange.Enabled;
			timer_WallChange.Enabled = false;
			Form optionForm = new Form_Option(App);
			DialogResult result = optionForm.ShowDialog();
			if (result == DialogResult.OK)
			{
				SaveIniFile();
				GetNewImageStart();
			}
			else
			{
				// キャンセルでは自動変更を止める前の状態に戻す
				timer_WallChange.Enabled = timerEnabled;
			}
		}

		private void button_Next_Click(object sender, EventArgs e)
		{
			timer_WallChange.Enabled = false;
			// At most one pass over all results is made, so a run of unusable images ends with a
			// message instead of looping. The timer is re-enabled afterwards whether or not an
			// image was set.
			int resultNum = App.m_ResultNum;
			for (int i = 0; i < resultNum; i++)
			{
				if (NextImage())
				{
					if (App.m_AutoChange)
					{
						timer_WallChange.Enabled = true;
					}
					return;
				}
				SetStatusText("画像ファイル読み込み失敗:次画像読み込み");
			}
			SetStatusText("有効な画像ファイルが見つかりませんでした");
			if (App.m_AutoChange)
			{
				timer_WallChange.Enabled = true;
			}
		}

		private void button_Before_Click(object sender, EventArgs e)
		{
			timer_WallChange.Enabled = false;
			int resultNum = App.m_ResultNum;
			for (int i = 0; i < resultNum; i++)
			{
				if (BeforeImage())
				{
					if (App.m_AutoChange)
					{
						timer_WallChange.Enabled = true;
					}
					return;
				}
				SetStatusText("画像ファイル読み込み失敗:次画像読み込み");
			}
			SetStatusText("有効な画像ファイルが見つかりませんでした");
			if (App.m_AutoChange)
			{
				timer_WallChange.Enabled = true;
			}
		}

		/// <summary>
		/// 次の画像を壁紙にする
		/// </summary>
		private bool NextImage()
		{
			// m_WallIndex is the position among all results, m_UrlIndex is the position inside the
			// current page m_ResultList, and m_StartIndex is the overall position where that page
			// begins. The two positions always move together.
			App.m_WallIndex++;
			App.m_UrlIndex++;

			// Moving past the last result wraps to the first result and fetches the first page
			// again.
			if (App.m_WallIndex >= App.m_ResultNum)
			{
				App.m_WallIndex = 0;
				App.m_UrlIndex = 0;
				App.m_StartIndex = 0;
				SerchImage();
			}
			// Crossing the end of a page fetches the next page. For example, with a page size of
			// 20, moving from overall position 19 to 20 makes m_UrlIndex 20, so the page starting
			// at 20 is fetched and m_UrlIndex becomes 0.
			if (App.m_UrlIndex >= App.GetResultMax())
			{
				App.m_UrlIndex = 0;
				App.m_StartIndex = App.m_WallIndex;
				SerchImage();
			}
			// m_UrlIndexMax is the number of entries the last fetch returned, so a page shorter
			// than expected also sends the walk back to the first result.
			if (App.m_UrlIndex >= App.m_UrlIndexMax)
			{
				Console.WriteLine("検索範囲を超えました App.m_UrlIndex >= App.m_UrlIndexMax");
				App.m_WallIndex = 0;
				App.m_UrlIndex = 0;
				App.m_StartIndex = 0;
				SerchImage();
			}

			// A false result here, or after a failed download below, tells the caller to try the
			// next entry.
			if (!App.m_ResultList[App.m_UrlIndex].IsEnable())
			{
				return false;
			}

			label_Result.Text = "検索結果 約 " + App.m_ResultNum + " 件中 " + (App.m_WallIndex + 1) + "件目";
			SetStatusText("画像ファイル読み込み中[" + App.m_ResultList[App.m_UrlIndex].url + "]");
			if (WallpaperChanger.SetWebWallpaper(App.m_ResultList[App.m_UrlIndex].url, App.m_WallLocate))
			{
				SetStatusText(App.m_ResultList[App.m_UrlIndex].url);
				return true;
			}
			SetStatusText("画像ファイル読み込み失敗");
			return false;
		}

		/// <summary>
		/// 画像の検索
		/// </summary>
		private int SerchImage()
		{
			// Exceptions are only logged, and the search then counts as finding nothing.
			try
			{
				SetStatusText("画像ファイル検索中[" + App.m_StartIndex + "]");
				// The search text is stored in App here, so the text that gets saved is the one
				// last searched.
				App.m_SerchText = comboBox_SerchText.Text;
				// The engine is given the page offset before the fetch, so one call returns the
				// page starting at m_StartIndex. m_ResultNum is then used as the total across all
				// pages.
				App.GetWebService().SetSerchStartIndex(App.m_StartIndex);
				App.m_UrlIndexMax = App.GetWebService().GetImageList(App.m_SerchText, App.m_ResultList);
				App.m_ResultNum = App.GetWebService().GetResultNum();

				if (App.m_ResultNum == 0)
				{
					label_Result.Text = "検索結果 0件";
					SetStatusText("画像ファイルが見つかりませんでした");
				}
				else
				{
					label_Result.Text = "検索結果 約 " + App.m_ResultNum + " 件中 " + (App.m_WallIndex + 1) + "件目";
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
				App.m_ResultNum = 0;
			}
			return App.m_ResultNum;
		}

		/// <summary>
		/// 前の画像を壁紙にする
		/// </summary>
		private bool BeforeImage()
		{
			App.m_WallIndex--;
			App.m_UrlIndex--;

			// Stepping back from the first result wraps to the last result and fetches the final
			// page. For example, with 50 results and a page size of 20, m_WallIndex becomes 49,
			// the page starts at 30 and m_UrlIndex is 19. With only 15 results the start falls
			// below zero, so the page starts at 0 and m_UrlIndex is 14.
			if (App.m_WallIndex < 0)
			{
				App.m_WallIndex = App.m_ResultNum - 1;
				App.m_StartIndex = App.m_ResultNum - App.GetResultMax();
				if (App.m_StartIndex < 0)
				{
					App.m_StartIndex = 0;
					App.m_UrlIndex = App.m_ResultNum - 1;
				}
				else
				{
					App.m_UrlIndex = App.GetResultMax() - 1;
				}
				if (SerchImage() == 0)
				{
					return false;
				}
			}

			// Stepping back past a page start fetches the previous page and lands on its last
			// entry. For example, on a page starting at 30, moving from overall position 30 to 29
			// gives a start of 10 and an m_UrlIndex of 19.
			if (App.m_UrlIndex < 0)
			{
				if (App.m_ResultNum >= App.GetResultMax())
				{
					App.m_UrlIndex = App.GetResultMax() - 1;
					App.m_StartIndex -= App.GetResultMax();
					// A page that started less than one page size in goes back to offset 0, where
					// the entry is the overall position itself.
					if (App.m_StartIndex < 0)
					{
						App.m_StartIndex = 0;
						App.m_UrlIndex = App.m_WallIndex;
					}
				}
				else
				{
					App.m_UrlIndex = App.m_ResultNum - 1;
				}
				if (SerchImage() == 0)
				{
					return false;
				}
			}

			if (!App.m_ResultList[App.m_UrlIndex].IsEnable())
			{
				return false;
			}

			label_Result.Text = "検索結果 約 " + App.m_ResultNum + " 件中 " + (App.m_WallIndex + 1) + "件目";
			SetStatusText("画像ファイル読み込み中[" + App.m_ResultList[App.m_UrlIndex].url + "]");
			if (WallpaperChanger.SetWebWallpaper(App.m_ResultList[App.m_UrlIndex].url, App.m_WallLocate))
			{
				SetStatusText(App.m_ResultList[App.m_UrlIndex].url);
				return true;
			}
			SetStatusText("画像ファイル読み込み失敗");
			return false;
		}

		private void SetStatusText(string text)
		{
			statusBarPanel1.Text = text;
		}

		private void comboBox_SerchText_SelectedIndexChanged(object sender, EventArgs e)
		{
			GetNewImageStart();
		}

		/// <summary>
		/// 検索履歴に追加
		/// </summary>
		private void InsertSerchText()
		{
			// A text is added only when it differs from the newest history entry, so repeating a
			// search adds no copy, although an older duplicate further down can remain.
			if (comboBox_SerchText.Items.Count == 0 || (string)comboBox_SerchText.Items[0] != comboBox_SerchText.Text)
			{
				comboBox_SerchText.Items.Insert(0, comboBox_SerchText.Text);
			}
			// At most one item is added per call, so removing one oldest item keeps the list
			// within the drop-down size.
			if (comboBox_SerchText.Items.Count > comboBox_SerchText.MaxDropDownItems)
			{
				comboBox_SerchText.Items.RemoveAt(comboBox_SerchText.Items.Count - 1);
			}
		}

		private void SearchForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// ×ボタンで閉じられた場合は隠すだけにする
			System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(true);
			// The source of the close is judged by method names at fixed depths of the call stack.
			// A close that matches is cancelled and the form is only hidden, so the tray icon and
			// the timer keep running.
			string caller = trace.GetFrame(7).GetMethod().Name;
			if (caller == "CallWindowProc" && trace.FrameCount > 14)
			{
				if (trace.GetFrame(14).GetMethod().Name == "WmSysCommand")
				{
					e.Cancel = true;
					this.Hide();
				}
			}

			this.ShowInTaskbar = false;
			if (!e.Cancel)
			{
				SaveIniFile();
			}
		}

		private void SetTimer(int time)
		{
			// Seconds become milliseconds, so 30 gives 30000. Zero is replaced by 10 ms because
			// the timer needs a positive interval.
			time *= 1000;
			if (time == 0)
			{
				time = 10;
			}
			timer_WallChange.Interval = time;
		}

		private void notifyIcon1_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void notifyIcon1_DoubleClick(object sender, EventArgs e)
		{
			this.Show();
		}

		private void menuItem_TaskBarShow_Click(object sender, EventArgs e)
		{
			this.Show();
			this.Activate();
		}

		private void menuItem_TaskBarConfig_Click(object sender, EventArgs e)
		{
			menuItem_Config_Click(sender, e);
		}

		private void menuItem_TaskBarExit_Click(object sender, EventArgs e)
		{
			menuItem_Exit_Click(sender, e);
		}

		private void menuItem_SaveWallpaper_Click(object sender, EventArgs e)
		{
			if (!SaveWallpaper())
			{
				MessageBox.Show("画像の保存に失敗しました。", "エラー");
			}
		}

		/// <summary>
		/// 現在の壁紙を名前を付けて保存
		/// </summary>
		private bool SaveWallpaper()
		{
			try
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				dialog.Filter = "ビットマップファイル(*.bmp)|*.bmp|JPEGファイル(*.jpg,*.jpeg)|*.jpg;*.jpeg|PNGファイル(*.png)|*.png|GIFファイル(*.gif)|*.gif|TIFFファイル(*.tif,*.tiff)|*.tif;*.tiff";
				dialog.AddExtension = true;
				dialog.FilterIndex = 0;
				// Cancelling the dialog counts as success, so no error box appears.
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					Console.WriteLine("SAVEファイル名[" + dialog.FileName + "]");
					Console.WriteLine("SAVEファイルタイプ[" + dialog.FilterIndex.ToString() + "]");
					// This reads the BMP copy that WallpaperChanger writes for each wallpaper it
					// sets, so the last applied image is what gets saved. If none has been set
					// yet, the open throws and the method reports failure.
					using (Bitmap bmp = new Bitmap(Path.Combine(Application.StartupPath, "temp.bmp")))
					{
						// FilterIndex is one-based and follows the order of the filter string. Any
						// other value saves nothing but still returns true.
						switch (dialog.FilterIndex)
						{
							case 1:
								bmp.Save(dialog.FileName, ImageFormat.Bmp);
								break;
							case 2:
								bmp.Save(dialog.FileName, ImageFormat.Jpeg);
								break;
							case 3:
								bmp.Save(dialog.FileName, ImageFormat.Png);
								break;
							case 4:
								bmp.Save(dialog.FileName, ImageFormat.Gif);
								break;
							case 5:
								bmp.Save(dialog.FileName, ImageFormat.Tiff);
								break;
						}
					}
				}
			}
			catch (Exception)
			{
				Console.WriteLine("SAVE失敗");
				return false;
			}
			return true;
		}

		private void menuItem_TaskBarSaveWallpaper_Click(object sender, EventArgs e)
		{
			if (!SaveWallpaper())
			{
				MessageBox.Show("画像の保存に失敗しました。", "エラー");
			}
		}
	}
}
