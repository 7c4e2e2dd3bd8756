/*
 * Holds the editing controls for the Yahoo search options and converts between them and plain
 * values. YahooService fills the panel through the Set methods after setting its defaults, and
 * SetPluginOption_FromDialog reads it back through the Get methods. Enum options map to list
 * indexes, and the size filter maps to a check box plus two text boxes parsed as integers. The
 * size check box's CheckedChanged handler keeps the two boxes enabled only while it is ticked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenleVia
{
	/// <summary>
	/// Embedded options panel; the host shows it inside its own window, so it is created as a child
	/// form rather than a top-level window.
	/// </summary>
	public class OptionTab : System.Windows.Forms.Form
	{
		/// <summary>
		/// This is the minimum width. When size filtering is on, YahooService blanks the url of any
		/// result narrower than this value.
		/// </summary>
		private System.Windows.Forms.TextBox textBox_SerchSizeW;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBox_SerchSizeH;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.CheckBox checkBox_adult_ok;
		/// <summary>
		/// YahooService.GetImageList sends index i here as type_val[i]: 0 any, 1 all, 2 phrase.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_KeyOption;
		/// <summary>
		/// Index 0 all, 1 colour and 2 black-and-white match color_val any, color and bw in
		/// GetImageList.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_ColorOption;
		/// <summary>
		/// Its five indexes line up with format_val in GetImageList: 0 any, 1 bmp, 2 jpeg, 3 gif, 4
		/// png.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_FormatOption;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox checkBox_SerchSize;
		/// <summary>
		/// This frame sits behind the size controls, because it is added last in AddRange and so
		/// lies at the back of the z-order.
		/// </summary>
		private System.Windows.Forms.GroupBox groupBox4;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The enum value is used directly as the combo box index, so enum order must match the
		/// item order added in InitializeComponent.
		/// </summary>
		public void SetKeyOption( WebImageSearch.SerchKeyOption type )
		{
			comboBox_KeyOption.SelectedIndex = (int)type;
		}
		public void SetFormatOption( WebImageSearch.SerchFormatOption type )
		{
			comboBox_FormatOption.SelectedIndex = (int)type;
		}
		public void SetColorOption( WebImageSearch.SerchColorOption type )
		{
			comboBox_ColorOption.SelectedIndex = (int)type;
		}
		public void SetAdultOption( bool type )
		{
			checkBox_adult_ok.Checked = type;
		}
		/// <summary>
		/// Casts the selected index back to the enum; with nothing selected this yields -1, which
		/// is outside the enum's defined values.
		/// </summary>
		public WebImageSearch.SerchKeyOption GetKeyOption( )
		{
			return (WebImageSearch.SerchKeyOption)comboBox_KeyOption.SelectedIndex;
		}
		public WebImageSearch.SerchFormatOption GetFormatOption( )
		{
			return (WebImageSearch.SerchFormatOption)comboBox_FormatOption.SelectedIndex;
		}
		public WebImageSearch.SerchColorOption GetColorOption( )
		{
			return (WebImageSearch.SerchColorOption)comboBox_ColorOption.SelectedIndex;
		}
		public bool GetAdultOption( )
		{
			// Once this is copied into the service, it is sent as adult_ok=1 when true and as 0
			// otherwise.
			return checkBox_adult_ok.Checked;
		}
		public bool IsSerchSizeOption( )
		{
			return checkBox_SerchSize.Checked;
		}
		/// <summary>
		/// Sets the check box and the text box state together; the CheckedChanged handler also
		/// toggles them, so either path leaves them consistent.
		/// </summary>
		public void SetSerchSizeEnable( bool state )
		{
			checkBox_SerchSize.Checked = state;
			if( state )
			{
				textBox_SerchSizeW.Enabled = true;
				textBox_SerchSizeH.Enabled = true;
			}
			else
			{
				textBox_SerchSizeW.Enabled = false;
				textBox_SerchSizeH.Enabled = false;
			}
		}
		/// <summary>
		/// Throws FormatException if the box is empty or not a number, and OverflowException if the
		/// value is out of int range.
		/// </summary>
		public int GetSerchSizeOptionW()
		{
			return int.Parse( textBox_SerchSizeW.Text );
		}
		public int GetSerchSizeOptionH() {
			return int.Parse( textBox_SerchSizeH.Text );
		}
		public void SetSerchSizeOptionW( int w )
		{
			// Until this runs, the box holds its designer placeholder text and GetSerchSizeOptionW
			// throws. The YahooService constructor calls it with 640.
			textBox_SerchSizeW.Text = w.ToString();
		}
		public void SetSerchSizeOptionH( int h )
		{
			textBox_SerchSizeH.Text = h.ToString();
		}

		/// <summary>
		/// The service argument is not kept; the panel only holds control state and the service
		/// copies values in and out.
		/// </summary>
		public OptionTab( WebImageSearch.IWebImageSearch service)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			// Required before the form can be added as a child control of another container.
			TopLevel = false;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the managed path disposes the container, and base.Dispose runs either way to
			// release the form itself.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox_SerchSizeW = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBox_SerchSizeH = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.checkBox_adult_ok = new System.Windows.Forms.CheckBox();
			this.comboBox_KeyOption = new System.Windows.Forms.ComboBox();
			this.comboBox_ColorOption = new System.Windows.Forms.ComboBox();
			this.comboBox_FormatOption = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.checkBox_SerchSize = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.SuspendLayout();
			// 
			// textBox_SerchSizeW
			// 
			this.textBox_SerchSizeW.Location = new System.Drawing.Point(64, 200);
			this.textBox_SerchSizeW.Name = "textBox_SerchSizeW";
			this.textBox_SerchSizeW.Size = new System.Drawing.Size(40, 19);
			this.textBox_SerchSizeW.TabIndex = 5;
			this.textBox_SerchSizeW.Text = "textBox1";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(48, 200);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(16, 16);
			this.label1.TabIndex = 64;
			this.label1.Text = "横";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(120, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(16, 16);
			this.label5.TabIndex = 65;
			this.label5.Text = "縦";
			// 
			// textBox_SerchSizeH
			// 
			this.textBox_SerchSizeH.Location = new System.Drawing.Point(136, 200);
			this.textBox_SerchSizeH.Name = "textBox_SerchSizeH";
			this.textBox_SerchSizeH.Size = new System.Drawing.Size(40, 19);
			this.textBox_SerchSizeH.TabIndex = 6;
			this.textBox_SerchSizeH.Text = "textBox2";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(144, 112);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 61;
			this.label9.Text = "画像の色";
			// 
			// checkBox_adult_ok
			// 
			this.checkBox_adult_ok.Location = new System.Drawing.Point(40, 240);
			this.checkBox_adult_ok.Name = "checkBox_adult_ok";
			this.checkBox_adult_ok.Size = new System.Drawing.Size(184, 24);
			this.checkBox_adult_ok.TabIndex = 7;
			this.checkBox_adult_ok.Text = "アダルトサイトを検索対象に含む";
			// 
			// comboBox_KeyOption
			// 
			this.comboBox_KeyOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_KeyOption.Items.AddRange(new object[] {
														   "一つ以上のキーワードを含む（or検索）",
														   "すべてのキーワードを含む（and検索）",
														   "キーワードと完全に一致する"});
			this.comboBox_KeyOption.Location = new System.Drawing.Point(32, 80);
			this.comboBox_KeyOption.Name = "comboBox_KeyOption";
			this.comboBox_KeyOption.Size = new System.Drawing.Size(208, 20);
			this.comboBox_KeyOption.TabIndex = 1;
			// 
			// comboBox_ColorOption
			// 
			this.comboBox_ColorOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_ColorOption.Items.AddRange(new object[] {
														   "すべて",
														   "カラー",
														   "白黒・ｸﾞﾚｰｽｹｰﾙ"});
			this.comboBox_ColorOption.Location = new System.Drawing.Point(144, 128);
			this.comboBox_ColorOption.Name = "comboBox_ColorOption";
			this.comboBox_ColorOption.Size = new System.Drawing.Size(88, 20);
			this.comboBox_ColorOption.TabIndex = 3;
			// 
			// comboBox_FormatOption
			// 
			this.comboBox_FormatOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_FormatOption.Items.AddRange(new object[] {
														   "すべて",
														   "BMP",
														   "JPEG",
														   "GIF",
														   "PNG"});
			this.comboBox_FormatOption.Location = new System.Drawing.Point(32, 128);
			this.comboBox_FormatOption.Name = "comboBox_FormatOption";
			this.comboBox_FormatOption.Size = new System.Drawing.Size(88, 20);
			this.comboBox_FormatOption.TabIndex = 2;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(32, 112);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 16);
			this.label8.TabIndex = 60;
			this.label8.Text = "ファイル形式";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(184, 208);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(40, 16);
			this.label7.TabIndex = 66;
			this.label7.Text = "以上";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(32, 64);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(100, 16);
			this.label10.TabIndex = 63;
			this.label10.Text = "検索条件";
			// 
			// checkBox_SerchSize
			// 
			this.checkBox_SerchSize.Location = new System.Drawing.Point(48, 168);
			this.checkBox_SerchSize.Name = "checkBox_SerchSize";
			this.checkBox_SerchSize.Size = new System.Drawing.Size(120, 24);
			this.checkBox_SerchSize.TabIndex = 4;
			this.checkBox_SerchSize.Text = "画像サイズで絞る";
			this.checkBox_SerchSize.CheckedChanged += new System.EventHandler(this.checkBox_SerchSize_CheckedChanged);
			// 
			// groupBox4
			// 
			this.groupBox4.Location = new System.Drawing.Point(32, 152);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(208, 80);
			this.groupBox4.TabIndex = 67;
			this.groupBox4.TabStop = false;
			// 
			// OptionTab
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(271, 271);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textBox_SerchSizeW,
																		  this.textBox_SerchSizeH,
																		  this.label1,
																		  this.label5,
																		  this.label9,
																		  this.checkBox_adult_ok,
																		  this.comboBox_KeyOption,
																		  this.comboBox_ColorOption,
																		  this.comboBox_FormatOption,
																		  this.label8,
																		  this.label7,
																		  this.label10,
																		  this.checkBox_SerchSize,
																		  this.groupBox4});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "OptionTab";
			this.Text = "OptionTab";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps the width and height boxes usable only while size filtering is enabled.
		/// </summary>
		private void checkBox_SerchSize_CheckedChanged(object sender, System.EventArgs e)
		{
			if(checkBox_SerchSize.Checked)
			{
				textBox_SerchSizeW.Enabled = true;
				textBox_SerchSizeH.Enabled = true;
			}
			else
			{
				textBox_SerchSizeW.Enabled = false;
				textBox_SerchSizeH.Enabled = false;
			}
		}
	}
}
