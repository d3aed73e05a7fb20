namespace ixvatro.synclient.winform.component.UserContrl
{
    partial class TaskGrid
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Telerik.WinControls.UI.TableViewDefinition tableViewDefinition1 = new Telerik.WinControls.UI.TableViewDefinition();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskGrid));
            this.radTaskGrid = new Telerik.WinControls.UI.RadGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.imgFileTypeList = new System.Windows.Forms.ImageList(this.components);
            this.office2013LightTheme1 = new Telerik.WinControls.Themes.Office2013LightTheme();
            ((System.ComponentModel.ISupportInitialize)(this.radTaskGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTaskGrid.MasterTemplate)).BeginInit();
            this.SuspendLayout();
            // 
            // radTaskGrid
            // 
            this.radTaskGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radTaskGrid.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.radTaskGrid.Location = new System.Drawing.Point(0, 0);
            this.radTaskGrid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.radTaskGrid.MasterTemplate.AllowCellContextMenu = false;
            this.radTaskGrid.MasterTemplate.AllowColumnHeaderContextMenu = false;
            this.radTaskGrid.MasterTemplate.EnableSorting = false;
            this.radTaskGrid.MasterTemplate.ShowRowHeaderColumn = false;
            this.radTaskGrid.MasterTemplate.ViewDefinition = tableViewDefinition1;
            this.radTaskGrid.Name = "radTaskGrid";
            // 
            // 
            // 
            this.radTaskGrid.PrintStyle.BorderColor = System.Drawing.Color.White;
            this.radTaskGrid.ShowGroupPanel = false;
            this.radTaskGrid.ShowNoDataText = false;
            this.radTaskGrid.Size = new System.Drawing.Size(800, 600);
            this.radTaskGrid.TabIndex = 0;
            this.radTaskGrid.Text = "radGridView1";
            this.radTaskGrid.ThemeName = "Office2013Light";
            this.radTaskGrid.CellFormatting += new Telerik.WinControls.UI.CellFormattingEventHandler(this.radTaskGrid_CellFormatting);
            this.radTaskGrid.ViewCellFormatting += new Telerik.WinControls.UI.CellFormattingEventHandler(this.radTaskGrid_ViewCellFormatting);
            this.radTaskGrid.CellClick += new Telerik.WinControls.UI.GridViewCellEventHandler(this.radTaskGrid_CellClick);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(800, 1);
            this.label1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(0, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(1, 598);
            this.label2.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.White;
            this.label3.Dock = System.Windows.Forms.DockStyle.Right;
            this.label3.Location = new System.Drawing.Point(799, 1);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(1, 598);
            this.label3.TabIndex = 3;
            //
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label4.Location = new System.Drawing.Point(0, 599);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(800, 1);
            this.label4.TabIndex = 4;
            // 
            // imgFileTypeList
            // 
            this.imgFileTypeList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgFileTypeList.ImageStream")));
            this.imgFileTypeList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgFileTypeList.Images.SetKeyName(0, "1.png");
            this.imgFileTypeList.Images.SetKeyName(1, "3.png");
            this.imgFileTypeList.Images.SetKeyName(2, "5.png");
            this.imgFileTypeList.Images.SetKeyName(3, "7.png");
            this.imgFileTypeList.Images.SetKeyName(4, "9.png");
            this.imgFileTypeList.Images.SetKeyName(5, "11.png");
            this.imgFileTypeList.Images.SetKeyName(6, "13.png");
            this.imgFileTypeList.Images.SetKeyName(7, "15.png");
            this.imgFileTypeList.Images.SetKeyName(8, "17.png");
            this.imgFileTypeList.Images.SetKeyName(9, "19.png");
            this.imgFileTypeList.Images.SetKeyName(10, "21.png");
            this.imgFileTypeList.Images.SetKeyName(11, "23.png");
            this.imgFileTypeList.Images.SetKeyName(12, "25.png");
            this.imgFileTypeList.Images.SetKeyName(13, "27.png");
            this.imgFileTypeList.Images.SetKeyName(14, "29.png");
            this.imgFileTypeList.Images.SetKeyName(15, "31.png");
            this.imgFileTypeList.Images.SetKeyName(16, "33.png");
            this.imgFileTypeList.Images.SetKeyName(17, "35.png");
            this.imgFileTypeList.Images.SetKeyName(18, "37.png");
            this.imgFileTypeList.Images.SetKeyName(19, "39.png");
            this.imgFileTypeList.Images.SetKeyName(20, "41.png");
            this.imgFileTypeList.Images.SetKeyName(21, "43.png");
            this.imgFileTypeList.Images.SetKeyName(22, "45.png");
            this.imgFileTypeList.Images.SetKeyName(23, "47.png");
            this.imgFileTypeList.Images.SetKeyName(24, "49.png");
            this.imgFileTypeList.Images.SetKeyName(25, "51.png");
            this.imgFileTypeList.Images.SetKeyName(26, "53.png");
            this.imgFileTypeList.Images.SetKeyName(27, "55.png");
            this.imgFileTypeList.Images.SetKeyName(28, "57.png");
            this.imgFileTypeList.Images.SetKeyName(29, "59.png");
            this.imgFileTypeList.Images.SetKeyName(30, "61.png");
            this.imgFileTypeList.Images.SetKeyName(31, "63.png");
            this.imgFileTypeList.Images.SetKeyName(32, "65.png");
            this.imgFileTypeList.Images.SetKeyName(33, "67.png");
            this.imgFileTypeList.Images.SetKeyName(34, "69.png");
            this.imgFileTypeList.Images.SetKeyName(35, "71.png");
            this.imgFileTypeList.Images.SetKeyName(36, "73.png");
            this.imgFileTypeList.Images.SetKeyName(37, "75.png");
            this.imgFileTypeList.Images.SetKeyName(38, "77.png");
            this.imgFileTypeList.Images.SetKeyName(39, "79.png");
            this.imgFileTypeList.Images.SetKeyName(40, "83.png");
            this.imgFileTypeList.Images.SetKeyName(41, "85.png");
            this.imgFileTypeList.Images.SetKeyName(42, "87.png");
            this.imgFileTypeList.Images.SetKeyName(43, "91.png");
            this.imgFileTypeList.Images.SetKeyName(44, "93.png");
            this.imgFileTypeList.Images.SetKeyName(45, "95.png");
            this.imgFileTypeList.Images.SetKeyName(46, "97.png");
            this.imgFileTypeList.Images.SetKeyName(47, "98.png");
            this.imgFileTypeList.Images.SetKeyName(48, "99.png");
            this.imgFileTypeList.Images.SetKeyName(49, "100.png");
            // 
            // TaskGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.radTaskGrid);
            this.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "TaskGrid";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.radTaskGrid.MasterTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radTaskGrid)).EndInit();
            this.ResumeLayout(false);

        }
        
        #endregion
        private System.Drawing.Drawing2D.DashStyle lineStyle = System.Drawing.Drawing2D.DashStyle.Dot;
        private System.Drawing.Color lineColor = System.Drawing.Color.Black;
        private Telerik.WinControls.UI.RadGridView radTaskGrid;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ImageList imgFileTypeList;
        private Telerik.WinControls.Themes.Office2013LightTheme office2013LightTheme1;
    }
}
