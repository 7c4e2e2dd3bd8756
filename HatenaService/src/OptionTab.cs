/*
 * A borderless form that is not top level and holds two radio buttons for the search target;
 * HatenaService creates it, exposes it as its option page, and moves the target in and out through
 * SetSerchTargetType and GetSerchTargetType.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenleVia
{
	/// <summary>
	/// OptionTab の概要の説明です。  
	/// </summary>
	public class OptionTab : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton radioButton_TargetTags;
		private System.Windows.Forms.RadioButton radioButton_TargetKey;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionTab(WebImageSearch.IWebImageSearch service)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			InitializeComponent();
			// A form that is not top level can be placed inside another container as a child
			// control.
			TopLevel= false;
		}

		/// <summary>
		/// 使用されているリソースに後処理を行います。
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
		/// デザイナ サポートに必要なメソッドです。コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.radioButton_TargetTags = new System.Windows.Forms.RadioButton();
			this.radioButton_TargetKey = new System.Windows.Forms.RadioButton();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.radioButton_TargetTags);
			this.groupBox2.Controls.Add(this.radioButton_TargetKey);
			this.groupBox2.Location = new System.Drawing.Point(15, 103);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(240, 64);
			this.groupBox2.TabIndex = 12;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "検索対象";
			// 
			// radioButton_TargetTags
			// 
			this.radioButton_TargetTags.Location = new System.Drawing.Point(16, 24);
			this.radioButton_TargetTags.Name = "radioButton_TargetTags";
			this.radioButton_TargetTags.Size = new System.Drawing.Size(88, 24);
			this.radioButton_TargetTags.TabIndex = 1;
			this.radioButton_TargetTags.Text = "タグから検索";
			// 
			// radioButton_TargetKey
			// 
			this.radioButton_TargetKey.Location = new System.Drawing.Point(112, 24);
			this.radioButton_TargetKey.Name = "radioButton_TargetKey";
			this.radioButton_TargetKey.Size = new System.Drawing.Size(120, 24);
			this.radioButton_TargetKey.TabIndex = 2;
			this.radioButton_TargetKey.Text = "キーワードから検索";
			// 
			// OptionTab
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(271, 271);
			this.Controls.Add(this.groupBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "OptionTab";
			this.Text = "OptionTab";
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//検索先(キーワード)
		public void SetSerchTargetType(SerchTargetType type){
			// Any value other than KEY checks the tags button; buttons sharing groupBox2 clear
			// each other.
			if(type == SerchTargetType.SERCHTARGET_KEY){
				radioButton_TargetKey.Checked = true;
			}else{
				radioButton_TargetTags.Checked = true;
			}
		}
		public SerchTargetType GetSerchTargetType(){
			// Returns TAGS whenever the keyword button is unchecked, including when neither button
			// is checked.
			if(radioButton_TargetKey.Checked){
				return SerchTargetType.SERCHTARGET_KEY;
				}else{
				return SerchTargetType.SERCHTARGET_TAGS;
				}
		}
	}
}
