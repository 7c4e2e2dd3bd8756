/*
 * Startup and plugin discovery: a folder with only the Plugin link must start with defaults, and a
 * missing plugin folder must fail with the path in its message.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace ZenleVia.Tests
{
	/// <summary>
	/// 起動 (ジョブ 1): 設定ファイルの無いフォルダで開くとプラグイン 5 個が既定値で読み込まれる
	/// </summary>
	[Collection("App")]
	public class StartTests
	{
		[Fact]
		public void StartLoadsFivePluginsWithDefaultsAndChoosesYahoo()
		{
			// The new folder has no ZenleVia.xml, so every setting comes from AppWork's defaults.
			Harness.NewWorkDir();
			using (SearchForm form = Harness.Open())
			{
				AppWork app = Harness.App(form);
				string[] names = app.m_PluginInfo.Select(p => p.ClassName).OrderBy(n => n).ToArray();
				Assert.Equal(new[] { "ZenleVia.FlickrService", "ZenleVia.GoogleService", "ZenleVia.HatenaService", "ZenleVia.PhotozouService", "ZenleVia.YahooService" }, names);
				Assert.Equal("Yahoo", app.GetWebService().Name);
				Assert.Equal(3600, app.m_WallChangeTime);
				Assert.False(app.m_ProxyUse);
				Assert.All(app.m_WebImageSearch, s => Assert.NotNull(s.OptionTabProperty));
				Assert.True(form.Visible);
			}
		}

		[Fact]
		public void FindPluginsThrowsForMissingFolder()
		{
			// The GUID makes the folder name unique, so the folder cannot exist.
			string missing = Path.Combine(Path.GetTempPath(), "no-such-plugin-dir-" + Guid.NewGuid().ToString("N"));
			ApplicationException e = Assert.Throws<ApplicationException>(() => PluginInfo.FindPlugins(missing));
			Assert.Contains(missing, e.Message);
		}
	}
}
