namespace YouBook.UC
{
    partial class TypeBooksUC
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TypeBooksUC));
            this.filterMenu = new CCWin.SkinControl.SkinContextMenuStrip(this.components);
            this.menuAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuUnread = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRead = new System.Windows.Forms.ToolStripMenuItem();
            this.bookList = new LayeredSkin.Controls.LayeredListBox();
            this.headerPanel = new LayeredSkin.Controls.LayeredPanel();
            this.typeLabel = new CCWin.SkinControl.SkinLabel();
            this.filterButton = new CCWin.SkinControl.SkinButton();
            this.filterMenu.SuspendLayout();
            this.headerPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // filterMenu
            //
            this.filterMenu.AllowMerge = false;
            this.filterMenu.Arrow = System.Drawing.Color.Black;
            this.filterMenu.Back = System.Drawing.Color.White;
            this.filterMenu.BackColor = System.Drawing.SystemColors.Control;
            this.filterMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.filterMenu.BackRadius = 4;
            this.filterMenu.Base = System.Drawing.Color.White;
            this.filterMenu.DropDownImageSeparator = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(220)))), ((int)(((byte)(255)))));
            this.filterMenu.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.filterMenu.Fore = System.Drawing.Color.Black;
            this.filterMenu.HoverFore = System.Drawing.Color.Black;
            this.filterMenu.ItemAnamorphosis = false;
            this.filterMenu.ItemBorder = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(220)))), ((int)(((byte)(255)))));
            this.filterMenu.ItemBorderShow = false;
            this.filterMenu.ItemHover = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))));
            this.filterMenu.ItemPressed = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))));
            this.filterMenu.ItemRadius = 4;
            this.filterMenu.ItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.filterMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAll,
            this.menuUnread,
            this.menuRead});
            this.filterMenu.ItemSplitter = System.Drawing.Color.White;
            this.filterMenu.Name = "PnHoCrLX";
            this.filterMenu.RadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.filterMenu.Size = new System.Drawing.Size(112, 70);
            this.filterMenu.SkinAllColor = true;
            this.filterMenu.TitleAnamorphosis = true;
            this.filterMenu.TitleColor = System.Drawing.Color.White;
            this.filterMenu.TitleRadius = 4;
            this.filterMenu.TitleRadiusStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // menuAll
            // 
            this.menuAll.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.menuAll.Name = "Twg6gpSK6hKLqMHcL";
            this.menuAll.Size = new System.Drawing.Size(111, 22);
            this.menuAll.Text = "全部";
            this.menuAll.Click += new System.EventHandler(this.menuAll_Click);
            //
            // menuUnread
            //
            this.menuUnread.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.menuUnread.Name = "LPE2VJbSIehFTAZXS#E1";
            this.menuUnread.Size = new System.Drawing.Size(111, 22);
            this.menuUnread.Text = "未读完";
            this.menuUnread.Click += new System.EventHandler(this.menuUnread_Click);
            // 
            // menuRead
            // 
            this.menuRead.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.menuRead.Name = "R4eWluR75yKJMXi#E2";
            this.menuRead.Size = new System.Drawing.Size(111, 22);
            this.menuRead.Text = "已读完";
            this.menuRead.Click += new System.EventHandler(this.menuRead_Click);
            // 
            // bookList
            // 
            this.bookList.AutoFocus = true;
            this.bookList.BackColor = System.Drawing.Color.Transparent;
            this.bookList.Borders.BottomColor = System.Drawing.Color.Silver;
            this.bookList.Borders.BottomWidth = 0;
            this.bookList.Borders.LeftColor = System.Drawing.Color.Silver;
            this.bookList.Borders.LeftWidth = 0;
            this.bookList.Borders.RightColor = System.Drawing.Color.Silver;
            this.bookList.Borders.RightWidth = 0;
            this.bookList.Borders.TopColor = System.Drawing.Color.Silver;
            this.bookList.Borders.TopWidth = 0;
            this.bookList.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("OQIKSE9xN6.Canvas")));
            this.bookList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bookList.EnabledMouseWheel = true;
            this.bookList.ItemSize = new System.Drawing.Size(290, 180);
            this.bookList.ListTop = 0;
            this.bookList.Location = new System.Drawing.Point(0, 40);
            this.bookList.Name = "jZlWWuzfc8BR5vsG";
            this.bookList.Orientation = LayeredSkin.Controls.ListOrientation.Horizontal;
            this.bookList.RollSize = 80;
            this.bookList.ScrollBarBackColor = System.Drawing.Color.Transparent;
            this.bookList.ScrollBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(248)))));
            this.bookList.ScrollBarHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(135)))), ((int)(((byte)(225)))));
            this.bookList.ScrollBarWidth = 8;
            this.bookList.ShowScrollBar = true;
            this.bookList.Size = new System.Drawing.Size(609, 471);
            this.bookList.SmoothScroll = false;
            this.bookList.TabIndex = 14;
            this.bookList.Ulmul = true;
            this.bookList.Value = 0D;
            //
            // headerPanel
            //
            this.headerPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.headerPanel.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.headerPanel.Borders.BottomWidth = 1;
            this.headerPanel.Borders.LeftColor = System.Drawing.Color.White;
            this.headerPanel.Borders.LeftWidth = 15;
            this.headerPanel.Borders.RightColor = System.Drawing.Color.White;
            this.headerPanel.Borders.RightWidth = 15;
            this.headerPanel.Borders.TopColor = System.Drawing.Color.Empty;
            this.headerPanel.Borders.TopWidth = 1;
            this.headerPanel.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("V4CKweFAXn.Canvas")));
            this.headerPanel.Controls.Add(this.typeLabel);
            this.headerPanel.Controls.Add(this.filterButton);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Name = "_BcOtlGZA9ykEZRhJ";
            this.headerPanel.Size = new System.Drawing.Size(609, 40);
            this.headerPanel.TabIndex = 13;
            // 
            // typeLabel
            // 
            this.typeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.typeLabel.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.typeLabel.BackColor = System.Drawing.Color.Transparent;
            this.typeLabel.BorderColor = System.Drawing.Color.White;
            this.typeLabel.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.typeLabel.Location = new System.Drawing.Point(428, 11);
            this.typeLabel.Name = "ffIZCtPdFhLXNWjE_d";
            this.typeLabel.Size = new System.Drawing.Size(166, 23);
            this.typeLabel.TabIndex = 1;
            this.typeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // filterButton
            // 
            this.filterButton.BackColor = System.Drawing.Color.Transparent;
            this.filterButton.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.filterButton.DownBack = YouBook.Properties.Resources.Filter_Press;
            this.filterButton.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.filterButton.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.filterButton.IsEnabledDraw = false;
            this.filterButton.Location = new System.Drawing.Point(15, 7);
            this.filterButton.MouseBack = YouBook.Properties.Resources.Filter_Hover;
            this.filterButton.Name = "QRQVGQH3KOT_JPgET6";
            this.filterButton.NormlBack = YouBook.Properties.Resources.Filter_Normal;
            this.filterButton.Size = new System.Drawing.Size(100, 30);
            this.filterButton.TabIndex = 0;
            this.filterButton.UseVisualStyleBackColor = false;
            this.filterButton.Click += new System.EventHandler(this.filterButton_Click);
            // 
            // TypeBooksUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.bookList);
            this.Controls.Add(this.headerPanel);
            this.Name = "XFfFx37e1RHJ1EdGfJ";
            this.Size = new System.Drawing.Size(609, 511);
            this.filterMenu.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CCWin.SkinControl.SkinContextMenuStrip filterMenu;
        private System.Windows.Forms.ToolStripMenuItem menuAll;
        private System.Windows.Forms.ToolStripMenuItem menuUnread;
        private System.Windows.Forms.ToolStripMenuItem menuRead;
        private LayeredSkin.Controls.LayeredListBox bookList;
        private LayeredSkin.Controls.LayeredPanel headerPanel;
        private CCWin.SkinControl.SkinButton filterButton;
        private CCWin.SkinControl.SkinLabel typeLabel;
    }
}
