namespace RoboSync
{
	partial class Form1
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
			this.toolStripSplitButtonOpen = new System.Windows.Forms.ToolStripSplitButton();
			this.toolStripButtonSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonSaveAs = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabelCopyItem = new System.Windows.Forms.ToolStripLabel();
			this.toolStripButtonAddCopyItem = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDeleteCopyItem = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonOption = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripLabelScript = new System.Windows.Forms.ToolStripLabel();
			this.toolStripButtonAddScript = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDeleteScript = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonGenerate = new System.Windows.Forms.ToolStripButton();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.listView2 = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripButtonNew,
			this.toolStripSplitButtonOpen,
			this.toolStripButtonSave,
			this.toolStripButtonSaveAs,
			this.toolStripSeparator1,
			this.toolStripLabelCopyItem,
			this.toolStripButtonAddCopyItem,
			this.toolStripButtonDeleteCopyItem,
			this.toolStripButtonOption,
			this.toolStripSeparator2,
			this.toolStripLabelScript,
			this.toolStripButtonAddScript,
			this.toolStripButtonDeleteScript,
			this.toolStripButtonGenerate});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(784, 25);
			this.toolStrip1.TabIndex = 0;
			// 
			// toolStripButtonNew
			// 
			this.toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonNew.Name = "toolStripButtonNew";
			this.toolStripButtonNew.Text = "新規";
			this.toolStripButtonNew.Click += new System.EventHandler(this.toolStripButtonNew_Click);
			// 
			// toolStripSplitButtonOpen
			// 
			this.toolStripSplitButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripSplitButtonOpen.Name = "toolStripSplitButtonOpen";
			this.toolStripSplitButtonOpen.Text = "開く";
			this.toolStripSplitButtonOpen.ButtonClick += new System.EventHandler(this.toolStripSplitButtonOpen_ButtonClick);
			this.toolStripSplitButtonOpen.DropDownOpening += new System.EventHandler(this.toolStripSplitButtonOpen_DropDownOpening);
			// 
			// toolStripButtonSave
			// 
			this.toolStripButtonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonSave.Name = "toolStripButtonSave";
			this.toolStripButtonSave.Text = "保存";
			this.toolStripButtonSave.Click += new System.EventHandler(this.toolStripButtonSave_Click);
			// 
			// toolStripButtonSaveAs
			// 
			this.toolStripButtonSaveAs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonSaveAs.Name = "toolStripButtonSaveAs";
			this.toolStripButtonSaveAs.Text = "名前を付けて保存";
			this.toolStripButtonSaveAs.Click += new System.EventHandler(this.toolStripButtonSaveAs_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// toolStripLabelCopyItem
			// 
			this.toolStripLabelCopyItem.Name = "toolStripLabelCopyItem";
			this.toolStripLabelCopyItem.Text = "コピー項目:";
			// 
			// toolStripButtonAddCopyItem
			// 
			this.toolStripButtonAddCopyItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonAddCopyItem.Name = "toolStripButtonAddCopyItem";
			this.toolStripButtonAddCopyItem.Text = "追加";
			this.toolStripButtonAddCopyItem.Click += new System.EventHandler(this.toolStripButtonAddCopyItem_Click);
			// 
			// toolStripButtonDeleteCopyItem
			// 
			this.toolStripButtonDeleteCopyItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonDeleteCopyItem.Name = "toolStripButtonDeleteCopyItem";
			this.toolStripButtonDeleteCopyItem.Text = "削除";
			this.toolStripButtonDeleteCopyItem.Click += new System.EventHandler(this.toolStripButtonDeleteCopyItem_Click);
			// 
			// toolStripButtonOption
			// 
			this.toolStripButtonOption.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonOption.Name = "toolStripButtonOption";
			this.toolStripButtonOption.Text = "オプション";
			this.toolStripButtonOption.Click += new System.EventHandler(this.toolStripButtonOption_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// toolStripLabelScript
			// 
			this.toolStripLabelScript.Name = "toolStripLabelScript";
			this.toolStripLabelScript.Text = "スクリプト:";
			// 
			// toolStripButtonAddScript
			// 
			this.toolStripButtonAddScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonAddScript.Name = "toolStripButtonAddScript";
			this.toolStripButtonAddScript.Text = "追加";
			this.toolStripButtonAddScript.Click += new System.EventHandler(this.toolStripButtonAddScript_Click);
			// 
			// toolStripButtonDeleteScript
			// 
			this.toolStripButtonDeleteScript.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonDeleteScript.Name = "toolStripButtonDeleteScript";
			this.toolStripButtonDeleteScript.Text = "削除";
			this.toolStripButtonDeleteScript.Click += new System.EventHandler(this.toolStripButtonDeleteScript_Click);
			// 
			// toolStripButtonGenerate
			// 
			this.toolStripButtonGenerate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toolStripButtonGenerate.Name = "toolStripButtonGenerate";
			this.toolStripButtonGenerate.Text = "生成";
			this.toolStripButtonGenerate.Click += new System.EventHandler(this.toolStripButtonGenerate_Click);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 25);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.listView1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.listView2);
			this.splitContainer1.Size = new System.Drawing.Size(784, 436);
			this.splitContainer1.SplitterDistance = 260;
			this.splitContainer1.TabIndex = 1;
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1,
			this.columnHeader2,
			this.columnHeader3,
			this.columnHeader4,
			this.columnHeader5});
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "名前";
			this.columnHeader1.Width = 120;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "コピー元";
			this.columnHeader2.Width = 200;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "コピー先";
			this.columnHeader3.Width = 200;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "ファイル";
			this.columnHeader4.Width = 80;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "オプション";
			this.columnHeader5.Width = 160;
			// 
			// listView2
			// 
			this.listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader6,
			this.columnHeader7,
			this.columnHeader8,
			this.columnHeader9});
			this.listView2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView2.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.listView2.FullRowSelect = true;
			this.listView2.HideSelection = false;
			this.listView2.Location = new System.Drawing.Point(0, 0);
			this.listView2.Name = "listView2";
			this.listView2.TabIndex = 0;
			this.listView2.UseCompatibleStateImageBehavior = false;
			this.listView2.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "名前";
			this.columnHeader6.Width = 120;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "ファイル名";
			this.columnHeader7.Width = 300;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "生成日時";
			this.columnHeader8.Width = 140;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "変更";
			this.columnHeader9.Width = 50;
			// 
			// Form1
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(784, 461);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.toolStrip1);
			this.Name = "Form1";
			this.Text = "RoboSync";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton toolStripButtonNew;
		private System.Windows.Forms.ToolStripSplitButton toolStripSplitButtonOpen;
		private System.Windows.Forms.ToolStripButton toolStripButtonSave;
		private System.Windows.Forms.ToolStripButton toolStripButtonSaveAs;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripLabel toolStripLabelCopyItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonAddCopyItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonDeleteCopyItem;
		private System.Windows.Forms.ToolStripButton toolStripButtonOption;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripLabel toolStripLabelScript;
		private System.Windows.Forms.ToolStripButton toolStripButtonAddScript;
		private System.Windows.Forms.ToolStripButton toolStripButtonDeleteScript;
		private System.Windows.Forms.ToolStripButton toolStripButtonGenerate;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ListView listView2;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
	}
}
