/*
 * Shows one book's chapters as a scrollable list of rows, with a filter menu, an order toggle and
 * a highlight for the last-read chapter. The host's refresh keys lead to init or reloadList, which
 * call setList; a worker thread from ThreadHelp then queues dLoadList onto the list box's UI
 * thread through BeginInvoke. dLoadList builds the rows from getNewChapterList and keeps CmdList
 * parallel to Listbox.Items, so that index i in CmdList is row i. A row click goes through Select
 * and InitStaus to ReadTo. ReadTo stamps read time and offset on the book, tells the host, can
 * rebuild the list, and saves the book on another worker thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LayeredSkin.DirectUI;
using CCWin.SkinControl;
using MelneVik;
using YouBook.Properties;
using Tools;
using Downloader;

namespace YouBook.UC
{
    /// <summary>
    /// 章节导航栏
    /// </summary>
    public class ChapterListUC : BasicUC
    {
        /// <summary>
        /// Signature of dLoadList, so it can be queued with Listbox.BeginInvoke.
        /// </summary>
        public delegate void loadList(bool isAction);
        /// <summary>
        /// MD key of the book on screen. Empty means none, and reloadList empties it to force init
        /// past its same-book check.
        /// </summary>
        public string BookMd;

        /// <summary>
        /// 书的CmdList(MD5)
        /// </summary>
        List<string> CmdList;

        /// <summary>
        /// CMD of the highlighted or last-read chapter, empty when none. getNewChapterList
        /// overwrites it on each load, and Select and InitStaus set it on a click.
        /// </summary>
        string LastCmd;
        /// <summary>
        /// Offset used to split read rows from unread rows. getNewChapterList first copies it from
        /// the book, then replaces it with the last-read chapter's Offset, and a row click sets it
        /// to that row's Offset.
        /// </summary>
        int lastReadOffSet;
        /// <summary>
        /// 书本
        /// </summary>
        Book book;
        /// <summary>
        /// 当前筛选类型
        /// 0:章节位置;1:进度;2:位置
        /// </summary>
        int SelectMenu;
        /// <summary>
        /// 当前排序类型
        /// 0:正序;1:倒序
        /// </summary>
        int OrderType;
        /// <summary>
        /// 更新列表
        /// </summary>
        IAsyncResult iAsync;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;

        private CCWin.SkinControl.SkinButton btnOrderBy;
        private CCWin.SkinControl.SkinButton btnSelectMenu;
        private LayeredSkin.Controls.LayeredListBox Listbox;
        private LayeredSkin.Controls.LayeredPanel layeredPanel1;
        private CCWin.SkinControl.SkinContextMenuStrip SelectMenuItem;
        /// <summary>
        /// The three filter items map to filter indices 0, 1 and 2 in setSelectMenu, and each click
        /// handler calls setSelectMenu with its own index.
        /// </summary>
        private ToolStripMenuItem 最近更新2ToolStripMenuItem;
        private ToolStripMenuItem 阅读进度2ToolStripMenuItem;
        private ToolStripMenuItem 阅读位置2ToolStripMenuItem;
        private LayeredSkin.Controls.LayeredBaseControl layeredBaseControl1;

        /// <summary>
        /// The filter starts at 1 (progress) and OrderType keeps its default 0 (ascending). The
        /// buttons only show these values once ChapterListUC_Load runs.
        /// </summary>
        public ChapterListUC()
        {
            BookMd = "";
            CmdList = new List<string>();
            LastCmd = "";
            SelectMenu = 1;
            InitializeComponent();
        }
        /// <summary>
        /// Does nothing when the key is empty or no host is attached. For both keys, data[0] is the
        /// book's MD key.
        /// </summary>
        public override void refresh(string key, params object[] data)
        {
            if (!string.IsNullOrEmpty(key) && main != null)
            {
                if (key == "InitUC")//初始化对象
                {
                    if (data != null && data.Length > 0)
                    {
                        // A first load clears earlier rows and records read progress for the
                        // chapter it selects (isAction true).
                        init(data[0].ToString(), true, true);
                    }
                }
                if (key == "ReloadChapterList")//重新加载列表
                {
                    if (data != null && data.Length > 0)
                    {
                        reloadList(data[0].ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 筛选MD5的书
        /// </summary>
        public void init(string _md, bool isClearPrev, bool isAction)
        {
            // Calling again with the same key does nothing, which is why reloadList blanks BookMd
            // first.
            if (BookMd != _md)
            {
                book = LocalManage.getByMd(_md);
                LastCmd = "";
                // Reapplies the current filter and order so the button text and images match the
                // new book.
                setSelectMenu(SelectMenu);
                setOrder(OrderType);
                // With an empty CmdList, dLoadList finds no old rows to reuse and builds every row
                // anew.
                if (isClearPrev)//删除所有列表
                {
                    CmdList.Clear();
                }
                if (book != null)
                {
                    BookMd = _md;
                    setList(isAction);
                }
                else
                {
                    // With no book found, BookMd keeps its old value and only the rows are
                    // cleared.
                    Listbox.Items.Clear();
                }
            }
        }

        /// <summary>
        /// 重新加载列表
        /// </summary>
        /// <param name="_md"></param>
        public void reloadList(String _md)
        {
            // Only the book on screen is reloaded. The list is rebuilt without recording progress
            // (isAction false).
            if (_md == BookMd)
            {
                BookMd = "";
                init(_md, true, false);
            }
        }

        /// <summary>
        /// 返回显示列表
        /// </summary>
        /// <returns></returns>
        List<Chapter> getNewChapterList(out  List<String> cmdList)
        {
            // Deleted chapters are skipped. The rest are filtered by SelectMenu, measured against
            // the book's saved offset. Example with saved offset 500 and chapter offsets 0, 300,
            // 500 and 800: mode 0 keeps all four, mode 1 keeps 500 and 800, and mode 2 keeps 0,
            // 300 and 500. Any other mode keeps none. The returned chapter list and cmdList share
            // one order.
            List<Chapter> listAll = book.ChapterList;
            int fullCount = listAll.Count;
            lastReadOffSet = book.lastReadOffSet;
            List<Chapter> result = new List<Chapter>();
            cmdList = new List<string>();
            // Placeholder that stays unchanged when no chapter has a positive ReadTicks.
            Chapter lastReadChapter = new Chapter();
            // With no chapters, LastCmd and lastReadOffSet keep their earlier values.
            if (fullCount > 0)//有目录
            {
                long maxValue = 0;
                for (int i = 0; i < fullCount; i++)
                {
                    Chapter temp = listAll[i];
                    if(temp.IsDel){
                        continue;
                    }
                    // Runs before the filter, so the last-read chapter can be one that the filter
                    // drops. A strict comparison means the first chapter with the highest
                    // ReadTicks wins a tie.
                    if (maxValue < temp.ReadTicks)
                    {
                        //当最后更新大于当前记录
                        maxValue = temp.ReadTicks;
                        lastReadChapter = temp;
                    }
                    switch (SelectMenu)
                    {
                        case 0://最新更新
                            cmdList.Add(temp.CMD);
                            result.Add(temp);
                            break;
                        case 1://进度
                            if (temp.Offset < lastReadOffSet)
                            {
                                // This continue skips to the next chapter, not just out of the
                                // switch.
                                continue;
                            }
                            cmdList.Add(temp.CMD);
                            result.Add(temp);
                            break;
                        case 2://位置
                            if (temp.Offset <= lastReadOffSet)
                            {
                                cmdList.Add(temp.CMD);
                                result.Add(temp);
                            }
                            break;
                    }
                }
                // ReadTo stamps the chosen chapter with the current ticks, so after a click the
                // clicked chapter becomes the one picked here.
                if (lastReadChapter.ReadTicks > 0)
                {
                    LastCmd = lastReadChapter.CMD;
                    lastReadOffSet = lastReadChapter.Offset;
                }
                else
                {
                    LastCmd = "";
                    lastReadOffSet = 0;
                }

            }
            // Both lists are reversed together, so the CMD at index i still belongs to the chapter
            // at index i.
            if (OrderType == 1)
            {
                result.Reverse();
                cmdList.Reverse();
            }
            return result;
        }

        /// <summary>
        /// 找到当前item
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        DuiBaseControl getItemByCmd(string cmd)
        {
            // Relies on CmdList and Listbox.Items being index-aligned. Returns null when the CMD
            // is not listed.
            int index = getIndexByCmd(cmd);
            if (index >= 0)
            {
                return Listbox.Items[index];
            }
            return null;
        }

        int getIndexByCmd(string cmd)
        {
            // Gives -1 when absent. If CMDs repeat, the first match wins.
            return CmdList.IndexOf(cmd);
        }

        /// <summary>
        /// 设置小说章节列表
        /// </summary>
        public void setList(bool isAction)
        {
            // The worker thread only marshals dLoadList back to the control's thread. All control
            // access happens there.
            ThreadHelp th = new ThreadHelp(null, null, null, 1);
            th.QueueWorkItem<bool>(new Action<bool>(setListWorker), isAction);
            th.Start();
        }

        void setListWorker(bool isAction)
        {
            setListForThread(isAction);
        }

        /// <summary>
        /// 设置小说章节列表(线程执行控件线程)
        /// </summary>
        public void setListForThread(object obj)
        {
            // The argument must be a boxed bool. setListWorker always passes one.
            bool isAction = (bool)obj;
            // Blocks this worker until an earlier queued load has finished on the UI thread, then
            // queues the next one.
            if (iAsync != null && !iAsync.IsCompleted)
            {
                Listbox.EndInvoke(iAsync);
            }
            //启动异步方法
            iAsync = Listbox.BeginInvoke(new loadList(dLoadList), new object[] { isAction });
        }

        /// <summary>
        /// 设置小说章节列表(控件线程执行)
        /// </summary>
        public void dLoadList(bool isAction)
        {
            // Becomes the new CmdList only after the rows are built, because old rows are looked
            // up through the old CmdList.
            List<String> array;
            List<Chapter> list = getNewChapterList(out array);//取内存中章节(非最新)
            // Every row is 40 px high. Row i sits at y = i * 40, so row 3 is at 120.
            Size size = new Size(Listbox.Size.Width, 40);//单个对象高度
            if (list.Count > 0)
            {
                DuiBaseControl[] items = new DuiBaseControl[list.Count];
                // The old rows are copied out before clearing, so rows whose CMD was already
                // listed can be reused instead of rebuilt.
                DuiBaseControl[] oldItems = new DuiBaseControl[Listbox.Items.Count];
                Listbox.Items.CopyTo(oldItems, 0);
                Listbox.Items.Clear();
                int length0 = list.Count;
                int lststcount = CmdList.Count;
                try
                {
                    Image nml = Resources.ReadStaues_No;
                    Image moe = Resources.ReadStaues_Yes;

                    for (int i = 0; i < length0; i++)
                    {
                        Chapter item = list[i];

                        DuiBaseControl DBC = null;
                        DuiLabel lbTitle = null;
                        DuiLabel lbTime = null;
                        DuiPictureBox ReadStaues = null;
                        DuiLabel lbDT = null;
                        if (lststcount > 0)
                        {
                            int pdIndex = getIndexByCmd(item.CMD);
                            // pdIndex comes from the old CmdList, which still matches oldItems at
                            // this point.
                            DBC = pdIndex < 0 ? null : oldItems[pdIndex];
                        }
                        if (DBC == null)
                        {
                            // A new row holds four children in a fixed order: title, date, read
                            // mark and status icon. InitStaus and the mouse handlers read them by
                            // these indexes.
                            DBC = new DuiBaseControl();

                            #region 标题
                            lbTitle = new DuiLabel();
                            lbTitle.Size = new Size(size.Width - 30, 18);
                            lbTitle.Text = item.Title;
                            // The title sits higher, at y 2 instead of 6, when the first font
                            // looked up at start is installed.
                            if (BookDownloader.IsFontInstalled)
                            {
                                lbTitle.Location = new Point(3, 2);
                            }
                            else
                            {
                                lbTitle.Location = new Point(3, 6);
                            }
                            lbTitle.TextAlign = ContentAlignment.MiddleLeft;
                            lbTitle.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            // The title's Tag holds a bool selected flag. It is false for new
                            // rows, and the hover handlers cast it.
                            lbTitle.Tag = false;
                            #endregion

                            #region 时间
                            lbDT = new DuiLabel();
                            lbDT.Size = new Size(size.Width - 37, 16);
                            // A DownTicks of 0 shows the not-downloaded text. Otherwise the ticks
                            // are shown as month-day hour:minute.
                            String dtTime = "暂未下载";
                            if (item.DownTicks > 0)
                            {
                                DateTime dt = new DateTime(item.DownTicks);
                                dtTime = String.Format("{0:MM-dd HH:mm}", dt);
                            }
                            lbDT.Text = dtTime;
                            lbDT.Location = new Point(3, 25);
                            lbDT.ForeColor = Color.FromArgb(180, 180, 180);
                            lbDT.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                            lbDT.TextAlign = ContentAlignment.MiddleRight;
                            lbDT.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAlias;
                            #endregion

                            #region 读到标记
                            lbTime = new DuiLabel();
                            lbTime.Size = new Size(40, 16);
                            lbTime.Location = new Point(18, 25);
                            lbTime.ForeColor = Color.FromArgb(120, 120, 120);
                            lbTime.TextAlign = ContentAlignment.MiddleLeft;
                            lbTime.TextRenderMode = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                            #endregion

                            #region 读到状态
                            ReadStaues = new DuiPictureBox();
                            ReadStaues.Size = new Size(11, 12);
                            ReadStaues.Location = new Point(5, 26);
                            #endregion

                            DBC.Controls.Add(lbTitle);//标题
                            DBC.Controls.Add(lbDT);//时间
                            DBC.Controls.Add(lbTime);//读到标记
                            DBC.Controls.Add(ReadStaues);

                            DBC.Size = new Size(size.Width - 30, size.Height);
                            DBC.Location = new Point(15, i * size.Height);
                            // The row's Tag is its Chapter. The click handler and InitStaus read
                            // it back.
                            DBC.Tag = item;

                            DBC.MouseEnter += new EventHandler(DBC_MouseEnter);
                            DBC.MouseLeave += new EventHandler(DBC_MouseLeave);
                            DBC.MouseClick += new EventHandler<DuiMouseEventArgs>(DBC_MouseClick);
                        }
                        else
                        {
                            // A reused row keeps the Tag and handlers it got when built. Only its
                            // background and date text are reset, and the date uses a longer
                            // format with year and prefix.
                            DBC.BackColor = Color.White;
                            var controlskey = DBC.Controls;
                            lbTitle = (DuiLabel)controlskey[0];
                            lbDT = (DuiLabel)controlskey[1];
                            lbTime = (DuiLabel)controlskey[2];
                            ReadStaues = (DuiPictureBox)controlskey[3];
                            String dtTime = "暂未下载";
                            if (item.DownTicks > 0)
                            {
                                DateTime dt = new DateTime(item.DownTicks);
                                dtTime = String.Format("更新:{0:yyyy-MM-dd HH:mm}", dt);
                            }
                            lbDT.Text = dtTime;
                        }
                        // Every row except the first gets a 1 px top border as a separator.
                        if (i > 0)
                        {
                            DBC.Borders.TopColor = Color.FromArgb(225, 230, 233);
                            DBC.Borders.TopWidth = 1;
                        }
                        // Compares against the last-read chapter's offset. With offset 500, a
                        // chapter at 800 gets the blue title, the next-chapter mark and the Yes
                        // icon, while chapters at 500 or 300 get the grey read style.
                        if (item.Offset > lastReadOffSet)//大于最后一次阅读位置象
                        {
                            lbTitle.ForeColor = Color.FromArgb(68, 108, 203);
                            lbTitle.Font = new System.Drawing.Font("微软雅黑", 10.2F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));

                            lbTime.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                            lbTime.ForeColor = Color.FromArgb(100, 100, 100);
                            lbTime.Text = "下一章";

                            ReadStaues.BackgroundImage = moe;
                        }
                        else
                        {
                            lbTitle.ForeColor = Color.FromArgb(180, 180, 180);
                            lbTitle.Font = new System.Drawing.Font("微软雅黑", 9.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));

                            lbTime.Font = new System.Drawing.Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
                            lbTime.ForeColor = Color.FromArgb(150, 150, 150);
                            lbTime.Text = "已读";

                            ReadStaues.BackgroundImage = nml;
                        }
                        items[i] = DBC;
                    }
                }
                catch (System.Exception e2)
                {
                    Utils.ReportError("dLoadList()方法异常", LocalManage.ErrorMessage(e2));
                }
                Listbox.Items.AddRange(items);
                // From here on, CmdList matches the new rows again.
                CmdList = array;

                // With no read history, the first row in the current order is selected.
                if (String.IsNullOrEmpty(LastCmd) && Listbox.Items.Count > 0)
                {
                    LastCmd = list[0].CMD;
                }
                //设备焦点到最后阅读
                if (!String.IsNullOrEmpty(LastCmd))
                {
                    int itemIndex = getIndexByCmd(LastCmd);
                    if (itemIndex >= 0 && CmdList.Count > itemIndex)
                    {
                        // Selects the row. Progress is recorded only when isAction is true, and
                        // isReload is false, so this does not start another load.
                        InitStaus(itemIndex, true, isAction, false);
                    }
                    if (itemIndex < 0)
                    {
                        itemIndex = 0;
                    }
                    // ListTop is the scroll offset in pixels, 0 or negative. The steps below keep
                    // the selected row on screen.
                    int y0 = Listbox.ListTop;
                    if (itemIndex > 0)
                    {
                        // Number of whole rows that fit. A 384 px box with 40 px rows gives
                        // floor(9.6) = 9.
                        double len_ = (float)this.Listbox.Height / size.Height;
                        int itemCount2 = (int)Math.Floor(len_);
                        if (itemIndex >= CmdList.Count)
                        {
                            itemIndex = CmdList.Count - 1;
                        }
                        int y02 = itemIndex - itemCount2;
                        int max_y = -size.Height * itemIndex;
                        int min_y = -size.Height * y02;
                        // Example with 9 visible rows, 30 rows and the selection at 20: max_y =
                        // -800 and min_y = -440. From y0 = 0 it becomes -760, putting row 19 at
                        // the top. From y0 = -1000 it becomes -480, putting the row near the
                        // bottom. An offset already inside the range is kept.
                        if (y0 > min_y || y0 < max_y)//判断当前滚动条的值是否合法
                        {
                            if (y0 > min_y)
                            {
                                y0 = (-size.Height * (itemIndex - 1));
                            }
                            if (y0 < max_y)
                            {
                                y0 = -size.Height * (y02 + 1);
                            }
                            if (y0 > 0)
                            {
                                y0 = 0;
                            }
                            // The list never scrolls further than two rows before the end. With 30
                            // rows that limit is -1120.
                            if (y0 < (CmdList.Count - 2) * -size.Height)
                            {
                                y0 = (CmdList.Count - 2) * -size.Height;
                            }
                        }
                    }
                    else
                    {
                        // A selection at index 0, or a last-read CMD not in the list, scrolls to
                        // the top.
                        y0 = 0;
                    }
                    Listbox.ListTop = y0;
                }
            }
            else
            {
                // An empty filtered result clears the rows and CmdList but leaves LastCmd as set.
                CmdList = array;
                Listbox.Items.Clear();
            }
            Listbox.RefreshList();
        }

        /// <summary>
        /// The hover colour is applied only to rows whose title Tag is false, so a selected row
        /// keeps its highlight.
        /// </summary>
        void DBC_MouseEnter(object sender, EventArgs e)//未选中背景色
        {
            DuiBaseControl DBC = (DuiBaseControl)sender;
            if (DBC.Controls.Count < 1) return;
            DuiLabel title = (DuiLabel)DBC.Controls[0];
            bool isSelect = (bool)title.Tag;
            if (!isSelect)
            {
                DBC.BackColor = Color.FromArgb(236, 236, 236);
            }
        }
        void DBC_MouseLeave(object sender, EventArgs e)
        {
            DuiBaseControl DBC = (DuiBaseControl)sender;
            if (DBC.Controls.Count < 1) return;
            DuiLabel title = (DuiLabel)DBC.Controls[0];
            bool isSelect = (bool)title.Tag;
            if (!isSelect)
            {
                DBC.BackColor = Color.White;
            }
        }
        void DBC_MouseClick(object sender, MouseEventArgs e)
        {
            DuiBaseControl DBC = (DuiBaseControl)sender;
            Chapter c = (Chapter)DBC.Tag;
            // Set before Select so that the rebuild triggered by the click styles rows against the
            // clicked chapter.
            lastReadOffSet = c.Offset;
            // Clicking the row that is already current does nothing more.
            if (c.CMD != LastCmd)
            {
                Select(c.CMD, true);
            }
        }

        /// <summary>
        /// 选择章节
        /// </summary>
        /// <param name="_cmd">章节key</param>
        /// <param name="isreloadList">是否重新加载</param>
        public void Select(string _cmd, bool isreloadList)
        {
            // The previous row is unhighlighted first. Its progress is not recorded because
            // isSelected is false.
            int olditemIndex = -1;
            if (!string.IsNullOrEmpty(LastCmd))
            {
                olditemIndex = getIndexByCmd(LastCmd);
                if (olditemIndex >= 0 && Listbox.Items.Count > olditemIndex)
                {
                    InitStaus(olditemIndex, false, true, isreloadList);
                }
            }
            // Runs even when no row matched the old LastCmd. A new row that is found gets its
            // progress recorded and may trigger a rebuild.
            olditemIndex = getIndexByCmd(_cmd);
            if (olditemIndex >= 0 && Listbox.Items.Count > olditemIndex)
            {
                InitStaus(olditemIndex, true, true, isreloadList);
            }
            // Stored even when the CMD has no row, for example when the filter hides it.
            LastCmd = _cmd;
        }

        /// <summary>
        /// 选中样式
        /// </summary>
        /// <param name="index"></param>
        void InitStaus(int index, bool isSelected, bool readProgress, bool isReload)
        {
            // Callers check that the index is within Listbox.Items. Rows with fewer than the four
            // expected children are left untouched.
            DuiBaseControl DBC = Listbox.Items[index];
            if (DBC.Controls.Count < 4)
            {
                return;
            }
            DuiLabel lbTitle = (DuiLabel)DBC.Controls[0];
            if (isSelected)
            {
                // Alpha 200 gives a slightly transparent highlight.
                DBC.BackColor = Color.FromArgb(200, 228, 220, 255);
                Chapter chapter = (Chapter)DBC.Tag;
                if (readProgress)//是否读进度
                {
                    // Progress is recorded before the row is restyled. When isReload is true, this
                    // queues a rebuild that will replace these rows.
                    ReadTo(chapter, BookMd, isReload);
                }
                lbTitle.ForeColor = Color.FromArgb(60, 72, 167);
                lbTitle.Font = new System.Drawing.Font("微软雅黑", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
                // The true Tag stops the hover handlers from overwriting the selection background.
                lbTitle.Tag = true;
                LastCmd = chapter.CMD;
            }
            else
            {
                DBC.BackColor = Color.White;
                lbTitle.Tag = false;
            }
        }
        /// <summary>
        /// 阅读到当前章节
        /// </summary>
        /// <param name="ch"></param>
        void ReadTo(Chapter ch, String _md, bool isReload)
        {
            // The chapter and the book get the same timestamp. This makes the chapter the newest
            // read, which getNewChapterList uses to pick LastCmd.
            ch.ReadTicks = book.lastReadTicks = DateTime.Now.Ticks;
            // Also moves the filter threshold, so in progress mode the next load drops chapters
            // before this one.
            book.lastReadOffSet = ch.Offset;
            if (main != null)
            {
                main.Refresh("UpdateBookByMD", new object[] { _md });
            }
            if (isReload)
            {
                // Queues an asynchronous rebuild. It runs after this method returns.
                setList(false);
            }
            // Saving runs on a worker thread, while the UI thread can keep reading and changing
            // the same Book object.
            ThreadHelp th = new ThreadHelp(null, null, null, 1);//保存书，不影响UI线程
            th.QueueWorkItem<Book>(new Action<Book>(SaveBook), book);
            th.Start();
            if (main != null)
            {
                // Passes the MD key, the chapter CMD and false to the host.
                main.Refresh("FlushChapterList", new object[] { _md, ch.CMD, false });
            }
        }

        /// <summary>
        /// 保存书
        /// </summary>
        void SaveBook(Book b)
        {
            // Saves the chapter list under the book's BKey, then saves all books.
            LocalManage.saveCsByKey(b.BKey, b.ChapterList);
            LocalManage.SaveBooks();
        }

        /// <summary>
        /// 当前筛选类型
        /// 0:章节位置;1:进度;2:位置
        /// </summary>
        public void setSelectMenu(int index)
        {
            // All three check images are cleared first, so exactly one item is marked for indexes
            // 0 to 2. Any other index leaves none marked and the button text empty, yet is still
            // stored, so getNewChapterList then returns no chapters.
            最近更新2ToolStripMenuItem.Image = null;
            阅读进度2ToolStripMenuItem.Image = null;
            阅读位置2ToolStripMenuItem.Image = null;
            String selmsg = "";
            switch (index)
            {
                case 0://时间
                    selmsg = 最近更新2ToolStripMenuItem.Text;
                    最近更新2ToolStripMenuItem.Image = Resources.Popoup_1;
                    break;
                case 1://进度
                    selmsg = 阅读进度2ToolStripMenuItem.Text;
                    阅读进度2ToolStripMenuItem.Image = Resources.Popoup_1;
                    break;
                case 2://位置
                    selmsg = 阅读位置2ToolStripMenuItem.Text;
                    阅读位置2ToolStripMenuItem.Image = Resources.Popoup_1;
                    break;
            }
            SelectMenu = index;
            btnSelectMenu.Text = selmsg;
        }
        /// <summary>
        /// 打开选择筛选器
        /// </summary>
        private void btnSelectMenu_Click(object sender, EventArgs e)
        {
            // The menu opens just below the filter button, shifted 5 px left.
            this.SelectMenuItem.Show(this.btnSelectMenu, new Point(-5, this.btnSelectMenu.Size.Height));
        }
        /// <summary>
        /// 筛选器分类-最近更新
        /// </summary>
        private void 最近更新ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            setSelectMenu(0);
            // Menu changes rebuild the list without recording progress.
            setList(false);
        }
        /// <summary>
        /// 筛选器分类-阅读进度
        /// </summary>
        private void 阅读进度ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            setSelectMenu(1);
            setList(false);
        }
        /// <summary>
        /// 筛选器分类-阅读位置
        /// </summary>
        private void 阅读位置ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            setSelectMenu(2);
            setList(false);
        }
        /// <summary>
        /// 当前排序方式
        /// 0:正序;1:倒序;
        /// </summary>
        public void setOrder(int index)
        {
            // Only 0 and 1 change OrderType. Another index keeps the old order but blanks the
            // button text.
            String selmsg = "";
            switch (index)
            {
                case 0://正序
                    selmsg = "正序";
                    OrderType = index;
                    btnOrderBy.NormlBack = Resources.za_2;
                    btnOrderBy.MouseBack = Resources.za_1;
                    btnOrderBy.DownBack = Resources.za_1;
                    break;
                case 1://倒序
                    selmsg = "倒序";
                    OrderType = index;
                    btnOrderBy.NormlBack = Resources.az_2;
                    btnOrderBy.MouseBack = Resources.az_1;
                    btnOrderBy.DownBack = Resources.az_1;
                    break;
            }
            btnOrderBy.Text = selmsg;
        }
        /// <summary>
        /// 排序按钮
        /// </summary>
        private void btnOrderBy_Click(object sender, EventArgs e)
        {
            // Flips between ascending and descending, then rebuilds without recording progress.
            switch (OrderType)
            {
                case 0://正序
                    setOrder(1);
                    break;
                case 1://倒序
                    setOrder(0);
                    break;
            }
            setList(false);
        }
        /// <summary>
        /// 加载
        /// </summary>
        private void ChapterListUC_Load(object sender, EventArgs e)
        {
            // Shows the starting filter and order on the buttons once the control loads.
            setSelectMenu(SelectMenu);
            setOrder(OrderType);
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the designer container's components, such as the context menu, before the base
            // class cleans up.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChapterListUC));
            this.Listbox = new LayeredSkin.Controls.LayeredListBox();
            this.layeredPanel1 = new LayeredSkin.Controls.LayeredPanel();
            this.btnOrderBy = new CCWin.SkinControl.SkinButton();
            this.btnSelectMenu = new CCWin.SkinControl.SkinButton();
            this.SelectMenuItem = new CCWin.SkinControl.SkinContextMenuStrip(this.components);
            this.最近更新2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.阅读进度2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.阅读位置2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layeredBaseControl1 = new LayeredSkin.Controls.LayeredBaseControl();
            this.layeredPanel1.SuspendLayout();
            this.SelectMenuItem.SuspendLayout();
            this.SuspendLayout();
            // 
            // Listbox
            // 
            this.Listbox.AutoFocus = true;
            this.Listbox.BackColor = System.Drawing.Color.Transparent;
            this.Listbox.Borders.BottomColor = System.Drawing.Color.Silver;
            this.Listbox.Borders.BottomWidth = 0;
            this.Listbox.Borders.LeftColor = System.Drawing.Color.Silver;
            this.Listbox.Borders.LeftWidth = 0;
            this.Listbox.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.Listbox.Borders.RightWidth = 1;
            this.Listbox.Borders.TopColor = System.Drawing.Color.Silver;
            this.Listbox.Borders.TopWidth = 0;
            this.Listbox.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("Listbox.Canvas")));
            this.Listbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Listbox.EnabledMouseWheel = true;
            this.Listbox.ItemSize = new System.Drawing.Size(290, 180);
            this.Listbox.ListTop = 0;
            this.Listbox.Location = new System.Drawing.Point(0, 40);
            this.Listbox.Name = "Listbox";
            this.Listbox.Orientation = LayeredSkin.Controls.ListOrientation.Vertical;
            this.Listbox.RollSize = 80;
            this.Listbox.ScrollBarBackColor = System.Drawing.Color.Transparent;
            this.Listbox.ScrollBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(239)))), ((int)(((byte)(248)))));
            this.Listbox.ScrollBarHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(215)))), ((int)(((byte)(235)))));
            this.Listbox.ScrollBarWidth = 10;
            this.Listbox.ShowScrollBar = true;
            this.Listbox.Size = new System.Drawing.Size(300, 384);
            this.Listbox.SmoothScroll = true;
            this.Listbox.TabIndex = 16;
            this.Listbox.Ulmul = false;
            this.Listbox.Value = 0;
            // 
            // layeredPanel1
            // 
            this.layeredPanel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.layeredPanel1.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.layeredPanel1.Borders.BottomWidth = 1;
            this.layeredPanel1.Borders.LeftColor = System.Drawing.Color.White;
            this.layeredPanel1.Borders.LeftWidth = 15;
            this.layeredPanel1.Borders.RightColor = System.Drawing.Color.White;
            this.layeredPanel1.Borders.RightWidth = 15;
            this.layeredPanel1.Borders.TopColor = System.Drawing.Color.Empty;
            this.layeredPanel1.Borders.TopWidth = 1;
            this.layeredPanel1.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("layeredPanel1.Canvas")));
            this.layeredPanel1.Controls.Add(this.layeredBaseControl1);
            this.layeredPanel1.Controls.Add(this.btnOrderBy);
            this.layeredPanel1.Controls.Add(this.btnSelectMenu);
            this.layeredPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.layeredPanel1.Location = new System.Drawing.Point(0, 0);
            this.layeredPanel1.Name = "layeredPanel1";
            this.layeredPanel1.Size = new System.Drawing.Size(300, 40);
            this.layeredPanel1.TabIndex = 15;
            // 
            // btnOrderBy
            // 
            this.btnOrderBy.BackColor = System.Drawing.Color.Transparent;
            this.btnOrderBy.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btnOrderBy.DownBack = null;
            this.btnOrderBy.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.btnOrderBy.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnOrderBy.IsEnabledDraw = false;
            this.btnOrderBy.Location = new System.Drawing.Point(198, 7);
            this.btnOrderBy.MouseBack = null;
            this.btnOrderBy.Name = "btnOrderBy";
            this.btnOrderBy.NormlBack = null;
            this.btnOrderBy.Size = new System.Drawing.Size(68, 30);
            this.btnOrderBy.TabIndex = 1;
            this.btnOrderBy.UseVisualStyleBackColor = false;
            this.btnOrderBy.Click += new System.EventHandler(this.btnOrderBy_Click);
            // 
            // btnSelectMenu
            // 
            this.btnSelectMenu.BackColor = System.Drawing.Color.Transparent;
            this.btnSelectMenu.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btnSelectMenu.DownBack = global::YouBook.Properties.Resources.Filter_Press;
            this.btnSelectMenu.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.btnSelectMenu.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSelectMenu.IsEnabledDraw = false;
            this.btnSelectMenu.Location = new System.Drawing.Point(15, 7);
            this.btnSelectMenu.MouseBack = global::YouBook.Properties.Resources.Filter_Hover;
            this.btnSelectMenu.Name = "btnSelectMenu";
            this.btnSelectMenu.NormlBack = global::YouBook.Properties.Resources.Filter_Normal;
            this.btnSelectMenu.Size = new System.Drawing.Size(100, 30);
            this.btnSelectMenu.TabIndex = 0;
            this.btnSelectMenu.UseVisualStyleBackColor = false;
            this.btnSelectMenu.Click += new System.EventHandler(this.btnSelectMenu_Click);
            // 
            // SelectMenuItem
            // 
            this.SelectMenuItem.AllowMerge = false;
            this.SelectMenuItem.Arrow = System.Drawing.Color.Black;
            this.SelectMenuItem.Back = System.Drawing.Color.White;
            this.SelectMenuItem.BackColor = System.Drawing.SystemColors.Control;
            this.SelectMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.SelectMenuItem.BackRadius = 4;
            this.SelectMenuItem.Base = System.Drawing.Color.White;
            this.SelectMenuItem.DropDownImageSeparator = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(220)))), ((int)(((byte)(255)))));
            this.SelectMenuItem.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.SelectMenuItem.Fore = System.Drawing.Color.Black;
            this.SelectMenuItem.HoverFore = System.Drawing.Color.Black;
            this.SelectMenuItem.ItemAnamorphosis = false;
            this.SelectMenuItem.ItemBorder = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(220)))), ((int)(((byte)(255)))));
            this.SelectMenuItem.ItemBorderShow = false;
            this.SelectMenuItem.ItemHover = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))));
            this.SelectMenuItem.ItemPressed = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(240)))), ((int)(((byte)(255)))));
            this.SelectMenuItem.ItemRadius = 4;
            this.SelectMenuItem.ItemRadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.SelectMenuItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.最近更新2ToolStripMenuItem,
            this.阅读进度2ToolStripMenuItem,
            this.阅读位置2ToolStripMenuItem});
            this.SelectMenuItem.ItemSplitter = System.Drawing.Color.FromArgb(((int)(((byte)(193)))), ((int)(((byte)(220)))), ((int)(((byte)(255)))));
            this.SelectMenuItem.Name = "SelectMenuItem";
            this.SelectMenuItem.RadiusStyle = CCWin.SkinClass.RoundStyle.None;
            this.SelectMenuItem.Size = new System.Drawing.Size(124, 70);
            this.SelectMenuItem.SkinAllColor = true;
            this.SelectMenuItem.TitleAnamorphosis = true;
            this.SelectMenuItem.TitleColor = System.Drawing.Color.White;
            this.SelectMenuItem.TitleRadius = 4;
            this.SelectMenuItem.TitleRadiusStyle = CCWin.SkinClass.RoundStyle.All;
            // 
            // 最近更新2ToolStripMenuItem
            // 
            this.最近更新2ToolStripMenuItem.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.最近更新2ToolStripMenuItem.Name = "最近更新2ToolStripMenuItem";
            this.最近更新2ToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.最近更新2ToolStripMenuItem.Text = "章节位置";
            this.最近更新2ToolStripMenuItem.Click += new System.EventHandler(this.最近更新ToolStripMenuItem1_Click);
            // 
            // 阅读进度2ToolStripMenuItem
            // 
            this.阅读进度2ToolStripMenuItem.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.阅读进度2ToolStripMenuItem.Name = "阅读进度2ToolStripMenuItem";
            this.阅读进度2ToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.阅读进度2ToolStripMenuItem.Text = "阅读进度";
            this.阅读进度2ToolStripMenuItem.Click += new System.EventHandler(this.阅读进度ToolStripMenuItem1_Click);
            // 
            // 阅读位置2ToolStripMenuItem
            // 
            this.阅读位置2ToolStripMenuItem.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.阅读位置2ToolStripMenuItem.Name = "阅读位置2ToolStripMenuItem";
            this.阅读位置2ToolStripMenuItem.Size = new System.Drawing.Size(123, 22);
            this.阅读位置2ToolStripMenuItem.Text = "阅读位置";
            this.阅读位置2ToolStripMenuItem.Click += new System.EventHandler(this.阅读位置ToolStripMenuItem1_Click);
            // 
            // layeredBaseControl1
            // 
            this.layeredBaseControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.layeredBaseControl1.Borders.BottomColor = System.Drawing.Color.Empty;
            this.layeredBaseControl1.Borders.BottomWidth = 1;
            this.layeredBaseControl1.Borders.LeftColor = System.Drawing.Color.Empty;
            this.layeredBaseControl1.Borders.LeftWidth = 1;
            this.layeredBaseControl1.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(229)))), ((int)(((byte)(229)))));
            this.layeredBaseControl1.Borders.RightWidth = 1;
            this.layeredBaseControl1.Borders.TopColor = System.Drawing.Color.Empty;
            this.layeredBaseControl1.Borders.TopWidth = 1;
            this.layeredBaseControl1.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("layeredBaseControl1.Canvas")));
            this.layeredBaseControl1.Dock = System.Windows.Forms.DockStyle.Right;
            this.layeredBaseControl1.Location = new System.Drawing.Point(299, 0);
            this.layeredBaseControl1.Name = "layeredBaseControl1";
            this.layeredBaseControl1.Size = new System.Drawing.Size(1, 40);
            this.layeredBaseControl1.TabIndex = 3;
            // 
            // ChapterListUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Listbox);
            this.Controls.Add(this.layeredPanel1);
            this.Name = "ChapterListUC";
            this.Size = new System.Drawing.Size(300, 424);
            this.Load += new System.EventHandler(this.ChapterListUC_Load);
            this.layeredPanel1.ResumeLayout(false);
            this.SelectMenuItem.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
