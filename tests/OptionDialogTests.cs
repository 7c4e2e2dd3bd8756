/*
 * The settings dialog is opened from the menu through Harness.WithDialog, whose callback must
 * press OK or Cancel to end the modal loop. Each test then checks what that choice left behind in
 * AppWork, in the chosen plugin and in the XML files in the work folder. OK copies the dialog
 * values back, saves both files and searches again. Cancel leaves settings, timer, plugin choice
 * and files unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZenleVia.Tests
{
	/// <summary>
	/// 設定ダイアログ (ジョブ 10, 11): メニューの 設定 から開き, 決定かキャンセルで閉じる
	/// </summary>
	[Collection("App")]
	public class OptionDialogTests
	{
		[Fact]
		public void EveryPluginPageIsUsableAndSwitchesWithTheList()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				List<string> seen = new List<string>();
				// Problems are collected as text instead of asserted inside the dialog, so one run
				// reports every page; the callback ends with Cancel so the dialog closes.
				System.Action<Form_Option> walk = dialog =>
				{
					ComboBox engines = Harness.Field<ComboBox>(dialog, "comboBox_EngineSelect");
					TabPage holder = Harness.Field<TabPage>(dialog, "tabPage_Option");
					for (int i = 0; i < engines.Items.Count; i++)
					{
						// Selecting item i should show only the page of m_WebImageSearch[i] and
						// leave every page enabled, which requires the list order to match the
						// array order.
						engines.SelectedIndex = i;
						foreach (var service in app.m_WebImageSearch)
						{
							Form page = service.OptionTabProperty;
							if (page.Visible != (service == app.m_WebImageSearch[i]) || !page.Enabled)
							{
								seen.Add(service.Name + " visible=" + page.Visible + " enabled=" + page.Enabled + " at " + i);
							}
							// 選んだページは検索タブに収まり, 一番下のコントロールまで見える
							if (page.Visible && !holder.ClientRectangle.Contains(page.Bounds))
							{
								seen.Add(service.Name + " " + page.Bounds + " outside " + holder.ClientRectangle);
							}
						}
					}
					CheckBox proxy = Harness.Field<CheckBox>(dialog, "checkBox_ProxyUse");
					// Turning the proxy off should disable the port box at once, before OK.
					proxy.Checked = false;
					if (Harness.Field<TextBox>(dialog, "textBox_ProxyPort").Enabled)
					{
						seen.Add("port box stays enabled");
					}
					Harness.Field<Button>(dialog, "button_Cancel").PerformClick();
				};
				Harness.WithDialog(form, walk);
				// 開き直してもページは拡大し直されず, 検索タブに収まったまま
				Harness.WithDialog(form, walk);
				Assert.Empty(seen);
			}
		}

		[Fact]
		public void OkWritesSettingsBackSavesAndSearchesAgain()
		{
			using (SearchForm form = Harness.StartApp(null))
			{
				AppWork app = Harness.App(form);
				Harness.Search(form, "tiger river");
				// The count for two words under the plugin's default keyword option, kept for
				// comparison after the option changes.
				int and = app.m_ResultNum;
				Harness.WithDialog(form, dialog =>
				{
					// 2 minutes and 5 seconds are stored as 125 seconds.
					Harness.Field<NumericUpDown>(dialog, "ChangeTimeM").Value = 2;
					Harness.Field<NumericUpDown>(dialog, "ChangeTimeS").Value = 5;
					Harness.Field<ComboBox>(dialog, "comboBox_WallLocate").SelectedIndex = 2;
					// A non-numeric port is rejected, and the earlier port stays in place.
					Harness.Field<TextBox>(dialog, "textBox_ProxyPort").Text = "abc";
					// Item 0 of the keyword option is the one saved as KEY_OR, which matches
					// either word.
					Harness.Option<ComboBox>(app.GetWebService(), "comboBox_KeyOption").SelectedIndex = 0;
					Harness.Field<Button>(dialog, "button_ok").PerformClick();
				});
				Assert.Equal(125, app.m_WallChangeTime);
				Assert.Equal(AppWork.WallpaperLocation.Stretch, app.m_WallLocate);
				Assert.Equal(Harness.Port, app.m_ProxyPort);
				// or 検索に変わり, 決定の後の検索で件数が増える
				Assert.True(app.m_ResultNum > and);
				Assert.Contains("<m_WallChangeTime>125</m_WallChangeTime>", File.ReadAllText("ZenleVia.xml"));
				Assert.Contains("KEY_OR", File.ReadAllText("ZenleVia.YahooService.xml"));

				Harness.WithDialog(form, dialog =>
				{
					// An empty port box also keeps the earlier port.
					Harness.Field<TextBox>(dialog, "textBox_ProxyPort").Text = "";
					Harness.Field<Button>(dialog, "button_ok").PerformClick();
				});
				Assert.Equal(Harness.Port, app.m_ProxyPort);
			}
		}

		[Fact]
		public void CancelChangesNothing()
		{
			// The saved keyword makes startup search at once, and automatic change starts the
			// timer.
			using (SearchForm form = Harness.StartApp(a => { a.m_AutoChange = true; a.m_SerchText = "tiger"; }))
			{
				AppWork app = Harness.App(form);
				int engine = app.m_SelectEngineIndex;
				// Snapshot of the file as StartApp wrote it, compared character for character
				// after Cancel.
				string saved = File.ReadAllText("ZenleVia.xml");
				Harness.WithDialog(form, dialog =>
				{
					Harness.Field<NumericUpDown>(dialog, "ChangeTimeM").Value = 7;
					Harness.Field<ComboBox>(dialog, "comboBox_WallLocate").SelectedIndex = 1;
					Harness.Field<CheckBox>(dialog, "checkBox_ProxyUse").Checked = false;
					Harness.Option<CheckBox>(app.GetWebService(), "checkBox_adult_ok").Checked = true;
					// Picks the next plugin; the modulo wraps the last one to 0.
					Harness.Field<ComboBox>(dialog, "comboBox_EngineSelect").SelectedIndex = (engine + 1) % app.m_WebImageSearch.Length;
					Harness.Field<Button>(dialog, "button_Cancel").PerformClick();
				});
				// 使うプラグインも元のまま, 自動変更のタイマーも動き続ける
				Assert.Equal(engine, app.m_SelectEngineIndex);
				Assert.True(Harness.Field<Timer>(form, "timer_WallChange").Enabled);
				// These are the values StartApp saved, not the 7 minutes and location chosen in
				// the dialog.
				Assert.Equal(3600, app.m_WallChangeTime);
				Assert.Equal(AppWork.WallpaperLocation.Center, app.m_WallLocate);
				Assert.True(app.m_ProxyUse);
				Assert.Equal(saved, File.ReadAllText("ZenleVia.xml"));
				// Cancel saves nothing, so the plugin's own settings file is never created.
				Assert.False(File.Exists("ZenleVia.YahooService.xml"));
			}
		}
	}
}
