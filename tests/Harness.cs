/*
 * Every test in the App collection shares one local web server process, one process-wide proxy
 * setting and the current folder, and these helpers set up all three. Reading Port is the only
 * thing that starts the server, and both StartApp and Plugin point the proxy at it before any
 * request is made. NewWorkDir switches the current folder, so settings files written with relative
 * names by SearchForm, AppWork and the plugins land in that fresh folder. The form helpers reach
 * private controls by field name through Field, and WithDialog uses a UI timer to act inside the
 * modal settings dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using WebImageSearch;

namespace ZenleVia.Tests
{
	/// <summary>
	/// WinForms とカレントフォルダ, プロキシはプロセス全体で共有するので, テストはすべてこの
	/// コレクションで順に走らせ, 最後に Web の代役を止める
	/// </summary>
	[Xunit.CollectionDefinition("App")]
	public class AppCollection : Xunit.ICollectionFixture<AppCollection.Stub>
	{
		/// <summary>
		/// xUnit creates one instance for the whole collection and disposes it after the
		/// collection's last test, so the server is stopped only once.
		/// </summary>
		public class Stub : IDisposable
		{
			public void Dispose()
			{
				Harness.StopStub();
			}
		}
	}

	/// <summary>
	/// テストの共通部品: Web の代役 (stubs/webstub.py) を空いているポートで起動し,
	/// 作業フォルダを用意し, プログラムと同じ手順でプラグインとメインウィンドウを立ち上げる。
	/// </summary>
	public static class Harness
	{
		/// <summary>
		/// Computed once, when the type is first used, by walking up from the test binary folder;
		/// if no ancestor holds a stubs folder, dir eventually becomes null and the lookup throws.
		/// </summary>
		public static readonly string Root = FindRoot();
		/// <summary>
		/// Every work folder made by NewWorkDir gets a Plugin link to this folder.
		/// </summary>
		public static readonly string PluginDir = Path.Combine(Root, "out", "Plugin");
		private static int s_Port;
		/// <summary>
		/// Null means no server is running; s_Port is meaningful only while this is set.
		/// </summary>
		private static Process s_Stub;

		private static string FindRoot()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
			{
				dir = dir.Parent;
			}
			return dir.FullName;
		}

		public static int Port
		{
			get
			{
				if (s_Stub == null)
				{
					// The port is chosen before launch and passed to the script as its only
					// argument.
					s_Port = FreePort();
					ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "webstub.py") + "\" " + s_Port);
					info.UseShellExecute = false;
					info.RedirectStandardOutput = true;
					info.RedirectStandardError = true;
					s_Stub = Process.Start(info);
					// Standard error is redirected, so it is read asynchronously and discarded;
					// otherwise a full pipe could stall the child process.
					s_Stub.ErrorDataReceived += (s, e) => { };
					s_Stub.BeginErrorReadLine();
					// This blocks until the first line arrives, so the server is accepting
					// connections before any caller uses the port.
					s_Stub.StandardOutput.ReadLine();	// "listening" の行を待つ
				}
				return s_Port;
			}
		}

		/// <summary>
		/// いま誰も待ち受けていないループバックのポート
		/// </summary>
		public static int FreePort()
		{
			// Port 0 makes the system pick an unused port; the listener is stopped right away,
			// leaving the port free but unbound, for the server or as a dead proxy target.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public static void StopStub()
		{
			if (s_Stub != null)
			{
				s_Stub.Kill();
				// Clearing the field lets a later read of Port start a new server.
				s_Stub = null;
			}
		}

		/// <summary>
		/// 新しい作業フォルダ (Plugin は out/Plugin を指す) をカレントにする
		/// </summary>
		public static string NewWorkDir()
		{
			// The "N" format gives 32 hex digits without dashes, so every call gets its own
			// folder.
			string dir = Path.Combine(Path.GetTempPath(), "zenlevia-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			// The program looks for plugins in a relative Plugin folder, so a symbolic link to
			// out/Plugin is made; WaitForExit ensures the link exists before the folder becomes
			// current.
			Process.Start("ln", "-s \"" + PluginDir + "\" \"" + Path.Combine(dir, "Plugin") + "\"").WaitForExit();
			Environment.CurrentDirectory = dir;
			return dir;
		}

		/// <summary>
		/// プラグインを起動時と同じ FindPlugins と LoadIniFile で読み込み, プロキシを代役に向ける
		/// </summary>
		public static PluginInfo Plugin(string className)
		{
			// The proxy is process-wide, so a throwaway AppWork is enough; reading Port here also
			// starts the server if needed.
			new AppWork().SetProxy(true, "127.0.0.1", Port);
			foreach (PluginInfo info in PluginInfo.FindPlugins(PluginDir))
			{
				if (info.ClassName == "ZenleVia." + className)
				{
					// Settings are read from the current folder, so a file saved earlier in the
					// same work folder changes what the returned plugin starts with.
					info.LoadIniFile();
					return info;
				}
			}
			throw new InvalidOperationException(className + " がありません");
		}

		/// <summary>
		/// Borrows the result buffer of a fresh AppWork, sets the start index before searching, and
		/// trims the buffer to the count that GetImageList reports, e.g. 20 filled entries give a
		/// 20-element array.
		/// </summary>
		public static SerchResult[] Search(IWebImageSearch service, string text, int start)
		{
			SerchResult[] list = new AppWork().m_ResultList;
			service.SetSerchStartIndex(start);
			int count = service.GetImageList(text, list);
			Array.Resize(ref list, count);
			return list;
		}

		/// <summary>
		/// オプションページ上のコントロールを名前で探す
		/// </summary>
		public static T Option<T>(IWebImageSearch service, string name) where T : Control
		{
			// The search includes nested controls; if no control has the name, indexing [0]
			// throws.
			return (T)service.OptionTabProperty.Controls.Find(name, true)[0];
		}

		public static T Field<T>(object owner, string name)
		{
			// Public and non-public instance fields are both searched, but private fields declared
			// on a base class are not found; an unknown name makes GetValue fail.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		/// <summary>
		/// 新しい作業フォルダに ZenleVia.xml (プロキシは代役) を置き, メインウィンドウを開く
		/// </summary>
		public static SearchForm StartApp(Action<AppWork> settings)
		{
			// The folder must be current before the settings file is written, because SAVE_FILE is
			// used as a relative name here and by SearchForm.
			NewWorkDir();
			AppWork app = new AppWork();
			app.SetProxy(true, "127.0.0.1", Port);
			if (settings != null)
			{
				// The callback runs after the proxy is set, so it can change any setting, proxy
				// included, before saving.
				settings(app);
			}
			// The stream is closed before Open so that SearchForm can read the complete file.
			using (FileStream fs = new FileStream(SearchForm.SAVE_FILE, FileMode.Create))
			{
				new XmlSerializer(typeof(AppWork)).Serialize(fs, app);
			}
			return Open();
		}

		/// <summary>
		/// カレントフォルダの設定でメインウィンドウを開く
		/// </summary>
		public static SearchForm Open()
		{
			SearchForm form = new SearchForm();
			form.Show();
			// Handles messages queued by Show, so startup work runs before the test inspects the
			// form.
			Application.DoEvents();
			return form;
		}

		public static AppWork App(SearchForm form)
		{
			return Field<AppWork>(form, "App");
		}

		public static void Search(SearchForm form, string text)
		{
			Field<ComboBox>(form, "comboBox_SerchText").Text = text;
			Field<Button>(form, "button_Serch").PerformClick();
		}

		public static void Click(SearchForm form, string button, int times)
		{
			for (int i = 0; i < times; i++)
			{
				// Each click completes synchronously before the next; zero times does nothing.
				Field<Button>(form, button).PerformClick();
			}
		}

		public static string Label(SearchForm form)
		{
			return Field<Label>(form, "label_Result").Text;
		}

		public static string Status(SearchForm form)
		{
			return Field<StatusBarPanel>(form, "statusBarPanel1").Text;
		}

		/// <summary>
		/// 壁紙として書き出された temp.bmp の大きさ
		/// </summary>
		public static System.Drawing.Size Wallpaper()
		{
			// The file is read from the application folder, not the work folder; disposing the
			// bitmap releases the file so the program can write it again.
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(Path.Combine(Application.StartupPath, "temp.bmp")))
			{
				return bmp.Size;
			}
		}

		/// <summary>
		/// メニューから設定ダイアログを開き, 表示されたら act を実行する (act が決定かキャンセルを押す)
		/// </summary>
		public static void WithDialog(SearchForm form, Action<Form_Option> act)
		{
			Exception error = null;
			// A WinForms timer ticks on the UI thread, and PerformClick on the menu only returns
			// after the modal dialog closes, so the ticks come through the dialog's own message
			// loop.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += (s, e) =>
			{
				foreach (Form open in Application.OpenForms)
				{
					Form_Option dialog = open as Form_Option;
					if (dialog != null && dialog.Visible)
					{
						// Stopped first, so act runs only once even if it pumps messages.
						timer.Stop();
						try
						{
							act(dialog);
						}
						catch (Exception ex)
						{
							error = ex;
							// Setting DialogResult closes the modal dialog, so a failing act
							// cannot leave the test blocked on it.
							dialog.DialogResult = DialogResult.Cancel;
						}
						return;
					}
				}
			};
			timer.Start();
			Field<MenuItem>(form, "menuItem_Config").PerformClick();
			// By now the dialog has closed, and any failure captured inside it is rethrown here on
			// the test thread.
			timer.Dispose();
			if (error != null)
			{
				throw new Exception("ダイアログ内で失敗", error);
			}
		}
	}
}
