using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZenleVia
{
	/// <summary>
	/// thisApp の概要の説明です。
	/// </summary>
	public class OptionTab : System.Windows.Forms.Form
	{

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButton_OederTypeFavorite;
		private System.Windows.Forms.RadioButton radioButton_OederTypeDate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox_CopyrightType;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioButton_TargetTags;
		private System.Windows.Forms.RadioButton radioButton_TargetAll;
	

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionTab(WebImageSearch.IWebImageSearch service)
		{

			// InitializeComponent の 'InitializeComponent' 呼び出しの次の行に
			//  どんなコンストラクタ コードも追加してください。
			// 
			InitializeComponent();
			// WinForms refuses to add a top-level form to another control's Controls collection,
			// so this is needed for the panel to be placed inside a container.
			this.TopLevel = false;	//これがないとウィンドウがTopLevelになってしまう

		}


		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton_OederTypeFavorite = new System.Windows.Forms.RadioButton();
			this.radioButton_OederTypeDate = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox_CopyrightType = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButton_TargetAll = new System.Windows.Forms.RadioButton();
			this.radioButton_TargetTags = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButton_OederTypeFavorite);
			this.groupBox1.Controls.Add(this.radioButton_OederTypeDate);
			this.groupBox1.Location = new System.Drawing.Point(16, 152);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(240, 64);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "表示順";
			// 
			// radioButton_OederTypeFavorite
			// 
			this.radioButton_OederTypeFavorite.Location = new System.Drawing.Point(120, 24);
			this.radioButton_OederTypeFavorite.Name = "radioButton_OederTypeFavorite";
			this.radioButton_OederTypeFavorite.Size = new System.Drawing.Size(72, 24);
			this.radioButton_OederTypeFavorite.TabIndex = 4;
			this.radioButton_OederTypeFavorite.Text = "人気順";
			// 
			// radioButton_OederTypeDate
			// 
			this.radioButton_OederTypeDate.Location = new System.Drawing.Point(24, 24);
			this.radioButton_OederTypeDate.Name = "radioButton_OederTypeDate";
			this.radioButton_OederTypeDate.Size = new System.Drawing.Size(64, 24);
			this.radioButton_OederTypeDate.TabIndex = 3;
			this.radioButton_OederTypeDate.Text = "新着順";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(32, 224);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "著作権";
			// 
			// comboBox_CopyrightType
			// 
			this.comboBox_CopyrightType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_CopyrightType.Items.AddRange(new object[] {
																															"すべて",
																															"クリエイティブコモンズ-帰属",
																															"クリエイティブコモンズ-同一条件許諾",
																															"クリエイティブコモンズ-派生禁止",
																															"クリエイティブコモンズ-帰属-非営利",
																															"クリエイティブコモンズ-帰属-非営利-同一条件許諾",
																															"クリエイティブコモンズ-帰属-非営利-派生禁止"});
			this.comboBox_CopyrightType.Location = new System.Drawing.Point(32, 240);
			this.comboBox_CopyrightType.Name = "comboBox_CopyrightType";
			this.comboBox_CopyrightType.Size = new System.Drawing.Size(208, 20);
			this.comboBox_CopyrightType.TabIndex = 5;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButton_TargetAll);
			this.groupBox2.Controls.Add(this.radioButton_TargetTags);
			this.groupBox2.Location = new System.Drawing.Point(16, 72);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(240, 64);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "検索対象";
			// 
			// radioButton_TargetAll
			// 
			this.radioButton_TargetAll.Location = new System.Drawing.Point(24, 24);
			this.radioButton_TargetAll.Name = "radioButton_TargetAll";
			this.radioButton_TargetAll.Size = new System.Drawing.Size(80, 24);
			this.radioButton_TargetAll.TabIndex = 1;
			this.radioButton_TargetAll.Text = "全検索";
			// 
			// radioButton_TargetTags
			// 
			this.radioButton_TargetTags.Location = new System.Drawing.Point(120, 24);
			this.radioButton_TargetTags.Name = "radioButton_TargetTags";
			this.radioButton_TargetTags.Size = new System.Drawing.Size(88, 24);
			this.radioButton_TargetTags.TabIndex = 2;
			this.radioButton_TargetTags.Text = "タグから検索";
			// 
			// OptionTab
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(271, 271);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox_CopyrightType);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "OptionTab";
			this.Text = "OptionTab";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void SetSerchTargetType(SerchTargetType type)
		{
			// Any value other than ALL checks Tags. Radio buttons in the same group box uncheck
			// each other automatically.
			if (SerchTargetType.SERCHTARGET_ALL == type)
			{
				this.radioButton_TargetAll.Checked = true;
				return;
			}
			this.radioButton_TargetTags.Checked = true;
			return;

		}
		public void SetCopyrightType(CopyrightType type)
		{
			this.comboBox_CopyrightType.SelectedIndex = (int)type;
		}
		public void SetOrderType(OrderType type)
		{
			if (OrderType.ORDER_DATE == type)
			{
				this.radioButton_OederTypeDate.Checked = true;
				return;
			}
			this.radioButton_OederTypeFavorite.Checked = true;
			return;		

		}

		/// <summary>
		/// 検索ターゲットを取得
		/// </summary>
		/// <returns></returns>
		public SerchTargetType GetSerchTargetType()
		{
			if (true == this.radioButton_TargetAll.Checked)
			{
				return SerchTargetType.SERCHTARGET_ALL;
			}
			// Also returned when neither radio button is checked.
			return SerchTargetType.SERCHTARGET_TAGS;
		}

		/// <summary>
		/// 著作権を取得
		/// </summary>
		/// <returns></returns>
		public CopyrightType GetCopyrightType()
		{
			// SelectedIndex is -1 when nothing is selected, and this cast passes that through
			// unchanged. FlickrService's constructor sets an index first.
			return (CopyrightType)this.comboBox_CopyrightType.SelectedIndex;

		}

		/// <summary>
		/// 順番を取得
		/// </summary>
		/// <returns></returns>
		public OrderType GetOrderType()
		{
			if (true == this.radioButton_OederTypeDate.Checked)
			{
				return OrderType.ORDER_DATE;
			}
			// Also returned when neither radio button is checked.
			return OrderType.ORDER_FAVORITE;
		}
	}
}
