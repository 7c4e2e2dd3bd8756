/*
 * A settings dialog that copies values from a shared AppWork into its controls, lets the user
 * change them, and writes them back only when OK is pressed. The constructor hides every plugin's
 * option panel and shows the selected one. Load then moves all of these panels onto the search
 * tab. The engine combo box swaps which panel is visible and tracks the choice in
 * m_SelectEngineIndex. The OK handler stores that index and the other fields in AppWork, applies
 * the proxy, and has the active plugin read its panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenleVia
{
	/// <summary>
	/// Form_Option の概要の説明です。
	/// </summary>
	public class Form_Option : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox comboBox_WallLocate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown ChangeTimeM;
		private System.Windows.Forms.NumericUpDown ChangeTimeS;
		private System.Windows.Forms.Button button_ok;

		/// <summary>
		/// The same AppWork object is read in the constructor and written in button_ok_Click, so
		/// changes reach the caller without any return value.
		/// </summary>
		private AppWork m_App;
		private int m_SelectEngineIndex;	// ダイアログで選んでいるプラグイン (決定で AppWork へ書き戻す)
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button button_Cancel;
		private System.Windows.Forms.CheckBox checkBox_AutoChange;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox checkBox_ProxyUse;
		private System.Windows.Forms.TextBox textBox_ProxyAddress;
		private System.Windows.Forms.TextBox textBox_ProxyPort;
		private System.Windows.Forms.Label label1_ProxyAddress;
		private System.Windows.Forms.Label label1_ProxyPort;
		private System.Windows.Forms.TabPage tabPage_Option;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox_EngineSelect;
		private System.Windows.Forms.Panel panel1;

		///-------------------------------------------
		/// コンストラクタ
		///-------------------------------------------
		public Form_Option(AppWork App)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// This copies settings from AppWork into the controls. Nothing is written back until
			// OK is pressed, so cancelling leaves AppWork as it was.
			m_App	= App;
			// The stored seconds are split into minutes and seconds, e.g. 3725 gives 62 min and 5
			// s. A minute value over the spinner's 1440 maximum throws here.
			ChangeTimeM.Value = App.m_WallChangeTime/60;
			ChangeTimeS.Value = App.m_WallChangeTime%60;
			// This relies on the enum values lining up with the combo box item order.
			comboBox_WallLocate.SelectedIndex = (int)App.m_WallLocate;
			checkBox_AutoChange.Checked = App.m_AutoChange;
			// The box starts unchecked and the spinners start enabled, so setting Checked to false
			// raises no event. This explicit branch is what disables them in that case.
			if( checkBox_AutoChange.Checked ) {
				ChangeTimeM.Enabled = true;
				ChangeTimeS.Enabled = true;
			}
			else {
				ChangeTimeM.Enabled = false;
				ChangeTimeS.Enabled = false;
			}

			// When this changes the checked state, it raises CheckedChanged, which enables the
			// address and port boxes to match.
			checkBox_ProxyUse.Checked		= App.m_ProxyUse;
			textBox_ProxyAddress.Text		= App.m_ProxyAddress;
			// The int port becomes text here, e.g. 8080 gives "8080". The designer caps the box at
			// 5 characters.
			textBox_ProxyPort.Text			= "" + App.m_ProxyPort;

			// 検索プラグインをコンボボックスに登録する
			for( int i = 0; i < App.m_PluginInfo.Length; i ++ ) {
				// The loop runs to m_PluginInfo.Length but indexes m_WebImageSearch, so that array
				// must have at least as many entries.
				comboBox_EngineSelect.Items.Add( App.m_WebImageSearch[i].Name);
				// Every panel is hidden first, so only the one for the selected engine is visible
				// afterwards.
				App.m_WebImageSearch[i].OptionTabProperty.Hide();
			}
			// Setting SelectedIndex fires SelectedIndexChanged, which hides the current plugin's
			// tab and shows the new one's. m_SelectEngineIndex must already be a valid index here,
			// or this throws.
			m_SelectEngineIndex = App.m_SelectEngineIndex;
			comboBox_EngineSelect.SelectedIndex = App.m_SelectEngineIndex;
			App.GetWebService().OptionTabProperty.Show();

			// This fills the selected plugin's option panel from its stored settings.
			App.GetWebService().SetDialogOption_FromPligin();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent never assigns components, so it stays null and only base.Dispose
			// does any work.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBox_WallLocate = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ChangeTimeM = new System.Windows.Forms.NumericUpDown();
			this.ChangeTimeS = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.button_ok = new System.Windows.Forms.Button();
			this.checkBox_AutoChange = new System.Windows.Forms.CheckBox();
			this.button_Cancel = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage_Option = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox_EngineSelect = new System.Windows.Forms.ComboBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBox_ProxyPort = new System.Windows.Forms.TextBox();
			this.label1_ProxyPort = new System.Windows.Forms.Label();
			this.label1_ProxyAddress = new System.Windows.Forms.Label();
			this.textBox_ProxyAddress = new System.Windows.Forms.TextBox();
			this.checkBox_ProxyUse = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.ChangeTimeM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ChangeTimeS)).BeginInit();
			this.tabControl1.SuspendLayout();
			this.tabPage_Option.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBox_WallLocate
			// 
			this.comboBox_WallLocate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_WallLocate.Items.AddRange(new object[] {
														   "中央に表示",
														   "並べて表示",
														   "拡大して表示"});
			this.comboBox_WallLocate.Location = new System.Drawing.Point(64, 208);
			this.comboBox_WallLocate.Name = "comboBox_WallLocate";
			this.comboBox_WallLocate.Size = new System.Drawing.Size(136, 20);
			this.comboBox_WallLocate.TabIndex = 4;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(64, 192);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "表示位置";
			// 
			// ChangeTimeM
			// 
			this.ChangeTimeM.Location = new System.Drawing.Point(64, 112);
			this.ChangeTimeM.Maximum = new System.Decimal(new int[] {
																		1440,
																		0,
																		0,
																		0});
			this.ChangeTimeM.Name = "ChangeTimeM";
			this.ChangeTimeM.Size = new System.Drawing.Size(40, 19);
			this.ChangeTimeM.TabIndex = 2;
			this.ChangeTimeM.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// ChangeTimeS
			// 
			this.ChangeTimeS.Location = new System.Drawing.Point(128, 112);
			this.ChangeTimeS.Maximum = new System.Decimal(new int[] {
																		59,
																		0,
																		0,
																		0});
			this.ChangeTimeS.Name = "ChangeTimeS";
			this.ChangeTimeS.Size = new System.Drawing.Size(40, 19);
			this.ChangeTimeS.TabIndex = 3;
			this.ChangeTimeS.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(104, 120);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(16, 16);
			this.label4.TabIndex = 34;
			this.label4.Text = "分";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(168, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(16, 16);
			this.label6.TabIndex = 35;
			this.label6.Text = "秒";
			// 
			// button_ok
			// 
			this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button_ok.Location = new System.Drawing.Point(104, 312);
			this.button_ok.Name = "button_ok";
			this.button_ok.Size = new System.Drawing.Size(88, 23);
			this.button_ok.TabIndex = 10;
			this.button_ok.Text = "決定";
			this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
			// 
			// checkBox_AutoChange
			// 
			this.checkBox_AutoChange.Location = new System.Drawing.Point(64, 56);
			this.checkBox_AutoChange.Name = "checkBox_AutoChange";
			this.checkBox_AutoChange.Size = new System.Drawing.Size(112, 16);
			this.checkBox_AutoChange.TabIndex = 1;
			this.checkBox_AutoChange.Text = "壁紙の自動変更";
			this.checkBox_AutoChange.CheckStateChanged += new System.EventHandler(this.checkBox_AutoChange_CheckStateChanged);
			// 
			// button_Cancel
			// 
			this.button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button_Cancel.Location = new System.Drawing.Point(200, 312);
			this.button_Cancel.Name = "button_Cancel";
			this.button_Cancel.Size = new System.Drawing.Size(88, 23);
			this.button_Cancel.TabIndex = 11;
			this.button_Cancel.Text = "キャンセル";
			this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabPage_Option,
																					  this.tabPage2,
																					  this.tabPage3});
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(280, 296);
			this.tabControl1.TabIndex = 20;
			// 
			// tabPage_Option
			// 
			this.tabPage_Option.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.label1,
																						 this.comboBox_EngineSelect,
																						 this.panel1});
			this.tabPage_Option.Location = new System.Drawing.Point(4, 21);
			this.tabPage_Option.Name = "tabPage_Option";
			this.tabPage_Option.Size = new System.Drawing.Size(272, 271);
			this.tabPage_Option.TabIndex = 0;
			this.tabPage_Option.Text = "検索";
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Location = new System.Drawing.Point(8, 8);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(256, 32);
			this.panel1.TabIndex = 47;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.label1.Location = new System.Drawing.Point(16, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 46;
			this.label1.Text = "検索プラグイン";
			// 
			// comboBox_EngineSelect
			// 
			this.comboBox_EngineSelect.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_EngineSelect.Location = new System.Drawing.Point(96, 14);
			this.comboBox_EngineSelect.Name = "comboBox_EngineSelect";
			this.comboBox_EngineSelect.Size = new System.Drawing.Size(160, 20);
			this.comboBox_EngineSelect.TabIndex = 0;
			this.comboBox_EngineSelect.SelectedIndexChanged += new System.EventHandler(this.comboBox_EngineSelect_SelectedIndexChanged_1);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.label3,
																				   this.comboBox_WallLocate,
																				   this.label4,
																				   this.checkBox_AutoChange,
																				   this.label6,
																				   this.ChangeTimeS,
																				   this.ChangeTimeM,
																				   this.label2,
																				   this.groupBox1});
			this.tabPage2.Location = new System.Drawing.Point(4, 21);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(272, 271);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "表示";
			// 
			// groupBox1
			// 
			this.groupBox1.Location = new System.Drawing.Point(40, 32);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(192, 136);
			this.groupBox1.TabIndex = 37;
			this.groupBox1.TabStop = false;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(64, 96);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 16);
			this.label3.TabIndex = 36;
			this.label3.Text = "変更間隔";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.label1_ProxyPort,
																				   this.label1_ProxyAddress,
																				   this.textBox_ProxyAddress,
																				   this.checkBox_ProxyUse,
																				   this.groupBox2});
			this.tabPage3.Location = new System.Drawing.Point(4, 21);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(272, 271);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "接続";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textBox_ProxyPort});
			this.groupBox2.Location = new System.Drawing.Point(24, 16);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(224, 152);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			// 
			// textBox_ProxyPort
			// 
			this.textBox_ProxyPort.Enabled = false;
			this.textBox_ProxyPort.Location = new System.Drawing.Point(80, 104);
			this.textBox_ProxyPort.MaxLength = 5;
			this.textBox_ProxyPort.Name = "textBox_ProxyPort";
			this.textBox_ProxyPort.Size = new System.Drawing.Size(48, 19);
			this.textBox_ProxyPort.TabIndex = 3;
			this.textBox_ProxyPort.Text = "";
			// 
			// label1_ProxyPort
			// 
			this.label1_ProxyPort.Enabled = false;
			this.label1_ProxyPort.Location = new System.Drawing.Point(56, 120);
			this.label1_ProxyPort.Name = "label1_ProxyPort";
			this.label1_ProxyPort.Size = new System.Drawing.Size(40, 16);
			this.label1_ProxyPort.TabIndex = 4;
			this.label1_ProxyPort.Text = "ポート";
			// 
			// label1_ProxyAddress
			// 
			this.label1_ProxyAddress.Enabled = false;
			this.label1_ProxyAddress.Location = new System.Drawing.Point(56, 80);
			this.label1_ProxyAddress.Name = "label1_ProxyAddress";
			this.label1_ProxyAddress.Size = new System.Drawing.Size(48, 16);
			this.label1_ProxyAddress.TabIndex = 3;
			this.label1_ProxyAddress.Text = "アドレス";
			// 
			// textBox_ProxyAddress
			// 
			this.textBox_ProxyAddress.Enabled = false;
			this.textBox_ProxyAddress.Location = new System.Drawing.Point(104, 80);
			this.textBox_ProxyAddress.Name = "textBox_ProxyAddress";
			this.textBox_ProxyAddress.TabIndex = 2;
			this.textBox_ProxyAddress.Text = "";
			// 
			// checkBox_ProxyUse
			// 
			this.checkBox_ProxyUse.Location = new System.Drawing.Point(48, 32);
			this.checkBox_ProxyUse.Name = "checkBox_ProxyUse";
			this.checkBox_ProxyUse.Size = new System.Drawing.Size(160, 24);
			this.checkBox_ProxyUse.TabIndex = 1;
			this.checkBox_ProxyUse.Text = "プロキシ サーバーを使用する";
			this.checkBox_ProxyUse.CheckedChanged += new System.EventHandler(this.checkBox_ProxyUse_CheckedChanged);
			// 
			// Form_Option
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(298, 339);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl1,
																		  this.button_Cancel,
																		  this.button_ok});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form_Option";
			this.ShowInTaskbar = false;
			this.Text = "Yahoo!壁紙チェンジャー設定";
			this.Load += new System.EventHandler(this.Form_Option_Load);
			((System.ComponentModel.ISupportInitialize)(this.ChangeTimeM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ChangeTimeS)).EndInit();
			this.tabControl1.ResumeLayout(false);
			this.tabPage_Option.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		///-------------------------------------------
		/// 決定を押した時のイベントハンドラ
		///-------------------------------------------
		private void button_ok_Click(object sender, System.EventArgs e)
		{
			// The spinners hold whole numbers in 0..1440 and 0..59, so these casts are exact and
			// the total is at most 1440*60+59 = 86459 seconds.
			int Min		= (int)ChangeTimeM.Value;
			int Sec		= (int)ChangeTimeS.Value;

			// The dialog fields are recombined into seconds, e.g. 62 min 5 s gives 3725.
			m_App.m_WallChangeTime	= Min*60 + Sec;
			// The minutes and seconds are saved even when auto change is off, because disabled
			// spinners keep their values.
			m_App.m_AutoChange		= checkBox_AutoChange.Checked;
			// The index cast back to the enum assumes the combo box items match the enum order.
			m_App.m_WallLocate		= (AppWork.WallpaperLocation)comboBox_WallLocate.SelectedIndex;

			m_App.m_ProxyUse		= checkBox_ProxyUse.Checked;
			m_App.m_ProxyAddress	= textBox_ProxyAddress.Text;
			// A blank or non-numeric port leaves the previous m_ProxyPort in place.
			if( "" != textBox_ProxyPort.Text) {
				// TryParse rejects text such as "80a", so the earlier port is kept. A parsed value
				// is stored without any range check.
				int Port;
				if( int.TryParse(textBox_ProxyPort.Text, out Port) ) {
					m_App.m_ProxyPort		= Port;
				}
			}
			// The proxy is applied immediately, process-wide, using the values just stored.
			m_App.SetProxy();
			// AppWork switches to the engine chosen in the dialog only here. The plugin options on
			// the next line are read through GetWebService after this assignment.
			m_App.m_SelectEngineIndex = m_SelectEngineIndex;

			// プラグイン固有の設定を取得する
			m_App.GetWebService().SetPluginOption_FromDialog();
		}

		///-------------------------------------------
		/// ダイアログ表示
		///-------------------------------------------
		private void Form_Option_Load(object sender, System.EventArgs e)
		{
			// This runs when the dialog is shown. Adding each panel to tabPage_Option makes it a
			// child of that page.
			foreach( WebImageSearch.IWebImageSearch service in m_App.m_WebImageSearch ) {
				// このﾀﾌﾞは初めからすべてコントロールしないと表示されない
				// ダイアログが自分を拡大し終えた後に加えるので, 開くたびに拡大されず, ページは自分で一度だけ拡大する
				tabPage_Option.Controls.Add(service.OptionTabProperty);
				// Mono の ShowDialog は埋め込んだプラグインのページを無効にしてしまうので戻す
				service.OptionTabProperty.Enabled = true;
			}
		}

		/// <summary>
		/// The button's DialogResult is Cancel, which closes the dialog. Because nothing is copied
		/// back, AppWork is left as it was.
		/// </summary>
		private void button_Cancel_Click(object sender, System.EventArgs e)
		{
		}

		///-------------------------------------------
		/// 壁紙自動表示の変更
		///-------------------------------------------
		private void checkBox_AutoChange_CheckStateChanged(object sender, System.EventArgs e)
		{
			// Changes only whether the spinners are enabled; their values stay as they are.
			if( checkBox_AutoChange.Checked ) {
				ChangeTimeM.Enabled = true;
				ChangeTimeS.Enabled = true;
			}
			else {
				ChangeTimeM.Enabled = false;
				ChangeTimeS.Enabled = false;
			}
		}

		///-------------------------------------------
		/// プロキシ使用の有無の変更
		///-------------------------------------------
		private void checkBox_ProxyUse_CheckedChanged(object sender, System.EventArgs e)
		{
			// When unchecked, the address and port are still saved by OK and passed to SetProxy
			// together with m_ProxyUse.
			if( checkBox_ProxyUse.Checked ) {
				textBox_ProxyAddress.Enabled = true;
				textBox_ProxyPort.Enabled = true;
			}
			else {
				textBox_ProxyAddress.Enabled = false;
				textBox_ProxyPort.Enabled = false;
			}
		}

		private void comboBox_EngineSelect_SelectedIndexChanged_1(object sender, System.EventArgs e)
		{
			// This hides the old plugin's panel before m_SelectEngineIndex moves. Swapping the
			// order would leave the old panel visible. AppWork keeps its engine until OK.
			m_App.m_WebImageSearch[m_SelectEngineIndex].OptionTabProperty.Hide();
			// The combo box is a DropDownList filled once per plugin, so this index also indexes
			// m_WebImageSearch.
			m_SelectEngineIndex = comboBox_EngineSelect.SelectedIndex;
			m_App.m_WebImageSearch[m_SelectEngineIndex].OptionTabProperty.Show();
			// Mono の Show はページを前面に出してプラグインの一覧を隠すので, 開いた時と同じ背面に戻す
			m_App.m_WebImageSearch[m_SelectEngineIndex].OptionTabProperty.SendToBack();
		}
	}
}
