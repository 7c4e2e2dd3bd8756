/*
 * The main window is driven through clicks and menu commands against the local server, and each
 * test then reads AppWork's public fields and the form's private controls. The server data these
 * tests rely on: "flower" has more than 100 hits served 50 per page, "tiger" has 5 hits whose
 * first image answers 404, and "nothing" has none. m_WallIndex is the absolute position of the
 * current wallpaper, m_StartIndex is the position where the loaded page begins, and m_UrlIndex is
 * the index inside m_ResultList, so the wallpaper index is always page start plus list index. Each
 * test except the last two starts in a fresh folder with the proxy pointing at the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using WebImageSearch;
using Xunit;

namespace ZenleVia.Tests
{
	/// <summary>
	/// メインウィンドウ (ジョブ 2-9, 18): SearchForm を開き, Web の代役を相手にボタンとメニューで操作する
	/// </summary>
	[Collection("App")]
	public class MainWindowTests
	{
		[Fact]
		public void SearchSetsFirstImageAsWallpaperAndShowsCount()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				Harness.Search(form, "flower");
				AppWork app = Harness.App(form);
				SerchResult first = app.m_ResultList[0];
				// After a search the first image becomes the wallpaper: the label counts from 1,
				// the status bar shows its url, the written bitmap has the size the result
				// reports, and the keyword goes to the top of the history list.
				Assert.True(app.m_ResultNum > 100);
				Assert.Equal("検索結果 約 " + app.m_ResultNum + " 件中 1件目", Harness.Label(form));
				Assert.Equal(first.url, Harness.Status(form));
				Assert.Equal(new System.Drawing.Size(first.w, first.h), Harness.Wallpaper());
				Assert.Equal("flower", (string)Harness.Field<ComboBox>(form, "comboBox_SerchText").Items[0]);
			}
		}

		[Fact]
		public void SearchRulesEmptyKeywordBrokenImageAndNoHits()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				// An empty keyword leaves the count at 0 and adds nothing to the history.
				Harness.Search(form, "");
				Assert.Equal(0, app.m_ResultNum);
				Assert.Empty(Harness.Field<ComboBox>(form, "comboBox_SerchText").Items);

				// tiger の 1 件目の画像は 404: 次の画像が壁紙になる
				Harness.Search(form, "tiger");
				Assert.Equal(1, app.m_WallIndex);
				// The label shows the 1-based position, so wallpaper index 1 reads as item 2.
				Assert.Equal("検索結果 約 5 件中 2件目", Harness.Label(form));
				Assert.Equal(app.m_ResultList[1].url, Harness.Status(form));
				Assert.Equal(new System.Drawing.Size(app.m_ResultList[1].w, app.m_ResultList[1].h), Harness.Wallpaper());

				Harness.Search(form, "nothing");
				// With no hits the label drops the position part and Next is disabled.
				Assert.Equal("検索結果 0件", Harness.Label(form));
				Assert.False(Harness.Field<Button>(form, "button_Next").Enabled);
			}
		}

		[Fact]
		public void NextFetchesNextPageAndWrapsPastLast()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				Harness.Search(form, "flower");
				IWebImageSearch yahoo = app.GetWebService();
				// Next is clicked until the page start leaves 0, which happens when stepping past
				// item 49 loads the second page of 50.
				while (app.m_StartIndex == 0)
				{
					Harness.Click(form, "button_Next", 1);
				}
				Assert.Equal(50, app.m_StartIndex);
				// The plugin's own start index is moved in step with the application's.
				Assert.Equal(50, yahoo.GetSerchStartIndex());
				Assert.Equal(app.m_StartIndex + app.m_UrlIndex, app.m_WallIndex);
				Assert.Equal(app.m_ResultList[app.m_UrlIndex].url, Harness.Status(form));

				// tiger は 5 件 (1 件目は 404): 5 件目の次は先頭に戻り, 読めない 1 件目を飛ばす
				Harness.Search(form, "tiger");
				// Starting at index 1, three clicks move through 2 and 3 to 4.
				Harness.Click(form, "button_Next", 3);
				Assert.Equal(4, app.m_WallIndex);
				// From the last item, Next wraps to 0, whose image fails, so it moves on to 1.
				Harness.Click(form, "button_Next", 1);
				Assert.Equal(1, app.m_WallIndex);
				Assert.Equal("検索結果 約 5 件中 2件目", Harness.Label(form));
			}
		}

		[Fact]
		public void PreviousBeforeFirstWrapsToLastPage()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				Harness.Search(form, "flower");
				Harness.Click(form, "button_Before", 1);
				// Going back from the first item wraps to the last hit and loads the page that
				// ends there, e.g. with 1234 hits the wallpaper index is 1233, the page starts at
				// 1184, and the list index is 49.
				Assert.Equal(app.m_ResultNum - 1, app.m_WallIndex);
				Assert.Equal(app.m_ResultNum - 50, app.m_StartIndex);
				Assert.Equal(49, app.m_UrlIndex);
				Assert.Equal(app.m_ResultList[49].url, Harness.Status(form));
				Assert.Equal("検索結果 約 " + app.m_ResultNum + " 件中 " + app.m_ResultNum + "件目", Harness.Label(form));

				// さらに戻ってページの区切りを越え, 1 ページ分より手前から始まるページの前へ: 開始位置は 0
				while (app.m_StartIndex > 0 && app.m_WallIndex >= app.m_StartIndex)
				{
					Harness.Click(form, "button_Before", 1);
				}
				Assert.Equal(0, app.m_StartIndex);
				// Once the page starts at 0, the list index equals the absolute index.
				Assert.Equal(app.m_WallIndex, app.m_UrlIndex);
				Assert.Equal(app.m_ResultList[app.m_UrlIndex].url, Harness.Status(form));

				// 1 ページに収まる場合: tiger の 2 件目から戻ると 1 件目は 404, その前 (最後) へ
				Harness.Search(form, "tiger");
				// From index 1, going back reaches the failing 0, which is skipped, so it wraps to
				// 4; all five hits fit on one page, so the page start stays 0.
				Harness.Click(form, "button_Before", 1);
				Assert.Equal(4, app.m_WallIndex);
				Assert.Equal(0, app.m_StartIndex);
			}
		}

		[Fact]
		public void TimerChangesWallpaperByItself()
		{
			// A change time of 1 with automatic change on; the interval assertion below shows the
			// time is kept in seconds and multiplied by 1000.
			using (SearchForm form = Harness.StartApp(a => { a.m_AutoChange = true; a.m_WallChangeTime = 1; }))
			{
				AppWork app = Harness.App(form);
				Harness.Search(form, "tiger");
				Assert.Equal(1, app.m_WallIndex);
				Stopwatch watch = Stopwatch.StartNew();
				// The WinForms timer fires only while messages are pumped, so the loop pumps them
				// for up to 5 seconds until the wallpaper moves on from index 1.
				while (app.m_WallIndex == 1 && watch.ElapsedMilliseconds < 5000)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Assert.Equal(2, app.m_WallIndex);
				Assert.Equal(1000, Harness.Field<Timer>(form, "timer_WallChange").Interval);
			}
		}

		[Fact]
		public void ExitSavesSettingsAndNextStartRestoresThem()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				app.m_WallChangeTime = 125;
				app.m_WallLocate = AppWork.WallpaperLocation.Stretch;
				// The option page control is changed and then copied into the plugin, since only
				// the copy is saved.
				Harness.Option<CheckBox>(app.GetWebService(), "checkBox_adult_ok").Checked = true;
				app.GetWebService().SetPluginOption_FromDialog();
				Harness.Search(form, "tiger");
				form.DesktopLocation = new System.Drawing.Point(120, 130);
				// Exit saves ZenleVia.xml and the chosen plugin's own file into the current
				// folder, which is still the work folder from StartApp.
				Harness.Field<MenuItem>(form, "menuItem_Exit").PerformClick();
			}
			Assert.True(File.Exists("ZenleVia.xml") && File.Exists("ZenleVia.YahooService.xml"));
			// Open does not make a new folder, so the second window reads the files the first one
			// just wrote.
			using (SearchForm form = Harness.Open())
			{
				AppWork app = Harness.App(form);
				Assert.Equal(125, app.m_WallChangeTime);
				Assert.Equal(AppWork.WallpaperLocation.Stretch, app.m_WallLocate);
				Assert.True(app.m_ProxyUse);
				// The server is still running, so Port returns the same port that was saved.
				Assert.Equal(Harness.Port, app.m_ProxyPort);
				Assert.Equal("Yahoo", app.GetWebService().Name);
				Assert.True(Harness.Option<CheckBox>(app.GetWebService(), "checkBox_adult_ok").Checked);
				Assert.Equal(120, app.m_SerchWindowX);
				Assert.Equal(130, app.m_SerchWindowY);
				// 前回のキーワードで検索し直している
				Assert.Equal("tiger", Harness.Field<ComboBox>(form, "comboBox_SerchText").Text);
				Assert.Equal(5, app.m_ResultNum);
				Assert.Equal(1, app.m_WallIndex);
			}
		}

		[Fact]
		public void TrayMenuShowsHiddenWindow()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				form.Hide();
				Harness.Field<MenuItem>(form, "menuItem_TaskBarShow").PerformClick();
				Assert.True(form.Visible);
			}
		}

		[Fact]
		public void ProxySettingRoutesRequestsOrGoesDirect()
		{
			// No window is needed: SetProxy changes WebRequest.DefaultWebProxy for the whole
			// process, and Harness.Plugin and StartApp set it again before later tests use the
			// server.
			Uri service = new Uri("http://api.search.yahoo.co.jp/ImageSearchService/V1/imageSearch");
			AppWork app = new AppWork();
			app.SetProxy(true, "127.0.0.1", 8123);
			Assert.Equal(new Uri("http://127.0.0.1:8123/"), WebRequest.DefaultWebProxy.GetProxy(service));
			app.SetProxy(false, "127.0.0.1", 8123);
			Assert.True(WebRequest.DefaultWebProxy.IsBypassed(service));
		}

		[Fact]
		public void SetWallpaperFromLocalFileAndRemoveIt()
		{
			// The work folder only gives the test somewhere to write an image of 33x21.
			string file = Path.Combine(Harness.NewWorkDir(), "local.png");
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(33, 21))
			{
				bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
			}
			WallpaperChanger.SetWallpaper(file, AppWork.WallpaperLocation.Fill);
			// With Fill, the bitmap written as temp.bmp keeps the source's 33x21 size.
			Assert.Equal(new System.Drawing.Size(33, 21), Harness.Wallpaper());
			WallpaperChanger.RemoveWallpaper();
		}
	}
}
