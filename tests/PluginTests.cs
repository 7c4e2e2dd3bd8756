/*
 * The plugins loaded from out/Plugin are exercised directly, without the main window:
 * Harness.Plugin loads a plugin and sets the proxy, and Harness.Search fills one page of results
 * from the local server. Several tests fetch the server's raw XML with Get through the same proxy
 * and compare it with what the plugin reported. Settings changed on an option page reach the
 * plugin only through SetPluginOption_FromDialog, and reach the page again only through
 * SetDialogOption_FromPligin. The constructor gives every test its own work folder, so plugin
 * settings files saved by one test are not read by another.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using WebImageSearch;
using Xunit;

namespace ZenleVia.Tests
{
	/// <summary>
	/// 検索プラグイン (ジョブ 12-17): out/Plugin から読み込んだ本物のクラスで, Web の代役を相手に検索する
	/// </summary>
	[Collection("App")]
	public class PluginTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so this runs before every test.
		/// </summary>
		public PluginTests()
		{
			Harness.NewWorkDir();
		}

		[Theory]
		[InlineData("FlickrService", "flower", 50)]
		[InlineData("GoogleService", "flower", 20)]
		[InlineData("HatenaService", "桜", 50)]
		[InlineData("PhotozouService", "flower", 1000)]
		[InlineData("YahooService", "flower", 50)]
		public void SearchFillsOnePageOfImages(string plugin, string keyword, int pageSize)
		{
			IWebImageSearch service = Harness.Plugin(plugin).PluginInstance;
			SerchResult[] results = Harness.Search(service, keyword, 0);
			Assert.True(service.GetResultNum() > 0);
			// A page holds the plugin's maximum or all hits, whichever is smaller, and
			// GetResultMax must report that page size.
			Assert.Equal(Math.Min(pageSize, service.GetResultNum()), results.Length);
			Assert.Equal(pageSize, service.GetResultMax());
			Assert.All(results, r => Assert.True(r.IsEnable() && r.title.Length > 0));
		}

		[Fact]
		public void OptionPageSettingChangesWhatSearchReturns()
		{
			// Each case names a plugin, an option combo box and the item that narrows the results.
			var cases = new[] {
				Tuple.Create("FlickrService", "comboBox_CopyrightType", 1),
				Tuple.Create("GoogleService", "comboBox_ColorOption", 2),
				Tuple.Create("PhotozouService", "comboBox_CopyrightType", 1),
				Tuple.Create("YahooService", "comboBox_FormatOption", 2),
			};
			foreach (var c in cases)
			{
				IWebImageSearch service = Harness.Plugin(c.Item1).PluginInstance;
				Harness.Search(service, "flower", 0);
				int all = service.GetResultNum();
				Harness.Option<ComboBox>(service, c.Item2).SelectedIndex = c.Item3;
				Harness.Search(service, "flower", 0);
				// Changing the control alone must not affect searches until
				// SetPluginOption_FromDialog copies it.
				Assert.True(service.GetResultNum() == all, c.Item1 + ": 設定を写すまでは変わらない");
				service.SetPluginOption_FromDialog();
				Harness.Search(service, "flower", 0);
				// After the copy the count must be smaller than before but still above zero.
				Assert.True(service.GetResultNum() > 0 && service.GetResultNum() < all, c.Item1);
			}
		}

		[Fact]
		public void FlickrTagSearchMatchesAnyTagWhileTextNeedsEveryWord()
		{
			IWebImageSearch flickr = Harness.Plugin("FlickrService").PluginInstance;
			Harness.Search(flickr, "tiger macro", 0);
			// In text mode every word must match, so "tiger macro" finds no more than "tiger"
			// alone.
			int text = flickr.GetResultNum();
			Harness.Option<RadioButton>(flickr, "radioButton_TargetTags").Checked = true;
			flickr.SetPluginOption_FromDialog();
			Harness.Search(flickr, "tiger", 0);
			int tiger = flickr.GetResultNum();
			Harness.Search(flickr, "tiger macro", 0);
			// In tag mode any tag matches, so the two words find strictly more than "tiger" alone.
			Assert.True(text <= tiger && tiger < flickr.GetResultNum());
		}

		[Fact]
		public void FlickrTakesOriginalSizeElseLastListed()
		{
			IWebImageSearch flickr = Harness.Plugin("FlickrService").PluginInstance;
			SerchResult[] results = Harness.Search(flickr, "flower", 0);
			// The raw search uses the same paging and sort that the plugin is expected to send for
			// start 0.
			XmlNodeList photos = Get(FlickrService("flickr.photos.search&per_page=50&page=1&sort=date-posted-desc&text=flower")).SelectNodes("//photo");
			Assert.Equal(photos.Count, results.Length);
			int original = 0, last = 0, originalNotLast = 0;
			for (int i = 0; i < results.Length; i++)
			{
				XmlNodeList sizes = Get(FlickrService("flickr.photos.getSizes&photo_id=" + photos[i].Attributes["id"].Value)).SelectNodes("//size");
				// Expected size: the one labelled Original if any, otherwise the last one listed.
				XmlElement expected = (XmlElement)(sizes.Cast<XmlElement>().FirstOrDefault(s => s.GetAttribute("label") == "Original") ?? sizes[sizes.Count - 1]);
				if (expected.GetAttribute("label") != "Original")
				{
					last++;
				}
				else if (expected != sizes[sizes.Count - 1])
				{
					originalNotLast++;
				}
				else
				{
					original++;
				}
				Assert.Equal(expected.GetAttribute("source"), results[i].url);
				// Width and height are joined as "WxH" so one assertion compares both.
				Assert.Equal(expected.GetAttribute("width") + "x" + expected.GetAttribute("height"), results[i].w + "x" + results[i].h);
			}
			// The server data must cover all three cases: no Original, Original not last, and
			// Original last.
			Assert.True(original > 0 && last > 0 && originalNotLast > 0);
		}

		[Fact]
		public void SizeFilterBlanksSmallerImagesInGoogleAndYahoo()
		{
			foreach (string plugin in new[] { "GoogleService", "YahooService" })
			{
				IWebImageSearch service = Harness.Plugin(plugin).PluginInstance;
				// Minimum size 640x480, copied into the plugin before searching.
				Harness.Option<CheckBox>(service, "checkBox_SerchSize").Checked = true;
				Harness.Option<TextBox>(service, "textBox_SerchSizeW").Text = "640";
				Harness.Option<TextBox>(service, "textBox_SerchSizeH").Text = "480";
				service.SetPluginOption_FromDialog();
				SerchResult[] results = Harness.Search(service, "flower", 0);
				// Smaller images are not removed: the page stays full length and only IsEnable
				// marks them, and each page must contain both kinds.
				Assert.Equal(service.GetResultMax(), results.Length);
				Assert.All(results, r => Assert.Equal(r.w >= 640 && r.h >= 480, r.IsEnable()));
				Assert.Contains(results, r => r.IsEnable());
				Assert.Contains(results, r => !r.IsEnable());
			}
		}

		[Fact]
		public void YahooIgnoresThumbnailValues()
		{
			IWebImageSearch yahoo = Harness.Plugin("YahooService").PluginInstance;
			SerchResult[] results = Harness.Search(yahoo, "flower", 0);
			// The raw query uses the plugin's default option values and a 1-based start of 1 for
			// plugin start 0.
			XmlNodeList full = Get("http://api.search.yahoo.co.jp/ImageSearchService/V1/imageSearch?query=flower&type=all&format=any&coloration=any&adult_ok=0&results=50&start=1").GetElementsByTagName("Result");
			Assert.Equal(full.Count, results.Length);
			for (int i = 0; i < results.Length; i++)
			{
				XmlElement result = (XmlElement)full[i];
				Assert.Equal(result["Url"].InnerText, results[i].url);
				Assert.Equal(result["Width"].InnerText + "x" + result["Height"].InnerText, results[i].w + "x" + results[i].h);
				// The url taken is the full image, never the thumbnail.
				Assert.NotEqual(result["Thumbnail"]["Url"].InnerText, results[i].url);
			}
		}

		[Fact]
		public void HatenaCountComesFromTagOrKeywordHeading()
		{
			IWebImageSearch hatena = Harness.Plugin("HatenaService").PluginInstance;
			// macro はタグにだけあり, 題名には無い: キーワードの見出しが無ければ 0 件
			SerchResult[] items = Harness.Search(hatena, "macro", 0);
			Assert.Equal(0, hatena.GetResultNum());
			// The list is filled from the tag matches, but the count is read from the keyword
			// heading, so they can differ.
			Assert.NotEmpty(items);
			Harness.Option<RadioButton>(hatena, "radioButton_TargetTags").Checked = true;
			hatena.SetPluginOption_FromDialog();
			items = Harness.Search(hatena, "macro", 0);
			// In tag mode the count comes from the tag heading and exceeds one page of 50.
			Assert.True(hatena.GetResultNum() > items.Length && items.Length == 50);
			// 検索ページが取れない (つながらない) ときは例外にならず 0 件
			new AppWork().SetProxy(true, "127.0.0.1", Harness.FreePort());
			Assert.Empty(Harness.Search(hatena, "macro", 0));
			Assert.Equal(0, hatena.GetResultNum());
			// The proxy is restored before the next search and for later tests.
			new AppWork().SetProxy(true, "127.0.0.1", Harness.Port);
			Assert.Empty(Harness.Search(hatena, "nothing", 0));
			Assert.Equal(0, hatena.GetResultNum());
		}

		[Fact]
		public void SearchStartIndexPagesEachPlugin()
		{
			foreach (string plugin in new[] { "GoogleService", "HatenaService", "PhotozouService", "YahooService" })
			{
				IWebImageSearch service = Harness.Plugin(plugin).PluginInstance;
				SerchResult[] first = Harness.Search(service, "flower", 0);
				SerchResult[] shifted = Harness.Search(service, "flower", 10);
				// Start 10 shifts the list by ten places, so the first page must hold at least 20
				// results.
				Assert.True(first[10].url == shifted[0].url && first[19].url == shifted[9].url, plugin);
			}
			// flickr はページ単位: 開始位置 50 と 75 はどちらも 2 ページ目
			IWebImageSearch flickr = Harness.Plugin("FlickrService").PluginInstance;
			string[] page1 = Harness.Search(flickr, "flower", 0).Select(r => r.url).ToArray();
			string[] page2 = Harness.Search(flickr, "flower", 50).Select(r => r.url).ToArray();
			Assert.Equal(page2, Harness.Search(flickr, "flower", 75).Select(r => r.url).ToArray());
			// Neither page shares a url with the other.
			Assert.Empty(page1.Intersect(page2));
		}

		[Fact]
		public void PluginSettingsSurviveSaveAndLoad()
		{
			// Each case names a plugin and a check box or radio button that is off by default.
			var cases = new[] {
				Tuple.Create("FlickrService", "radioButton_TargetTags"),
				Tuple.Create("HatenaService", "radioButton_TargetTags"),
				Tuple.Create("PhotozouService", "radioButton_OederTypeFavorite"),
				Tuple.Create("YahooService", "checkBox_adult_ok"),
				Tuple.Create("GoogleService", "checkBox_adult_ok"),
			};
			// 壊れた設定ファイルは既定値で読み, 閉じてあるので上書き保存できる
			File.WriteAllText("ZenleVia.YahooService.xml", "<broken");
			foreach (var c in cases)
			{
				// Set, copy into the plugin, then save to ZenleVia.<plugin>.xml in the work
				// folder; Yahoo's save overwrites the broken file.
				PluginInfo saved = Harness.Plugin(c.Item1);
				SetChecked(saved.PluginInstance, c.Item2);
				saved.PluginInstance.SetPluginOption_FromDialog();
				saved.SaveIniFile();
				Assert.True(File.Exists("ZenleVia." + c.Item1 + ".xml"));

				IWebImageSearch loaded = Harness.Plugin(c.Item1).PluginInstance;
				// The newly loaded instance has its settings from the file, but its option page
				// still shows defaults until SetDialogOption_FromPligin copies them back.
				Assert.False(IsChecked(loaded, c.Item2));
				loaded.SetDialogOption_FromPligin();
				Assert.True(IsChecked(loaded, c.Item2), c.Item1);
			}
		}

		private static void SetChecked(IWebImageSearch service, string name)
		{
			Control control = Harness.Option<Control>(service, name);
			// Only RadioButton and CheckBox are handled; any other control type fails the cast.
			if (control is RadioButton) ((RadioButton)control).Checked = true; else ((CheckBox)control).Checked = true;
		}

		private static bool IsChecked(IWebImageSearch service, string name)
		{
			Control control = Harness.Option<Control>(service, name);
			return control is RadioButton ? ((RadioButton)control).Checked : ((CheckBox)control).Checked;
		}

		private static string FlickrService(string method)
		{
			// The method name and its parameters are appended after the fixed key and method
			// prefix.
			return "http://www.flickr.com/services/rest/?api_key=test&method=" + method;
		}

		/// <summary>
		/// サービスの答えをそのまま (プロキシ経由で) 読む
		/// </summary>
		private static XmlDocument Get(string url)
		{
			XmlDocument doc = new XmlDocument();
			// WebClient uses the default proxy, which Harness.Plugin has pointed at the local
			// server.
			using (Stream stream = new WebClient().OpenRead(url))
			{
				doc.Load(stream);
			}
			return doc;
		}
	}
}
