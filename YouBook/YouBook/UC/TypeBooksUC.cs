/*
 * Shows the books of one type as a scrolling list of cards, with a filter for all, unfinished or
 * finished books, and passes card actions back to the host through main. A type name arrives
 * through refresh, and refreshType stores it. setSelectMenu then runs setMenu, which re-reads the
 * type's books from LocalManage and filters them into ls_bs, and setList, which builds one card
 * per book in ls_bs. Each card and its buttons keep the Book in Tag, and the update and hover
 * handlers find sub-controls by their fixed position in the card's Controls list, so the order of
 * Controls.Add in setList must stay as it is.
 */
using System;
using System.Collections.Generic;
using MelneVik;
using Tools;
using System.Windows.Forms;
using LayeredSkin.DirectUI;
using System.Drawing;

namespace YouBook.UC
{
    /// <summary>
    /// 列表部分
    /// </summary>
    public partial class TypeBooksUC : BasicUC
    {
        /// <summary>
        /// 当前处理类型
        /// </summary>
        public string typeName = "";
        /// <summary>
        /// 类型对应书
        /// </summary>
        List<Book> type_bks;
        /// <summary>
        /// 当前过滤后的书
        /// </summary>
        List<Book> ls_bs;
        /// <summary>
        /// 当前选择的过滤菜单
        /// </summary>
        int select_menu_index = 0;

        #region init
        /// <summary>
        /// 构造函数
        /// </summary>
        public TypeBooksUC()
        {
            typeName = "";
            // Builds the header with the filter button and type label, the filter menu and the
            // list; no menu item is marked until setMenu runs.
            InitializeComponent();
        }

        /// <summary>
        /// 编辑与内部进行中介的方法
        /// </summary>
        /// <param name="key">消息</param>
        /// <param name="data">数据</param>
        public override void refresh(string key, params object[] data)
        {
            // Messages are ignored when the key is empty or when main, inherited from BasicUC, is
            // null.
            if (!string.IsNullOrEmpty(key)
                && main != null)
            {
                //刷新指定key对应书
                if (key == "RefreshTypeBySearch")
                {
                    // With a search argument its first value becomes the new type name; without
                    // one the current type is reloaded, which does nothing while typeName is still
                    // empty because refreshType skips empty names.
                    if (data != null && data.Length > 0)
                    {//使用搜索的数据进行设置
                        refreshType(data[0].ToString());
                    }
                    else
                    {//默认设置为当前类型
                        refreshType(typeName);
                    }
                }
                //根据md刷新对应书
                else if (key == "setItemByMD")
                {
                    //List获取指定对应item，更新其内容
                    if (data != null && data.Length > 0)
                    {
                        // setItemByMD and setUpdateBookByMD are handled the same way: the first
                        // argument is taken as a book's MD and only that card is refreshed.
                        this.setItem(data[0].ToString());
                    }
                }
                //根据md刷新对应书
                else if (key == "setUpdateBookByMD")
                {
                    //List获取指定对应item，更新其内容
                    if (data != null && data.Length > 0)
                    {
                        this.setItem(data[0].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 切换当前类型并刷新
        /// </summary>
        /// <param name="name">类型名</param>
        private void refreshType(string name)
        {
            // An empty name leaves the type, the label and the list untouched.
            if (!string.IsNullOrEmpty(name))
            {
                if (typeName != name)
                {
                    // The label changes only on a real switch, but the list is rebuilt in either
                    // case.
                    this.typeLabel.Text = typeName = name;
                }
                // Reapplies the stored filter index, so a type switch keeps the
                // all/unfinished/finished choice while the type's books are read again from
                // LocalManage.
                this.setSelectMenu(select_menu_index);
            }
        }

        /// <summary>
        /// 刷新List
        /// </summary>
        public void setList()
        {
            // ls_bs is only assigned in setMenu, so this method expects setSelectMenu to have run
            // first; it rebuilds from ls_bs as it stands and does not query LocalManage again.
            this.bookList.Items.Clear();
            // Every card is 350 by 120, replacing the 290 by 180 item size set in the designer;
            // each card's own Size is set to this same value below.
            Size sz = new Size(350, 120);
            this.bookList.ItemSize = sz;
            // With no books the list stays cleared and is still redrawn by the RefreshList call at
            // the end.
            if (ls_bs.Count > 0)
            {

                // Cards are collected in this array and handed to the list in one AddRange call
                // after the loop.
                DuiBaseControl[] bks = new DuiBaseControl[ls_bs.Count];
                Book b;
                // One icon image is shared by the read button of every card.
                Image tu = YouBook.Properties.Resources.Book_Youdu;
                for (int i = 0; i < ls_bs.Count; i++)
                {
                    b = ls_bs[i];
                    DuiBaseControl item = new DuiBaseControl();
                    //图片
                    DuiPictureBox cover = new DuiPictureBox();
                    cover.SizeMode = PictureBoxSizeMode.StretchImage;
                    // The cover is looked up by the book's BKey, while cards are matched elsewhere
                    // by MD.
                    cover.Image = LocalManage.ReadCorverByKey(b.BKey);
                    cover.MultiImageAnimation = false;
                    cover.Size = new Size(80, 100);
                    // Item_MouseClick reads the Book from this Tag when the cover is clicked.
                    cover.Tag = b;
                    cover.Location = new Point(10, 10);
                    cover.Cursor = System.Windows.Forms.Cursors.Hand;
                    cover.MouseClick += new EventHandler<DuiMouseEventArgs>(Item_MouseClick);
                    //作者
                    DuiLabel author = new DuiLabel();
                    author.Size = new Size(80, 21);
                    author.Text = b.Author;
                    // The author strip covers y 89 to 110, the lower part of the cover's 10 to 110
                    // area, on a grey background with alpha 200 so the cover shows through it.
                    author.Location = new Point(10, 89);
                    author.ForeColor = Color.Yellow;
                    author.BackColor = Color.FromArgb(200, 100, 100, 100);
                    author.TextAlign = ContentAlignment.MiddleCenter;
                    author.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    author.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    //类型
                    DuiLabel type = new DuiLabel();
                    type.Size = new Size(40, 24);
                    type.Text = "【" + b.Type + "】";
                    type.Location = new Point(100, 10);
                    type.ForeColor = Color.FromArgb(30, 30, 30);
                    type.TextAlign = ContentAlignment.MiddleLeft;
                    type.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    type.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                    //标题
                    DuiLabel title = new DuiLabel();
                    title.Size = new Size(180, 24);
                    title.Text = b.Title;
                    title.Location = new Point(140, 10);
                    title.ForeColor = Color.FromArgb(176, 31, 46);
                    title.TextAlign = ContentAlignment.MiddleLeft;
                    title.Font = new Font("微软雅黑", 11F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    title.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    //连载完结 图标
                    DuiLabel stag = new DuiLabel();
                    stag.Size = new Size(24, 24);
                    // At x 64 to 88 and y 13 to 37 the status badge overlays the top-right corner
                    // of the cover, which spans x 10 to 90.
                    stag.Location = new Point(64, 13);
                    stag.BackgroundImageLayout = ImageLayout.Center;
                    //连载完结 图标
                    if (b.Status == "连载")
                    {
                        // A status other than these two strings leaves the badge with no image.
                        stag.BackgroundImage = YouBook.Properties.Resources.连;
                    }
                    else if (b.Status == "完结")
                    {
                        stag.BackgroundImage = YouBook.Properties.Resources.完;
                    }

                    //章节
                    DuiLabel zj = new DuiLabel();
                    zj.Size = new Size(220, 18);
                    zj.Text = "章节：" + b.ChapterTitle;
                    zj.Location = new Point(100, 35);
                    zj.ForeColor = Color.FromArgb(75, 123, 156);
                    zj.TextAlign = ContentAlignment.MiddleLeft;
                    zj.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    zj.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    //阅读进度
                    DuiLabel scz = new DuiLabel();
                    scz.Size = new Size(240, 21);
                    scz.Location = new Point(100, 58);
                    scz.TextAlign = ContentAlignment.MiddleLeft;
                    scz.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    // Unread count is total chapters minus lastReadOffSet: 120 chapters with an
                    // offset of 100 shows 20 unread, while equal values or an offset past the
                    // total give zero or less and show the nothing-unread text. The same
                    // comparison decides the unfinished filter in setMenu.
                    int counts = b.ChapterNum - b.lastReadOffSet;
                    if (counts > 0)
                    {
                        scz.Text = "未读章节：" + counts.ToString() + "章";
                        scz.ForeColor = Color.FromArgb(255, 46, 26);
                        scz.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    }
                    else
                    {
                        scz.Text = "已读章节：无";
                        scz.ForeColor = Color.FromArgb(100, 100, 100);
                        scz.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    }



                    //全部控件
                    DuiButton b_readAll = new DuiButton();
                    // The read button carries the Book and uses the same click handler as the
                    // cover, so both open the book.
                    b_readAll.Name = "b_readAll";
                    b_readAll.AdaptImage = false;
                    b_readAll.Location = new Point(100, 85);
                    b_readAll.Size = new Size(72, 25);
                    b_readAll.Tag = b;
                    b_readAll.Cursor = System.Windows.Forms.Cursors.Hand;
                    //全部内部控件1
                    DuiPictureBox b_readAll_du = new DuiPictureBox();
                    b_readAll_du.Name = "b_readAll_du";
                    b_readAll_du.SizeMode = PictureBoxSizeMode.StretchImage;
                    b_readAll_du.MultiImageAnimation = false;
                    b_readAll_du.Location = new Point(7, 3);
                    b_readAll_du.Cursor = System.Windows.Forms.Cursors.Hand;
                    //全部内部控件2
                    DuiLabel b_readAll_la = new DuiLabel();
                    b_readAll_la.Name = "b_readAll_la";
                    b_readAll_la.Size = new Size(45, 25);
                    b_readAll_la.Location = new Point(26, 1);
                    b_readAll_la.ForeColor = Color.White;
                    b_readAll_la.TextAlign = ContentAlignment.MiddleLeft;
                    b_readAll_la.Font = new Font("微软雅黑", 11F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    b_readAll_la.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    b_readAll_la.Cursor = System.Windows.Forms.Cursors.Hand;
                    b_readAll_la.Text = "开始阅读";
                    // This second position, (7, 5), is the one in effect for the 16-pixel icon
                    // inside the 25-pixel-high button.
                    b_readAll_du.Location = new System.Drawing.Point(7, 5);
                    b_readAll_du.Size = new System.Drawing.Size(16, 16);
                    b_readAll_du.Image = tu;

                    // Icon and caption are children of the button and are placed in its
                    // coordinates.
                    b_readAll.Controls.Add(b_readAll_du);
                    b_readAll.Controls.Add(b_readAll_la);

                    //全部配置
                    b_readAll.NormalImage = YouBook.Properties.Resources.Btn_Green_Normal;
                    b_readAll.HoverImage = YouBook.Properties.Resources.Btn_Green_Hove;
                    b_readAll.PressedImage = YouBook.Properties.Resources.Btn_Green_Press;
                    b_readAll.MouseClick += new EventHandler<DuiMouseEventArgs>(Item_MouseClick);

                    //删除控件
                    DuiButton dele = new DuiButton();
                    // The click and hover handlers tell the delete and clear buttons apart by
                    // these Name values, so renaming one here means changing the string in every
                    // btn_show handler too.
                    dele.Name = "del_leibie";
                    dele.AdaptImage = false;
                    dele.Location = new Point(310, 12);
                    dele.Size = new Size(16, 16);
                    dele.Tag = b;
                    dele.Cursor = System.Windows.Forms.Cursors.Hand;
                    dele.BackColor = Color.FromArgb(255, 255, 255);
                    //删除控件配置
                    dele.NormalImage = YouBook.Properties.Resources.del_1;
                    dele.HoverImage = YouBook.Properties.Resources.del_2;
                    dele.PressedImage = YouBook.Properties.Resources.del_2;
                    // Delete and clear-data buttons share one click handler and one pair of hover
                    // handlers.
                    dele.MouseClick += new EventHandler<DuiMouseEventArgs>(btn_show_MouseClick);
                    dele.MouseEnter += new EventHandler(btn_show_MouseEnter);
                    dele.MouseLeave += new EventHandler(btn_show_MouseLeave);

                    //清除全部控件
                    DuiLabel clean = new DuiLabel();
                    clean.Size = new Size(220, 18);
                    clean.Text = "清除全部数据";
                    clean.Location = new Point(100, 12);
                    clean.ForeColor = Color.FromArgb(238, 93, 93);
                    clean.BackColor = Color.White;
                    clean.TextAlign = ContentAlignment.MiddleRight;
                    clean.Font = new Font("微软雅黑", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                    clean.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    clean.Name = "clean_list_hover";
                    // Hidden until the pointer enters the delete button; the hover handlers reach
                    // it as Controls[8] of the card, not by its name.
                    clean.Visible = false;

                    //删除控件
                    DuiButton clean_button = new DuiButton();
                    clean_button.Name = "clean_books_all_button";
                    clean_button.AdaptImage = false;
                    clean_button.Location = new Point(310, 36);
                    clean_button.Size = new Size(16, 16);
                    clean_button.Tag = b;
                    clean_button.BackColor = Color.FromArgb(255, 255, 255);
                    clean_button.Cursor = System.Windows.Forms.Cursors.Hand;
                    //删除控件配置
                    clean_button.NormalImage = YouBook.Properties.Resources.clean1;
                    clean_button.HoverImage = YouBook.Properties.Resources.clean2;
                    clean_button.PressedImage = YouBook.Properties.Resources.clean2;
                    clean_button.MouseClick += new EventHandler<DuiMouseEventArgs>(btn_show_MouseClick);
                    clean_button.MouseEnter += new EventHandler(btn_show_MouseEnter);
                    clean_button.MouseLeave += new EventHandler(btn_show_MouseLeave);

                    //删除控件
                    DuiLabel clean2 = new DuiLabel();
                    clean2.Size = new Size(220, 18);
                    clean2.Text = "清除全部数据";
                    clean2.Location = new Point(100, 35);
                    clean2.ForeColor = Color.FromArgb(238, 93, 93);
                    clean2.BackColor = Color.FromArgb(255, 255, 255);
                    clean2.TextAlign = ContentAlignment.MiddleRight;
                    clean2.Font = new Font("微软雅黑", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                    clean2.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    clean2.Name = "clean_book_all_hover";
                    // Shown while the pointer is over the clear-data button; the hover handlers
                    // reach it as Controls[10].
                    clean2.Visible = false;

                    //导出控件
                    DuiButton export = new DuiButton();
                    export.Name = "export";
                    export.AdaptImage = false;
                    export.Location = new Point(310, 90);
                    export.Size = new Size(16, 16);
                    export.Tag = b;
                    export.BackColor = Color.FromArgb(255, 255, 255);
                    export.Cursor = System.Windows.Forms.Cursors.Hand;
                    //导出控件配置
                    export.NormalImage = YouBook.Properties.Resources.export_1;
                    export.HoverImage = YouBook.Properties.Resources.export_1;
                    export.PressedImage = YouBook.Properties.Resources.export_1;
                    // Clicking opens the export dialog for the Book in Tag; its hover label is
                    // Controls[12] of the card.
                    export.MouseClick += new EventHandler<DuiMouseEventArgs>(export_MouseClick);
                    export.MouseEnter += new EventHandler(export_MouseEnter);
                    export.MouseLeave += new EventHandler(export_MouseLeave);

                    //导出控件
                    DuiLabel export_label = new DuiLabel();
                    export_label.Size = new Size(140, 18);
                    export_label.Text = "导出Txt|Epub格式";
                    export_label.Location = new Point(180, 89);
                    export_label.ForeColor = Color.FromArgb(238, 93, 93);
                    export_label.BackColor = Color.FromArgb(255, 255, 255);
                    export_label.TextAlign = ContentAlignment.MiddleRight;
                    export_label.Font = new Font("微软雅黑", 10F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                    export_label.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;

                    export_label.Name = "export_hover";
                    export_label.Visible = false;


                    // The add order fixes the indices other methods rely on: 0 cover, 1 type, 2
                    // title, 3 author, 4 chapter, 5 badge, 6 progress, 7 read button, 8 delete
                    // hint, 9 delete button, 10 clear hint, 11 clear button, 12 export hint, 13
                    // export button. Reordering these lines breaks setItem, the hover handlers and
                    // the cover enlargement.
                    item.Controls.Add(cover);
                    item.Controls.Add(type);
                    item.Controls.Add(title);
                    item.Controls.Add(author);

                    item.Controls.Add(zj);
                    item.Controls.Add(stag);
                    item.Controls.Add(scz);
                    item.Controls.Add(b_readAll);
                    item.Controls.Add(clean);
                    item.Controls.Add(dele);
                    item.Controls.Add(clean2);
                    item.Controls.Add(clean_button);
                    item.Controls.Add(export_label);
                    item.Controls.Add(export);

                    item.Size = sz;
                    // getItemInList finds a card by the MD of the Book held in this Tag.
                    item.Tag = b;
                    // Entering and leaving the card enlarge and restore its cover.
                    item.MouseEnter += new EventHandler(item_MouseEnter);
                    item.MouseLeave += new EventHandler(item_MouseLeave);
                    bks[i] = item;
                }
                this.bookList.Items.AddRange(bks);



            }
            // Redraws after the clear and add, including when no card was added.
            this.bookList.RefreshList();
        }


        /// <summary>
        /// 更新指定书的状态
        /// </summary>
        /// <param name="md">md</param>
        public void setItem(string md)
        {
            DuiBaseControl dui = null;
            // The Book is searched in the filtered ls_bs, so a book hidden by the current filter
            // is not found and the whole list is rebuilt instead.
            Book b = this.getBookInList(md);
            if (b != null)
            {
                // The card is then looked up by the found book's MD.
                dui = this.getItemInList(b.MD);
            }

            if (dui != null)
            {
                // Guards the reads of indices 4 to 6; a card built by setList has 14 children.
                if (dui.Controls.Count > 6)
                {
                    //章节
                    DuiLabel zj = (DuiLabel)dui.Controls[4];
                    //连载完结 图标
                    DuiLabel stag = (DuiLabel)dui.Controls[5];
                    //阅读进度
                    DuiLabel scz = (DuiLabel)dui.Controls[6];
                    //重新刷新其内容
                    zj.Text = "章节：" + b.ChapterTitle;
                    // Same unread rule as in setList, applied to the Book's current field values.
                    int counts = b.ChapterNum - b.lastReadOffSet;
                    if (counts > 0)
                    {
                        scz.Text = "未读章节：" + counts.ToString() + "章";
                        scz.ForeColor = Color.FromArgb(255, 46, 26);
                        scz.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    }
                    else
                    {
                        scz.Text = "已读章节：无";
                        scz.ForeColor = Color.FromArgb(100, 100, 100);
                        scz.Font = new Font("微软雅黑", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                    }

                    //连载完结 图标
                    if (b.Status == "连载")
                    {
                        // Unlike setList, an unrecognised status here keeps whatever badge image
                        // the card already had.
                        stag.BackgroundImage = YouBook.Properties.Resources.连;
                    }
                    else if (b.Status == "完结")
                    {
                        stag.BackgroundImage = YouBook.Properties.Resources.完;
                    }
                }

                // Only redraws; title, author, type and cover of the existing card are not updated
                // on this path.
                this.bookList.RefreshList();
            }
            else
            {
                //刷新列表
                this.setList();
            }
        }

        /// <summary>
        /// 获得指定md的内容
        /// </summary>
        /// <param name="md">指定md</param>
        /// <returns></returns>
        public Book getBookInList(string md)
        {
            // Returns the first book in ls_bs whose MD matches, or null when none does; ls_bs must
            // already have been assigned by setMenu.
            return ls_bs.Find(delegate(Book a) { return a.MD == md; });
        }

        /// <summary>
        /// 获取指定md对应的DuiBaseControl
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public DuiBaseControl getItemInList(string md)
        {
            DuiBaseControl dui = null;
            // Scans the cards in list order and returns the first whose Book has the given MD;
            // cards without a Tag are skipped and null is returned when nothing matches.
            for (int i = 0; i < this.bookList.Items.Count; i++)
            {
                if (this.bookList.Items[i].Tag != null)
                {
                    // Every tagged card must hold a Book, since the cast fails on any other Tag
                    // type.
                    Book b = (Book)this.bookList.Items[i].Tag;
                    if (b.MD == md)
                    {
                        dui = this.bookList.Items[i];
                        break;
                    }
                }
            }
            return dui;
        }
        #endregion

        #region
        /// <summary>
        /// 点击书籍简介后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_MouseClick(object sender, MouseEventArgs e)
        {
            // sender is either a cover picture or a read button, both tagged with the same Book in
            // setList.
            DuiBaseControl sdt = (DuiBaseControl)sender;
            if (sdt.Tag != null)
            {
                Book b = (Book)sdt.Tag;
                // Asks the host to open the book by sending Opening with true, the book's MD and
                // true.
                main.Refresh("Opening", true, b.MD, true);
            }

        }
        private void btn_show_MouseClick(object sender, MouseEventArgs e)
        {
            DuiBaseControl sdt = (DuiBaseControl)sender;
            // Chooses the action by the control Name given in setList.
            if (sdt.Name == "del_leibie")
            {
                if (sdt.Tag != null)
                {
                    // The cursor is reset here and set back to a hand by btn_show_MouseEnter.
                    sdt.Cursor = System.Windows.Forms.Cursors.Default;
                    Book b = (Book)sdt.Tag;
                    if (main != null)
                    {
                        // Host messages are split around the delete: the status text and
                        // cleanValues with the del status go out before LocalManage.delBook, the
                        // type refresh and cleanBookCell after it.
                        main.Refresh("Travel", "清理《" + b.Title + "》");
                        main.Refresh("cleanValues", (int)Status_type.del, b.Title);
                    }
                    LocalManage.delBook(b);

                    if (main != null)
                    {
                        // The type name is looked up by MD after delBook has already run for that
                        // book.
                        main.Refresh("LeibieMain", LocalManage.getTypeNameByMD(b.MD));
                        main.Refresh("cleanBookCell", b.MD, false);
                    }
                }
            }
            else if (sdt.Name == "clean_books_all_button")
            {
                if (sdt.Tag != null)
                {
                    Book b = (Book)sdt.Tag;
                    if (main != null)
                    {
                        // Same order as the delete branch: text and cleanValues with the clean
                        // status first, then CleanByMd, then cleanBook; neither branch touches
                        // bookList itself.
                        main.Refresh("Travel", "清理《" + b.Title + "》数据");
                        main.Refresh("cleanValues", (int)Status_type.clean, b.Title);
                    }
                    LocalManage.CleanByMd(b.MD);

                    if (main != null)
                    {
                        main.Refresh("cleanBook", b.MD);
                    }
                }
            }

        }

        void btn_show_MouseLeave(object sender, EventArgs e)
        {
            // The button's Parent is cast to a card, so this assumes the button sits directly in a
            // card built by setList.
            DuiButton sdt = (DuiButton)sender;
            DuiBaseControl pr = (DuiBaseControl)sdt.Parent;
            if (sdt.Name == "del_leibie")
            {
                // At least 9 children are needed for index 8, the delete hint label.
                if (pr.Controls.Count >= 9)
                {
                    DuiLabel control = (DuiLabel)pr.Controls[8];
                    control.Visible = false;
                }
            }
            else if (sdt.Name == "clean_books_all_button")
            {
                // At least 11 children are needed for index 10, the clear-data hint label.
                if (pr.Controls.Count >= 11)
                {
                    DuiLabel control = (DuiLabel)pr.Controls[10];
                    control.Visible = false;
                }
            }
        }
        void btn_show_MouseEnter(object sender, EventArgs e)
        {
            DuiButton sdt = (DuiButton)sender;
            DuiBaseControl pr = (DuiBaseControl)sdt.Parent;
            if (sdt.Name == "del_leibie")
            {
                // Restores the hand cursor that the delete click sets back to default.
                sdt.Cursor = System.Windows.Forms.Cursors.Hand;
                if (pr.Controls.Count >= 9)
                {
                    DuiLabel control = (DuiLabel)pr.Controls[8];
                    control.Visible = true;
                }
            }
            else if (sdt.Name == "clean_books_all_button")
            {
                if (pr.Controls.Count >= 11)
                {
                    DuiLabel control = (DuiLabel)pr.Controls[10];
                    control.Visible = true;
                }
            }
        }

        void export_MouseClick(object sender, MouseEventArgs e)
        {
            DuiBaseControl sdt = (DuiBaseControl)sender;
            if (sdt.Tag != null)
            {
                Book b=(Book)sdt.Tag;
                // ExportFile receives the Book through its book field and is shown modally, so
                // this handler returns only after the dialog closes.
                ExportFile e_file = new ExportFile();
                e_file.book = b;
                e_file.ShowDialog();
            }
        }

        void export_MouseLeave(object sender, EventArgs e)
        {
            DuiButton sdt = (DuiButton)sender;
            DuiBaseControl pr = (DuiBaseControl)sdt.Parent;
            // At least 13 children are needed for index 12, the export hint label.
            if (pr.Controls.Count >= 13)
            {
                DuiLabel control = (DuiLabel)pr.Controls[12];
                control.Visible = false;
            }
        }
        void export_MouseEnter(object sender, EventArgs e)
        {
            DuiButton sdt = (DuiButton)sender;
            DuiBaseControl pr = (DuiBaseControl)sdt.Parent;
            if (pr.Controls.Count >= 13)
            {
                DuiLabel control = (DuiLabel)pr.Controls[12];
                control.Visible = true;
            }
        }
        #region OnMouse
        private void item_MouseLeave(object sender, EventArgs e)
        {
            DuiBaseControl b = (DuiBaseControl)sender;
            if (b.Controls.Count > 0)
            {
                // Controls[0] is the cover because setList adds it first.
                DuiPictureBox td = (DuiPictureBox)b.Controls[0];
                // Restores the 80 by 100 cover at (10, 10) and clears any border widths.
                td.Size = new System.Drawing.Size(80, 100);
                td.Location = new Point(10, 10);
                td.Borders.LeftWidth = 0;
                td.Borders.RightWidth = 0;
                td.Borders.TopWidth = 0;
                td.Borders.BottomWidth = 0;
            }
        }

        private void item_MouseEnter(object sender, EventArgs e)
        {
            DuiBaseControl b = (DuiBaseControl)sender;
            if (b.Controls.Count > 0)
            {
                DuiPictureBox td = (DuiPictureBox)b.Controls[0];
                // Grows by one pixel each way and moves up-left by one: 80 by 100 at (10, 10)
                // becomes 81 by 101 at (9, 9), so the right and bottom edges stay at 90 and 110.
                td.Size = new System.Drawing.Size(81, 101);
                td.Location = new Point(9, 9);
            }
        }
        #endregion
        #endregion

        #region  setSelectMenu
        /// <summary>
        /// 刷新标题栏
        /// </summary>
        /// <param name="index">显示序号</param>
        public void setSelectMenu(int index)
        {
            // Stored before setMenu reads it; refreshType reuses it on later type switches.
            this.select_menu_index = index;
            // setMenu must run before setList because it produces the ls_bs that setList draws.
            setMenu();
            this.setList();
        }
        /// <summary>
        /// 刷新菜单内容
        /// </summary>
        private void setMenu()
        {
            // All marker images are cleared so only the selected item shows one afterwards.
            string str = "";
            this.menuAll.Image = null;
            this.menuUnread.Image = null;
            this.menuRead.Image = null;
            // The type's books are read again on every filter change and every type refresh.
            this.type_bks = LocalManage.getByType(this.typeName);
            // An index outside 0 to 2 matches no case: ls_bs keeps its previous list and the
            // button text becomes empty.
            switch (this.select_menu_index)
            {
                case 0:
                    //全部
                    str = this.menuAll.Text;
                    this.menuAll.Image = YouBook.Properties.Resources.Popoup_1;
                    // FindAll with an always-true test yields a new list holding every book, so
                    // ls_bs and type_bks are separate lists.
                    this.ls_bs = this.type_bks.FindAll(delegate(Book a) { return true; });
                    break;
                case 1:
                    //未读书
                    str = this.menuUnread.Text;
                    this.menuUnread.Image = YouBook.Properties.Resources.Popoup_1;
                    // Unfinished means ChapterNum greater than lastReadOffSet; 50 chapters with an
                    // offset of 48 are included.
                    this.ls_bs = this.type_bks.FindAll(delegate(Book a) { return a.ChapterNum > a.lastReadOffSet; });
                    break;
                case 2:
                    //已读书
                    str = this.menuRead.Text;
                    this.menuRead.Image = YouBook.Properties.Resources.Popoup_1;
                    // Finished is the exact complement, ChapterNum at most lastReadOffSet, so each
                    // book falls into one of the two filters.
                    this.ls_bs = this.type_bks.FindAll(delegate(Book a) { return a.ChapterNum <= a.lastReadOffSet; });
                    break;
            }
            // The filter button shows the text of the selected menu item.
            this.filterButton.Text = str;
        }
        #endregion

        #region eventdesigner
        /// <summary>
        /// 显示过滤菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void filterButton_Click(object sender, EventArgs e)
        {
            // The point is in button coordinates: x of -5 and y equal to the button height, 30 in
            // the designer, so the menu opens just below the button's bottom edge.
            this.filterMenu.Show(this.filterButton, new Point(-5, this.filterButton.Size.Height));//右键菜单显示的位置为源头
        }

        /// <summary>
        /// 设置菜单显示【全部】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuAll_Click(object sender, EventArgs e)
        {
            // Index 0 selects the all-books case in setMenu.
            this.setSelectMenu(0);
        }
        /// <summary>
        /// 设置菜单显示【未读完】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuUnread_Click(object sender, EventArgs e)
        {
            // Index 1 selects the unfinished case in setMenu.
            this.setSelectMenu(1);
        }
        /// <summary>
        /// 设置菜单显示【已读完】
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuRead_Click(object sender, EventArgs e)
        {
            // Index 2 selects the finished case in setMenu.
            this.setSelectMenu(2);
        }
        #endregion
    }
}
