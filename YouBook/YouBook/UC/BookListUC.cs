/*
 * Connects the host window (`main`) to a tree of books and a sync button with animation.
 * String-keyed commands from `main` arrive through `refresh` and go either to `booksTree1` or to
 * `StartAni`/`StopAni`. Button clicks go back to `main` through `main.Refresh`, and a sync click
 * also queues the local books with `BookDownloader`. `createGroup` builds one tree group per entry
 * of `LocalManage.types_str` and gives the tree its `MainForm`. The `AnimatorStart` flag of
 * `skinAnimatorImg2` decides which background image and cursor the sync button shows. `refresh`
 * does nothing until `main` is set.
 */
using System;
using System.Windows.Forms;
using LayeredSkin.Controls;
using MelneVik;
using Tools;
using Downloader;

namespace YouBook.UC
{
    /// <summary>
    /// Book list panel: an add button and a sync animation above a tree of books grouped by type.
    /// </summary>
    public class BookListUC : BasicUC
    {
        private System.ComponentModel.IContainer components = null; 
        private CCWin.SkinControl.SkinPanel skinPanel3;
        private LayeredLabel layeredLabel2;
        private CCWin.SkinControl.SkinButton skinButton3;
        private CCWin.SkinControl.SkinAnimatorImg skinAnimatorImg2;
        /// <summary>
        /// Target of every `refresh` key except `startSyn` and `stopSyn`; the layout docks it to
        /// fill the area below the header panel.
        /// </summary>
        private BooksTree booksTree1; 

        public BookListUC()
        {
            this.InitializeComponent();
            this.Load += new System.EventHandler(this.BookListUC_Load);
        }

        /// <summary>
        /// Nothing happens for an empty key, an unknown key, or before main is set. A null data[0]
        /// throws on ToString.
        /// </summary>
        public override void refresh(string key, params object[] data)
        {
            // Keys are matched with `==`, which is exact and case-sensitive, so a key in a
            // different case falls through every branch and is ignored.
            if (!string.IsNullOrEmpty(key)&&this.main!=null)
            {
                if (key=="startSyn")
                {
                    this.StartAni();
                }
                else if (key == "stopSyn")
                {
                    this.StopAni();
                }
                else if (key == "setBookItemIsDowning")
                {
                    if (data != null && data.Length > 0)
                    {
                        // Same call as "setBookItemIsDown" below; only the flag differs (false
                        // here, true there).
                        this.booksTree1.setBookItemIsDowning(data[0].ToString(),false);
                    }
                }
                else if (key == "AddOrSetGroup")
                {
                    if (data != null && data.Length > 0)
                    {
                        string groupName = data[0].ToString();
                        // An empty group name rebuilds every group instead of updating one.
                        if (string.IsNullOrEmpty(groupName))
                        {
                            this.createGroup();
                            return;
                        }
                        // Updates a single group and asks the tree to refresh right away (`true`).
                        // `createGroup` instead passes `Info.InitialGroupState` and `false`, then
                        // refreshes once at the end.
                        this.booksTree1.AddOrSetGroup(groupName, "", true);
                    }
                }
                else if (key == "setBookItemIsDown")
                {
                    if (data != null && data.Length > 0)
                    {
                        this.booksTree1.setBookItemIsDowning(data[0].ToString(),true);
                    }
                }
                else if(key=="selectBook")
                {
                    if (data != null && data.Length > 0)
                    {
                        string bookid = data[0].ToString();
                        // Any string is passed through as the book id; this method does no lookup
                        // or validation of it.
                        this.booksTree1.selectBook(bookid);
                    }
                }
                else if (key == "showBookItemStatus")
                {
                    if (data != null && data.Length > 0)
                    {
                        string bookid = data[0].ToString();
                        this.booksTree1.showBookItemStatus(bookid);
                    }
                }
            }
        }
        
        /// <summary>
        /// Runs only for `AddOrSetGroup` with an empty name. For example, with three entries in
        /// `types_str` it makes three `AddOrSetGroup` calls and one `RefreshList`.
        /// </summary>
        private void createGroup() 
        {
            // MainForm is assigned once, on first rebuild, and only when main is already known.
            if (this.main!=null && this.booksTree1.MainForm == null)
            {
                this.booksTree1.MainForm = this.main;
            }
            string typeName = "";
            // One group per type, in list order. The list is refreshed once after all groups are
            // added, not per group.
            for (int i = 0; i < LocalManage.types_str.Count; i++)
            {
                typeName = LocalManage.types_str[i];
                this.booksTree1.AddOrSetGroup(typeName, Info.InitialGroupState, false);
            }
            this.booksTree1.RefreshList();
            // Lets the rebuilt list paint before returning to the caller.
            Application.DoEvents();
        }
 

        private void skinButton3_Click(object sender, EventArgs e)
        {
            // Sends `main` the key `setf2bookinterface` with the single argument 2.
            this.main.Refresh("setf2bookinterface",new object[]{2});
        }
        private void skinAnimatorImg2_Click(object sender, EventArgs e)
        {
            // With no local books the click does nothing and no sync is announced. Otherwise main
            // is notified before the books are queued.
            if (LocalManage.Books.Count > 0)
            {
                // Passes `null` as the data array for `startSylBooks`.
                this.main.Refresh("startSylBooks", null);
                BookDownloader.EnqueueLocalBooks();
            }
        }
        public void StartAni()
        {
            // Guarded so repeated starts don't reset the images. The static background is cleared
            // while frames play, and StopAni restores synBg0.
            if (this.skinAnimatorImg2.AnimatorStart != true)
            {
                this.skinAnimatorImg2.AnimatorStart = true;
                this.skinAnimatorImg2.BackgroundImage = null;
                this.skinAnimatorImg2.Cursor = Cursors.Default;
            }
        }
        public void StopAni()
        {  
                // Acts only while running, restoring the same `synBg0` image and hand cursor that
                // the designer sets at start. Repeated stops therefore leave the state unchanged.
                if (this.skinAnimatorImg2.AnimatorStart)
                {
                    this.skinAnimatorImg2.AnimatorStart = false;
                    this.skinAnimatorImg2.BackgroundImage = global::YouBook.Properties.Resources.synBg0;
                    this.skinAnimatorImg2.Cursor = Cursors.Hand;
                } 
        }
        private void skinAnimatorImg2_MouseEnter(object sender, EventArgs e)
        {
            // Hover images swap only while idle, so they never overwrite the cleared background
            // during animation.
            if (this.skinAnimatorImg2.AnimatorStart != true)
            {
                // Shows `synBg1` as the hover image; `MouseLeave` puts `synBg0` back under the
                // same idle check.
                this.skinAnimatorImg2.BackgroundImage = global::YouBook.Properties.Resources.synBg1;
            }
        }

        private void skinAnimatorImg2_MouseLeave(object sender, EventArgs e)
        {
            if (this.skinAnimatorImg2.AnimatorStart != true)
            {
                this.skinAnimatorImg2.BackgroundImage = global::YouBook.Properties.Resources.synBg0;
            }
        }

        private void BookListUC_Load(object sender, EventArgs e)
        {

        }
 

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose, not from a finalizer call where
            // `disposing` is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// Builds the layout: a 240 by 40 header docked to the top holds the add button, a label
        /// and the sync animator, and the tree fills the rest of the 240 by 519 control. The tree
        /// is added to `Controls` before the header, so docking places the header at the top first
        /// and the tree fills only the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BookListUC));
            this.skinPanel3 = new CCWin.SkinControl.SkinPanel();
            this.layeredLabel2 = new LayeredSkin.Controls.LayeredLabel();
            this.skinButton3 = new CCWin.SkinControl.SkinButton();
            this.skinAnimatorImg2 = new CCWin.SkinControl.SkinAnimatorImg();
            this.booksTree1 = new BooksTree();
            this.skinPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // skinPanel3
            // 
            this.skinPanel3.BackColor = System.Drawing.Color.Transparent;
            this.skinPanel3.Controls.Add(this.layeredLabel2);
            this.skinPanel3.Controls.Add(this.skinButton3);
            this.skinPanel3.Controls.Add(this.skinAnimatorImg2);
            this.skinPanel3.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.skinPanel3.DownBack = null;
            this.skinPanel3.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skinPanel3.Location = new System.Drawing.Point(0, 0);
            this.skinPanel3.MouseBack = null;
            this.skinPanel3.Name = "skinPanel3";
            this.skinPanel3.NormlBack = null;
            this.skinPanel3.Size = new System.Drawing.Size(240, 40);
            this.skinPanel3.TabIndex = 5;
            // 
            // layeredLabel2
            // 
            this.layeredLabel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.layeredLabel2.Borders.BottomColor = System.Drawing.Color.Empty;
            this.layeredLabel2.Borders.BottomWidth = 1;
            this.layeredLabel2.Borders.LeftColor = System.Drawing.Color.Empty;
            this.layeredLabel2.Borders.LeftWidth = 1;
            this.layeredLabel2.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.layeredLabel2.Borders.RightWidth = 1;
            this.layeredLabel2.Borders.TopColor = System.Drawing.Color.Empty;
            this.layeredLabel2.Borders.TopWidth = 1;
            this.layeredLabel2.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("layeredLabel2.Canvas")));
            this.layeredLabel2.HaloSize = 5;
            this.layeredLabel2.Location = new System.Drawing.Point(91, 8);
            this.layeredLabel2.Name = "layeredLabel2";
            this.layeredLabel2.Size = new System.Drawing.Size(10, 25);
            this.layeredLabel2.TabIndex = 11;
            // 
            // skinButton3
            // 
            this.skinButton3.BackColor = System.Drawing.Color.Transparent;
            this.skinButton3.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinButton3.DownBack = global::YouBook.Properties.Resources.addBtn2;
            this.skinButton3.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.skinButton3.IsEnabledDraw = false;
            this.skinButton3.Location = new System.Drawing.Point(11, 13);
            this.skinButton3.Margin = new System.Windows.Forms.Padding(0);
            this.skinButton3.MouseBack = global::YouBook.Properties.Resources.addBtn2;
            this.skinButton3.Name = "skinButton3";
            this.skinButton3.NormlBack = global::YouBook.Properties.Resources.addBtn1;
            this.skinButton3.Size = new System.Drawing.Size(76, 18);
            this.skinButton3.TabIndex = 10;
            this.skinButton3.UseVisualStyleBackColor = false;
            this.skinButton3.Click += new System.EventHandler(this.skinButton3_Click);
            // 
            // skinAnimatorImg2
            // 
            this.skinAnimatorImg2.AnimatorStart = false;
            this.skinAnimatorImg2.BackgroundImage = global::YouBook.Properties.Resources.synBg0;
            this.skinAnimatorImg2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.skinAnimatorImg2.FrameNumber = 8;
            this.skinAnimatorImg2.Image = global::YouBook.Properties.Resources.Syn;
            this.skinAnimatorImg2.Location = new System.Drawing.Point(114, 13);
            this.skinAnimatorImg2.Name = "skinAnimatorImg2";
            this.skinAnimatorImg2.OneFrame = 1;
            this.skinAnimatorImg2.Size = new System.Drawing.Size(76, 18);
            this.skinAnimatorImg2.StartTime = 16;
            this.skinAnimatorImg2.TabIndex = 9;
            this.skinAnimatorImg2.Click += new System.EventHandler(this.skinAnimatorImg2_Click);
            this.skinAnimatorImg2.MouseEnter += new System.EventHandler(this.skinAnimatorImg2_MouseEnter);
            this.skinAnimatorImg2.MouseLeave += new System.EventHandler(this.skinAnimatorImg2_MouseLeave);
            // 
            // booksTree1
            // 
            this.booksTree1.AutoFocus = true;
            this.booksTree1.BackColor = System.Drawing.Color.Transparent;
            this.booksTree1.Borders.BottomColor = System.Drawing.Color.Empty;
            this.booksTree1.Borders.BottomWidth = 1;
            this.booksTree1.Borders.LeftColor = System.Drawing.Color.Empty;
            this.booksTree1.Borders.LeftWidth = 1;
            this.booksTree1.Borders.RightColor = System.Drawing.Color.Empty;
            this.booksTree1.Borders.RightWidth = 1;
            this.booksTree1.Borders.TopColor = System.Drawing.Color.Empty;
            this.booksTree1.Borders.TopWidth = 1;
            this.booksTree1.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("booksTree1.Canvas")));
            this.booksTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.booksTree1.EnabledMouseWheel = true;
            this.booksTree1.ItemSize = new System.Drawing.Size(100, 100);
            this.booksTree1.ListTop = 0;
            this.booksTree1.Location = new System.Drawing.Point(0, 40);
            this.booksTree1.Name = "booksTree1";
            this.booksTree1.Orientation = LayeredSkin.Controls.ListOrientation.Vertical;
            this.booksTree1.RollSize = 20;
            this.booksTree1.ScrollBarBackColor = System.Drawing.Color.Transparent;
            this.booksTree1.ScrollBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(227)))), ((int)(((byte)(243)))));
            this.booksTree1.ScrollBarHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(215)))), ((int)(((byte)(235)))));
            this.booksTree1.ScrollBarWidth = 5;
            this.booksTree1.ShowScrollBar = true;
            this.booksTree1.Size = new System.Drawing.Size(240, 479);
            this.booksTree1.SmoothScroll = true;
            this.booksTree1.TabIndex = 7;
            this.booksTree1.Text = "booksTree1";
            this.booksTree1.Ulmul = false;
            this.booksTree1.Value = 0D;
            // 
            // BookListUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(246)))), ((int)(((byte)(246)))));
            this.Controls.Add(this.booksTree1);
            this.Controls.Add(this.skinPanel3);
            this.Name = "BookListUC";
            this.Size = new System.Drawing.Size(240, 519);
            this.skinPanel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
