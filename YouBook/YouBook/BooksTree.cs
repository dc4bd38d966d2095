/*
 * Shows local books as a two-level list, with each group of books a list item and each book a row
 * inside it, and keeps the rows in step with LocalManage. AddOrSetGroup builds or updates a group
 * and calls AddOrSetItem for each of its books. Then refreshGroupInfo sets the group's count,
 * height and visibility, and refreshBookItemInfo paints each row's unread count, colours and
 * download icon. Selection lives in three shared string fields, and hover and download state live
 * in each control's Tag. Mouse handlers change that state and call the refresh methods to repaint
 * it. Double-clicks queue books with BookDownloader.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LayeredSkin.DirectUI;
using MelneVik;

namespace YouBook
{
    /// <summary>
    /// Each entry in Items is a group root whose Controls[0] is the header row (label, count label,
    /// open/close button) and whose Controls[1..] are book rows named by book MD. Many methods
    /// below read children by these positions, so the order in which controls are added must not
    /// change.
    /// </summary>
    public  class BooksTree:LayeredSkin.Controls.LayeredListBox
    {
        /// <summary>
        /// Receives "SetBookInfo" refresh calls whenever a selected book or group is painted; while
        /// it is null those calls are skipped.
        /// </summary>
        public BasicFrm MainForm { get; set; }
        /// <summary>
        /// 默认的字体
        /// </summary>
        const string defaultFontName = "微软雅黑";
        /// <summary>
        /// 分组的高度
        /// </summary>
        private int groupHeight = 30;
        /// <summary>
        /// 图书的高度
        /// </summary>
        private int bookHeight = 35;
        /// <summary>
        /// 当前鼠标悬浮的分组
        /// </summary>
        private string curOverGroupName = "";
        /// <summary>
        /// 当前鼠标悬浮的图书
        /// </summary>
        private string curOverBookMD = "";
        /// <summary>
        /// 选中的对象
        /// </summary>
        private string curSelectName = "";
        /// <summary>
        /// 分组的字体
        /// </summary>
        private Font fontGroup;
        /// <summary>
        /// 分组图书数量的字体1
        /// </summary>
        private Font fontGroupNum;


        /// <summary>
        /// 图书的字体
        /// </summary>
        private Font fontBook;
        /// <summary>
        /// 图书未读数量的字体
        /// </summary>
        private Font fontBookNoRead;
        /// <summary>
        /// 添加或者修改图书分组
        /// </summary>
        /// <param name="groupName">图书分组</param>
        /// <param name="openOrclose">打开还是关闭</param>
        /// <param name="needRefresh">刷新列表</param>
        public void AddOrSetGroup(string groupName, string openOrclose, bool needRefresh)
        {

            // The open/close style is normalised first: null or empty becomes "open", and after
            // lowercasing any value other than "open" or "close" also becomes "open", so "CLOSE"
            // gives "close" and "shut" gives "open".
            if (string.IsNullOrEmpty(openOrclose))
            {
                openOrclose = "open";
            }
            openOrclose = openOrclose.ToLower();
            if (openOrclose != "open" && openOrclose != "close")
            {
                openOrclose = "open";
            }
            // The group's current books from LocalManage drive which rows are kept, updated or
            // added below.
            List<Book> bookList = LocalManage.getByType(groupName);
            // An existing group is reused by name, so calling this again for the same group
            // updates it in place instead of adding a second item.
            DuiBaseControl rootC = getGroupByName(groupName);
            bool isNew = rootC == null;
            DuiBaseControl topC = null;
            DuiLabel lblGroup = null;
            DuiLabel lblGroupNum = null;
            DuiButton btnOpenClose = null;
            TagGroupInfo tagInfo = null;
            // A new group gets a root and a header row; the header holds the name label at index
            // 0, the count label at index 1 and the toggle button at index 2, which is the order
            // the else branch and refreshGroupInfo read back.
            if (isNew)
            {
                rootC = new DuiBaseControl();
                rootC.Name = groupName;
                rootC.Width = Width;


                topC = new DuiBaseControl();
                topC.BackgroundImageLayout = ImageLayout.None;
                topC.BackgroundImage = null;
                topC.Width = Width;
                topC.Height = groupHeight;
                topC.Name = groupName;

                lblGroup = new DuiLabel();
                lblGroup.Name = "lblGroup";
                lblGroup.Text = groupName;
                lblGroup.Font = fontGroup;
                lblGroup.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;
                lblGroup.Width = Width - 80;
                lblGroup.Height = 22;
                lblGroup.Location = new Point(30, 5);
                lblGroup.TextAlign = ContentAlignment.MiddleLeft;
                lblGroupNum = new DuiLabel();
                lblGroupNum.Name = "lblGroupNum";
                lblGroupNum.Font = fontGroupNum;
                lblGroupNum.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;
                lblGroupNum.Width = 40;
                lblGroupNum.Height = 22;
                lblGroupNum.Location = new Point(Width - 50, 5);
                lblGroupNum.TextAlign = ContentAlignment.MiddleRight;

                btnOpenClose = new DuiButton();
                btnOpenClose.Name = "btnOpenClose";
                btnOpenClose.AdaptImage = false;
                btnOpenClose.Location = new Point(6, 0);
                btnOpenClose.Size = new Size(27, 30);
                btnOpenClose.Cursor = Cursors.Hand;
                btnOpenClose.MouseClick += new EventHandler<DuiMouseEventArgs>(btnOpenClose_MouseClick);
                tagInfo = new TagGroupInfo();
                // The normalised style is stored only when the group is created; an existing group
                // keeps the open/close state already in its tag.
                tagInfo.OpenCloseStyle = openOrclose;
                tagInfo.Name = groupName;


                topC.Controls.Add(lblGroup);
                topC.Controls.Add(lblGroupNum);
                topC.Controls.Add(btnOpenClose);
                topC.MouseEnter += new EventHandler(topC_MouseEnter);
                topC.MouseLeave += new EventHandler(topC_MouseLeave);
                // Both click events go to one handler, which tells single from double clicks by
                // e.Clicks.
                topC.MouseDoubleClick += new EventHandler<DuiMouseEventArgs>(topC_MouseClick);
                topC.MouseClick += new EventHandler<DuiMouseEventArgs>(topC_MouseClick);
                rootC.Controls.Add(topC);
                rootC.Tag = tagInfo;
            }
            else
            {
                // Children are recovered by position, relying on the add order above.
                topC = rootC.Controls[0];
                lblGroup = (DuiLabel)topC.Controls[0];
                lblGroupNum = (DuiLabel)topC.Controls[1];
                btnOpenClose = (DuiButton)topC.Controls[2];
                tagInfo = (TagGroupInfo)rootC.Tag;
            }
            int bookNum = bookList.Count;
            int itemNum = rootC.Controls.Count;
            if (bookNum > 0)
            {
                // In group-selection mode with no group chosen yet, the first group that has books
                // becomes the selected one, and refreshGroupInfo below then paints it and notifies
                // MainForm.
                if (curSelectName == "group" && string.IsNullOrEmpty(curOverGroupName))
                {
                    curOverGroupName = groupName;
                }
                if (itemNum > 1)
                {
                    // Rows whose MD no longer exists locally are gathered first and removed
                    // afterwards, so the indexed loop never runs over a collection that is
                    // shrinking.
                    List<DuiBaseControl> removeItems = new List<DuiBaseControl>();
                    for (int i = 1; i < itemNum; i++)
                    {
                        DuiBaseControl item = rootC.Controls[i];
                        if (!LocalManage.isExistsByMd(item.Name))
                        {
                            removeItems.Add(item);
                        }
                    }
                    foreach (DuiBaseControl c in removeItems)
                    {
                        rootC.Controls.Remove(c);
                    }
                }
                // Each book is added or updated without a list refresh; AddOrSetItem also
                // recomputes each row's position from its index, so rows left after removals move
                // up to close gaps.
                for (int i = 0; i < bookList.Count; i++)
                {
                    AddOrSetItem(bookList[i], false, rootC);
                }
            }
            else
            {
                // With no books, every row is dropped but the header at index 0 is kept, and
                // refreshGroupInfo then hides the group.
                if (itemNum > 1)
                {
                    rootC.Controls.RemoveRange(1, itemNum - 1);
                }
            }
            // The count and height are set once here, after all rows are settled, rather than for
            // each book.
            refreshGroupInfo(topC);

            if (isNew)
            {
                // A new group is appended to the list only after it is fully built and measured.
                Items.Add(rootC);
            }
            if (needRefresh)
            {
                RefreshList();
                // DoEvents lets the repaint show at once.
                Application.DoEvents();
            }
        }
        /// <summary>
        /// 添加或者修改图书
        /// </summary>
        /// <param name="md"></param>
        public void AddOrSetItem(string md, bool needRefresh)
        {
            // A null or empty MD, an unknown book or a book whose group is not in the list is
            // ignored without error.
            if (!string.IsNullOrEmpty(md))
            {
                Book book = LocalManage.getByMd(md);
                if (book != null)
                {
                    DuiBaseControl group = getGroupByType(book.Type);
                    if (group != null)
                    {
                        AddOrSetItem(book, needRefresh, group);
                    }
                }
            }
        }
        /// <summary>
        /// 添加或者修改图书
        /// </summary>
        /// <param name="book"></param>
        public void AddOrSetItem(Book book, bool needRefresh, DuiBaseControl group)
        {

            DuiBaseControl rootC = null;
            // A result of -1 means the book has no row in this group yet.
            int index = getItemIndexByMdGroup(book.MD, group);
            bool isNew = index < 0;
            DuiLabel lblName = null;
            DuiLabel lblNoRead = null;
            DuiPictureBox picDowning = null;
            TagItemInfo tagInfo = null;
            if (isNew)
            {
                // A new row holds the name label at index 0, the unread-count label at index 1 and
                // the download icon at index 2; refreshBookItemInfo and the else branch read them
                // back in that order.
                rootC = new DuiBaseControl();
                rootC.BackgroundImageLayout = ImageLayout.None;
                rootC.BackgroundImage = null;
                rootC.Width = Width;
                rootC.Height = bookHeight;
                rootC.Name = book.MD;
                rootC.Cursor = Cursors.Hand;
                lblName = new DuiLabel();
                lblName.Name = "lblName";
                lblName.Font = fontBook;
                lblName.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                lblName.ForeColor = Color.FromArgb(103, 103, 103);
                lblName.Width = Width - 80;
                lblName.Height = 18;
                lblName.Cursor = Cursors.Hand;
                // The name sits 2px higher when the first font looked up at start is installed.
                if (Downloader.BookDownloader.IsFontInstalled)
                {
                    lblName.Location = new Point(50, 6);
                }
                else
                {
                    lblName.Location = new Point(50, 8);
                }
                lblName.TextAlign = ContentAlignment.MiddleLeft;
                lblNoRead = new DuiLabel();
                lblNoRead.Name = "lblBookStatus";
                lblNoRead.Font = fontBookNoRead;
                lblNoRead.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;
                lblNoRead.ForeColor = Color.FromArgb(140, 140, 140);
                lblNoRead.Width = 40;
                lblNoRead.Height = 22;
                lblNoRead.Location = new Point(Width - 50, 5);
                lblNoRead.TextAlign = ContentAlignment.MiddleRight;
                lblNoRead.Cursor = Cursors.Hand;
                picDowning = new DuiPictureBox();
                picDowning.Name = "picPlay";
                picDowning.Location = new Point(30, 6);
                picDowning.Size = new Size(18, 18);
                // This picture box is never read back through its Tag here; refreshBookItemInfo
                // finds it by its position.
                picDowning.Tag = "Downing";
                picDowning.AutoPlay = false;
                picDowning.Cursor = Cursors.Hand;
                tagInfo = new TagItemInfo();
                tagInfo.ItemKey = book.MD;
                rootC.Controls.Add(lblName);
                rootC.Controls.Add(lblNoRead);
                rootC.Controls.Add(picDowning);
                rootC.Tag = tagInfo;
                rootC.MouseEnter += new EventHandler(itemC_MouseEnter);
                rootC.MouseLeave += new EventHandler(itemC_MouseLeave);
                rootC.MouseDoubleClick += new EventHandler<DuiMouseEventArgs>(itemC_MouseClick);
                rootC.MouseClick += new EventHandler<DuiMouseEventArgs>(itemC_MouseClick);
                // A new row's index is set to the current child count, which is the slot it takes
                // when it is appended below.
                index = group.Controls.Count;
            }
            else
            {
                rootC = group.Controls[index];
                lblName = (DuiLabel)rootC.Controls[0];
                lblNoRead = (DuiLabel)rootC.Controls[1];
                picDowning = (DuiPictureBox)rootC.Controls[2];
                tagInfo = (TagItemInfo)rootC.Tag;
            }
            // Row n sits below the header at groupHeight + (n - 1) * bookHeight, so index 1 gives
            // y = 30 and index 3 gives 30 + 2 * 35 = 100. This also repositions existing rows.
            rootC.Location = new Point(0, groupHeight + (index - 1) * bookHeight);
            // Only "Finish" and "Serialize" set the label; with any other status an existing row
            // keeps its old text and a new row stays blank.
            if (book.Status == "Finish")
            {
                lblName.Text = book.Title;
            }
            else if (book.Status == "Serialize")
            {
                lblName.Text = "(连载中)" + book.Title;
            }
            refreshBookItemInfo(rootC);
            if (isNew)
            {
                group.Controls.Add(rootC);
            }
            if (needRefresh)
            {
                // A book added on its own also updates its group's count and height;
                // AddOrSetGroup does this once for all its books.
                refreshGroupInfo(group.Controls[0]);
                RefreshList();
                Application.DoEvents();
            }
        }
        /// <summary>
        /// 通过名称获取图书分组
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public DuiBaseControl getGroupByName(string groupName)
        {
            // Linear search over Items by Name; returns null for an empty name or when no group
            // matches.
            DuiBaseControl g = null;
            if (!string.IsNullOrEmpty(groupName))
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    DuiBaseControl ll = Items[i];
                    if (ll.Name == groupName)
                    {
                        g = ll;
                        break;
                    }
                }
            }
            return g;
        }
        /// <summary>
        /// 通过tpye获取分组
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public DuiBaseControl getGroupByType(string type)
        {
            // Takes the first group name in LocalManage.types_str that contains type as a
            // substring. If none contains it, name is left at the list's last entry and that group
            // is looked up; an empty list leaves "" and so returns null.
            string name = "";
            for (int i = 0; i < LocalManage.types_str.Count; i++)
            {
                name = LocalManage.types_str[i];
                if (name.IndexOf(type) >= 0)
                {
                    break;
                }
            }
            return getGroupByName(name);
        }
        /// <summary>
        /// 获取图书定位的group的name
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public string getGroupNameByMD(string md)
        {
            // Delegates to LocalManage and does not search the list's controls.
            return LocalManage.getTypeNameByMD(md);
        }
        /// <summary>
        /// 通过md获取图书
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public DuiBaseControl getItemByMd(string md)
        {
            // The row is found through the book's type group, so it returns null when the book is
            // not stored locally or its group is not shown.
            DuiBaseControl i = null;
            if (!string.IsNullOrEmpty(md))
            {
                Book book = LocalManage.getByMd(md);
                if (book != null)
                {
                    DuiBaseControl group = getGroupByType(book.Type);
                    if (group != null)
                    {
                        i = getItemByMdGroup(md, group);
                    }
                }

            }
            return i;
        }
        /// <summary>
        /// 获取分组下的图书
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public DuiBaseControl getItemByMdGroup(string md, DuiBaseControl group)
        {
            DuiBaseControl g = null;
            if (!string.IsNullOrEmpty(md) && group != null)
            {
                int count = group.Controls.Count;
                DuiBaseControl item;
                // The search starts at 1 to skip the group's header row.
                for (int i = 1; i < count; i++)
                {
                    item = group.Controls[i];
                    if (item.Name == md)
                    {
                        g = item;
                        break;
                    }
                }
            }

            return g;
        }
        /// <summary>
        /// 获取分组下图书的位置信息
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public int getItemIndexByMdGroup(string md, DuiBaseControl group)
        {
            // Same search as getItemByMdGroup but returns the child index, which AddOrSetItem uses
            // both to find a row and to position it; -1 means not found.
            int index = -1;

            if (!string.IsNullOrEmpty(md) && group != null)
            {
                int count = group.Controls.Count;
                DuiBaseControl item;
                for (int i = 1; i < count; i++)
                {
                    item = group.Controls[i];
                    if (item.Name == md)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }
        /// <summary>
        /// 选中一个图书
        /// </summary>
        /// <param name="md"></param>
        public void selectBook(string md)
        {
            // Only books that already have a row can be selected; otherwise the call does nothing.
            DuiBaseControl item = getItemByMd(md);
            if (item != null)
            {
                // The old selection is cleared before the fields are overwritten, because
                // SetHoverSelect uses them to find and repaint the previously selected group or
                // book.
                SetHoverSelect();
                curSelectName = "book";
                curOverBookMD = md;
                // Repainting the row as selected also sends its MD to MainForm.
                refreshBookItemInfo(item);
            }
        }
        /// <summary>
        /// 刷新图书的显示状态
        /// </summary>
        /// <param name="md"></param>
        public void showBookItemStatus(string md)
        {
            // Repaints one book row, for example after its chapter count or read offset changes;
            // unknown MDs are ignored.
            DuiBaseControl item = getItemByMd(md);
            if (item != null)
            {
                refreshBookItemInfo(item);
            }
        }
        /// <summary>
        /// 刷新图书子项的信息
        /// </summary>
        /// <param name="c"></param>
        private void refreshBookItemInfo(DuiBaseControl c)
        {
            // Rows without the three children or the tag, such as a header row passed by mistake,
            // are left alone.
            if (c != null && c.Controls.Count >= 3 && c.Tag != null)
            {
                DuiLabel nameLab = (DuiLabel)c.Controls[0];
                DuiLabel norReadLab = (DuiLabel)c.Controls[1];
                DuiPictureBox play = (DuiPictureBox)c.Controls[2];
                TagItemInfo tag = (TagItemInfo)c.Tag;
                Book book = LocalManage.getByMd(tag.ItemKey);
                int num = 0;
                if (book != null)
                {
                    // Unread count is chapters minus the last-read offset; 120 - 100 shows "20",
                    // while zero or a negative result shows an empty label. If the book is
                    // missing, the label keeps its old text.
                    num = book.ChapterNum - book.lastReadOffSet;
                    if (num > 0)
                    {
                        norReadLab.Text = num.ToString();
                    }
                    else
                    {
                        norReadLab.Text = "";
                    }
                }
                // Selection takes priority over hover, so a selected row keeps its selected look
                // while the mouse passes over it.
                bool isSelect = curSelectName == "book" && curOverBookMD == tag.ItemKey;
                if (isSelect)
                {
                    c.BackgroundImage = YouBook.Properties.Resources.BookBgSelected;
                    nameLab.ForeColor = norReadLab.ForeColor = Color.FromArgb(68, 108, 203);
                    if (MainForm != null)
                    {
                        // This runs on every repaint of the selected row, including hover changes,
                        // so MainForm gets the same book again each time.
                        MainForm.Refresh("SetBookInfo", new object[] { true, tag.ItemKey, false });
                    }
                }
                else if (tag.isHover)
                {
                    c.BackgroundImage = YouBook.Properties.Resources.BookBgHover;
                    nameLab.ForeColor = norReadLab.ForeColor = Color.FromArgb(68, 108, 203);
                }
                else
                {
                    c.BackgroundImage = null;
                    nameLab.ForeColor = Color.FromArgb(51, 51, 51);
                    norReadLab.ForeColor = Color.FromArgb(140, 140, 140);
                }

                // The animation is started only when it is not already playing, so repeated
                // repaints during a download do not reset its frames.
                if (tag.downing)
                {
                    if (!play.AutoPlay)
                    {
                        play.Image = null;
                        play.AutoPlay = true;
                        play.Images = new Image[] {YouBook.Properties.Resources.AniSyn1,
                        YouBook.Properties.Resources.AniSyn2,
                        YouBook.Properties.Resources.AniSyn3,
                        YouBook.Properties.Resources.AniSyn4,
                        YouBook.Properties.Resources.AniSyn5,
                        YouBook.Properties.Resources.AniSyn6,
                        YouBook.Properties.Resources.AniSyn7,
                        YouBook.Properties.Resources.AniSyn8};

                    }
                }
                else
                {
                    // When a download ends the animation is stopped and a static icon chosen by
                    // selection state is shown instead.
                    if (play.AutoPlay)
                    {
                        play.Images = null;
                        play.AutoPlay = false;

                    }
                    if (isSelect)
                    {
                        play.Image = YouBook.Properties.Resources.BookSelected;
                    }
                    else
                    {
                        play.Image = YouBook.Properties.Resources.BookNormal;
                    }
                }



            }
        }
        /// <summary>
        /// 刷新图书分组信息
        /// </summary>
        /// <param name="c"></param>
        private void refreshGroupInfo(DuiBaseControl c)
        {
            // c is a group's header row; its parent root holds the book rows and the TagGroupInfo.
            if (c != null && c.Controls.Count >= 3)
            {
                DuiBaseControl root = (DuiBaseControl)c.Parent;
                int num = root.Controls.Count;
                if (root != null && num > 1 && root.Tag != null)
                {
                    TagGroupInfo tag = (TagGroupInfo)root.Tag;
                    DuiLabel lblName = (DuiLabel)c.Controls[0];
                    DuiLabel lblNum = (DuiLabel)c.Controls[1];
                    DuiButton btnOpenClose = (DuiButton)c.Controls[2];
                    if (num > 1)
                    {
                        // The count label shows the number of book rows, excluding the header,
                        // followed by two spaces.
                        lblNum.Text = (num - 1).ToString() + "  ";
                    }
                    else
                    {
                        lblNum.Text = "";
                    }
                    // A selected group is painted as selected and reports its name to MainForm, in
                    // the same way as a selected book.
                    bool isSelect = curSelectName == "group" && curOverGroupName == tag.Name;
                    if (tag.OpenCloseStyle == "open")
                    {
                        btnOpenClose.NormalImage = YouBook.Properties.Resources.TreeOpenNormal;
                        btnOpenClose.HoverImage = YouBook.Properties.Resources.TreeOpenHover;
                        btnOpenClose.PressedImage = YouBook.Properties.Resources.TreeOpenPressed;
                        // An open group is tall enough to show all its rows, for example 30 + 3 *
                        // 35 = 135 for three books; a closed one shrinks to the header height.
                        root.Height = groupHeight + (num - 1) * bookHeight;
                    }
                    else
                    {
                        btnOpenClose.NormalImage = YouBook.Properties.Resources.TreeCloseNormal;
                        btnOpenClose.HoverImage = YouBook.Properties.Resources.TreeCloseHover;
                        btnOpenClose.PressedImage = YouBook.Properties.Resources.TreeClosePressed;
                        root.Height = groupHeight;
                    }
                    if (isSelect)
                    {
                        c.BackgroundImage = YouBook.Properties.Resources.BookBgSelected;
                        lblNum.ForeColor = Color.FromArgb(68, 108, 203);
                        lblName.ForeColor = Color.FromArgb(40, 97, 168);
                        if (this.MainForm != null)
                        {
                            this.MainForm.Refresh("SetBookInfo", new object[] { false, tag.Name, false });
                        }
                    }
                    else if (tag.isHover)
                    {
                        c.BackgroundImage = YouBook.Properties.Resources.BookBgHover;
                        lblName.ForeColor = Color.FromArgb(40, 97, 168);
                        lblNum.ForeColor = Color.FromArgb(68, 108, 203);
                    }
                    else
                    {
                        c.BackgroundImage = null;
                        lblName.ForeColor = Color.FromArgb(51, 51, 51);
                        lblNum.ForeColor = Color.FromArgb(140, 140, 140);
                    }
                    root.Visible = true;
                }
                else if (root != null && num <= 1)
                {
                    TagGroupInfo tag = (TagGroupInfo)root.Tag;
                    bool isSelect = curSelectName == "group" && curOverGroupName == tag.Name;
                    if (isSelect)
                    {
                        DuiBaseControl firstBase = null;
                        for (int i = 0; i < Items.Count; i++)
                        {
                            DuiBaseControl item = Items[i];
                            if (item.Controls.Count > 1)
                            {
                                firstBase = item;
                                break;
                            }
                        }
                        if (firstBase != null)
                        {
                            curOverGroupName = firstBase.Name;
                            refreshGroupInfo(firstBase.Controls[0]);
                        }
                        else if (this.MainForm != null)
                        {
                            this.MainForm.Refresh("SetBookInfo", new object[] { "" });
                        }
                    }
                    root.Visible = false;
                }

            }
        }
        /// <summary>
        /// 设置鼠标悬浮对象为非悬浮
        /// </summary>
        private void SetHoverSelect()
        {

            // Each name is cleared before the repaint so that the old item is drawn unselected.
            // curSelectName is not changed here, and callers set it next.
            if (curSelectName == "group" && !string.IsNullOrEmpty(curOverGroupName))
            {
                DuiBaseControl groupItem = getGroupByName(curOverGroupName);
                curOverGroupName = "";
                // The group's header row at index 0 is the one that gets repainted.
                if (groupItem != null && groupItem.Controls.Count >= 1)
                {
                    DuiBaseControl group = groupItem.Controls[0];
                    refreshGroupInfo(group);
                }
            }
            if (curSelectName == "book" && !string.IsNullOrEmpty(curOverBookMD))
            {
                DuiBaseControl item = getItemByMd(curOverBookMD);
                curOverBookMD = "";
                if (item != null)
                {
                    refreshBookItemInfo(item);
                }
            }
        }


        /// <summary>
        /// 设置图书的下载状态
        /// </summary>
        /// <param name="MD"></param>
        /// <param name="IsDowning"></param>
        public void setBookItemIsDowning(string MD, bool IsDowning)
        {
            // Stores the download flag on the row's tag so later repaints keep the animation
            // running or stopped, then repaints the row and the list. MDs without a row are
            // ignored.
            DuiBaseControl item = getItemByMd(MD);
            if (item != null && item.Tag != null)
            {
                TagItemInfo tag = (TagItemInfo)item.Tag;
                tag.downing = IsDowning;
                refreshBookItemInfo(item);
                RefreshList();
            }
        }
        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void itemC_MouseLeave(object sender, EventArgs e)
        {
            // Clears the row's hover flag and repaints it; a selected row keeps its selected look.
            if (sender != null)
            {
                DuiBaseControl itemC = (DuiBaseControl)sender;
                if (itemC.Tag != null)
                {
                    TagItemInfo tag = (TagItemInfo)itemC.Tag;
                    tag.isHover = false;
                    refreshBookItemInfo(itemC);
                }
            }
        }
        /// <summary>
        /// Sets the row's hover flag and repaints it.
        /// </summary>
        private void itemC_MouseEnter(object sender, EventArgs e)
        {
            if (sender != null)
            {
                DuiBaseControl itemC = (DuiBaseControl)sender;
                if (itemC.Tag != null)
                {
                    TagItemInfo tag = (TagItemInfo)itemC.Tag;
                    tag.isHover = true;
                    refreshBookItemInfo(itemC);
                }
            }
        }
        /// <summary>
        /// A single click selects the book after clearing the previous selection. A double click
        /// queues only this book for download, and only if it still exists locally.
        /// </summary>
        private void itemC_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                DuiBaseControl itemC = (DuiBaseControl)sender;
                if (itemC.Tag != null)
                {
                    TagItemInfo tag = (TagItemInfo)itemC.Tag;
                    if (e.Clicks == 1)
                    {
                        SetHoverSelect();
                        curOverBookMD = tag.ItemKey;
                        curSelectName = "book";
                        refreshBookItemInfo(itemC);
                    }
                    else if (e.Clicks == 2)
                    {
                        if (MelneVik.LocalManage.isExistsByMd(tag.ItemKey))
                        {
                            List<string> mds = new List<string>();
                            mds.Add(tag.ItemKey);
                            Downloader.BookDownloader.EnqueueBooks(mds);
                        }
                    }
                }
            }
        }
                    

        /// <summary>
        /// The hover flag belongs to the group root, which is the header's parent, and the header
        /// is what gets repainted.
        /// </summary>
        void topC_MouseLeave(object sender, EventArgs e)
        {
            if (sender != null)
            {
                DuiBaseControl topC = (DuiBaseControl)sender;
                if (topC.Parent != null)
                {
                    DuiBaseControl root = (DuiBaseControl)topC.Parent;
                    if (root.Tag != null)
                    {
                        TagGroupInfo tag = (TagGroupInfo)root.Tag;
                        tag.isHover = false;
                        refreshGroupInfo(topC);
                    }
                }
            }
        }
        /// <summary>
        /// Marks the group under the mouse as hovered and repaints its header.
        /// </summary>
        void topC_MouseEnter(object sender, EventArgs e)
        {
            if (sender != null)
            {
                DuiBaseControl topC = (DuiBaseControl)sender;
                if (topC.Parent != null)
                {
                    DuiBaseControl root = (DuiBaseControl)topC.Parent;
                    if (root.Tag != null)
                    {
                        TagGroupInfo tag = (TagGroupInfo)root.Tag;
                        tag.isHover = true;
                        refreshGroupInfo(topC);
                    }
                }
            }
        }
        /// <summary>
        /// A single click selects the group. A double click queues every book of that group type
        /// for download, and only when there is at least one.
        /// </summary>
        void topC_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                DuiBaseControl topC = (DuiBaseControl)sender;
                if (topC.Parent != null)
                {
                    DuiBaseControl root = (DuiBaseControl)topC.Parent;
                    if (root.Tag != null)
                    {
                        TagGroupInfo tag = (TagGroupInfo)root.Tag;
                        if (e.Clicks == 1)
                        {
                            SetHoverSelect();
                            curOverGroupName = tag.Name;
                            curSelectName = "group";
                            refreshGroupInfo(topC);
                        }
                        else if (e.Clicks == 2)
                        {
                            List<Book> books = LocalManage.getByType(tag.Name);
                            if (books.Count > 0)
                            {
                                List<string> mds = LocalManage.getBooksMd(books);
                                Downloader.BookDownloader.EnqueueBooks(mds);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The button's parent is the header row, held in c, and the header's parent, held in topC,
        /// is the group root that carries TagGroupInfo. The style is toggled between "open" and
        /// "close", and refreshGroupInfo then resizes the root before the list is refreshed.
        /// </summary>
        private void btnOpenClose_MouseClick(object sender, MouseEventArgs e)
        {
            if (sender != null)
            {
                DuiButton btn = (DuiButton)sender;
                if (btn.Parent != null)
                {
                    DuiBaseControl c = (DuiBaseControl)btn.Parent;
                    if (c != null && c.Parent != null)
                    {
                        DuiBaseControl topC = (DuiBaseControl)c.Parent;
                        if (topC.Tag != null)
                        {
                            TagGroupInfo tag = (TagGroupInfo)topC.Tag;
                            if (tag.OpenCloseStyle == "open")
                            {
                                tag.OpenCloseStyle = "close";
                            }
                            else
                            {
                                tag.OpenCloseStyle = "open";
                            }
                            refreshGroupInfo(c);
                            RefreshList();
                            Application.DoEvents();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Disposes the component container when there is one before the base list box disposes
        /// itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ((components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }


    }
}
