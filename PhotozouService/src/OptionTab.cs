namespace ZenleVia
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class OptionTab : Form
    {
        private Label label1;
        private GroupBox groupBox1;
        /// <summary>
        /// It has seven entries, indexes 0 to 6: all, then six Creative Commons licence variants.
        /// </summary>
        private ComboBox comboBox_CopyrightType;
        private RadioButton radioButton_OederTypeFavorite;
        private RadioButton radioButton_OederTypeDate;
        private Container components = null;

        public OptionTab(WebImageSearch.IWebImageSearch service)
        {
            this.InitializeComponent();
            // Not top-level so the host can embed this form as a tab page inside its own options
            // dialog.
            this.TopLevel = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboBox_CopyrightType = new ComboBox();
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.radioButton_OederTypeFavorite = new RadioButton();
            this.radioButton_OederTypeDate = new RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            this.comboBox_CopyrightType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_CopyrightType.Items.AddRange(new object[] { "すべて", "クリエイティブコモンズ-帰属", "クリエイティブコモンズ-同一条件許諾", "クリエイティブコモンズ-派生禁止", "クリエイティブコモンズ-帰属-非営利", "クリエイティブコモンズ-帰属-非営利-同一条件許諾", "クリエイティブコモンズ-帰属-非営利-派生禁止" });
            this.comboBox_CopyrightType.Location = new Point(32, 200);
            this.comboBox_CopyrightType.Name = "comboBox_CopyrightType";
            this.comboBox_CopyrightType.Size = new Size(208, 20);
            this.comboBox_CopyrightType.TabIndex = 3;
            this.label1.Location = new Point(32, 176);
            this.label1.Name = "label1";
            this.label1.Size = new Size(56, 24);
            this.label1.TabIndex = 4;
            this.label1.Text = "著作権";
            this.groupBox1.Controls.Add(this.radioButton_OederTypeFavorite);
            this.groupBox1.Controls.Add(this.radioButton_OederTypeDate);
            this.groupBox1.Location = new Point(16, 96);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(240, 64);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "表示順";
            this.radioButton_OederTypeFavorite.Location = new Point(104, 24);
            this.radioButton_OederTypeFavorite.Name = "radioButton_OederTypeFavorite";
            this.radioButton_OederTypeFavorite.Size = new Size(128, 24);
            this.radioButton_OederTypeFavorite.TabIndex = 2;
            this.radioButton_OederTypeFavorite.Text = "お気に入り登録数順";
            this.radioButton_OederTypeDate.Location = new Point(16, 24);
            this.radioButton_OederTypeDate.Name = "radioButton_OederTypeDate";
            this.radioButton_OederTypeDate.Size = new Size(64, 24);
            this.radioButton_OederTypeDate.TabIndex = 1;
            this.radioButton_OederTypeDate.Text = "新着順";
            this.AutoScaleBaseSize = new Size(5, 12);
            this.ClientSize = new Size(271, 271);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox_CopyrightType);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "OptionTab";
            this.Text = "OptionTab";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        public void SetCopyrightType(CopyrightType type)
        {
            this.comboBox_CopyrightType.SelectedIndex = (int) type;
        }

        public void SetOrderType(OrderType type)
        {
            if (type == OrderType.ORDER_DATE)
            {
                // Both radio buttons share groupBox1, so checking one clears the other.
                this.radioButton_OederTypeDate.Checked = true;
            }
            else
            {
                this.radioButton_OederTypeFavorite.Checked = true;
            }
        }

        public CopyrightType GetCopyrightType()
        {
            return (CopyrightType) this.comboBox_CopyrightType.SelectedIndex;
        }

        /// <summary>
        /// Any state other than the date button being checked maps to ORDER_FAVORITE, including
        /// neither button checked.
        /// </summary>
        public OrderType GetOrderType()
        {
            if (this.radioButton_OederTypeDate.Checked)
            {
                return OrderType.ORDER_DATE;
            }
            return OrderType.ORDER_FAVORITE;
        }
    }
}
