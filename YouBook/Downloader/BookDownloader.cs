/*
 * Downloads new chapters for a queue of books, one book at a time. EnqueueBooks adds book ids that
 * are not already queued and calls StartQueue, which runs DownloadNextBook on a worker for the
 * head of downQueue. DownloadBook refreshes the book's info, gets its chapter batches and queues
 * DownloadChapters once per batch. Results go to OnChaptersDownloaded and OnBookDownloaded, the
 * callbacks handed to ThreadHelp; OnBookDownloaded removes the finished book and starts the next
 * one. Progress is kept in the shared StatusList entries updateBook and updateChapter and in
 * totalFinished, and is shown through MainForm when it is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Amib.Threading;
using YouBook;
using MelneVik;

namespace Downloader
{
    internal class BookDownloader
    {
        /// <summary>
        /// Optional form for progress refreshes; every call to it is guarded by a null check, so
        /// downloading also runs without a form.
        /// </summary>
        internal static BasicFrm MainForm;
        // Set at start: the font looked for, and whether the first font looked up is installed.
        internal static string FontName = StringTable.LookupTable.VFrKCi2oL1(1138);
        internal static bool IsFontInstalled = false;

        /// <summary>
        /// Worker for the chapter batches of the current book; replaced on each DownloadBook call
        /// that has batches.
        /// </summary>
        private static ThreadHelp chapterThread;
        /// <summary>
        /// Worker that runs DownloadNextBook; a new one is made each time StartQueue starts the
        /// head book.
        /// </summary>
        private static ThreadHelp queueThread;
        /// <summary>
        /// Books waiting or in progress, with index 0 being the one worked on; it also serves as
        /// the lock object for queue changes.
        /// </summary>
        private static List<BookDownObject> downQueue = new List<BookDownObject>();
        /// <summary>
        /// Chapters finished across all books of the current run; reported when the queue empties,
        /// then reset to 0.
        /// </summary>
        private static int totalFinished = 0;
        /// <summary>
        /// Created and started on the first EnqueueBooks call that has ids, and never stopped or
        /// reset here.
        /// </summary>
        public static Stopwatch DownloadTimer;

        /// <summary>
        /// Downloads the missing chapters of one book by its md id, or ends it at once when it has
        /// none or cannot be found.
        /// </summary>
        internal static void DownloadBook(string md)
        {
            Book cb = LocalManage.getByMd(md);
            if (cb == null)
            {
                // Not stored locally: its info is fetched first, and the second lookup sees
                // whatever that stored.
                OnlineGet.newBookInfo(md);
                cb = LocalManage.getByMd(md);
                if (cb != null && MainForm != null){
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(866), LocalManage.getTypeNameByMD(md));
                }
            }
            if (cb != null)
            {
                // updateBook tracks books in the queue; updateChapter the chapters of the current book.
                StatusBarInfo sbi = LocalManage.StatusList[(int)Status_type.updateBook];
                sbi.ID = cb.MD;
                sbi.Title = cb.Title;
                if (MainForm != null){
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(900), 2, ProgressState.none);
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(916), md);
                }

                // Also runs for a book just fetched above, so the chapter list is current before
                // the missing batches are worked out.
                OnlineGet.newBookInfo(md); //更新最新章节

                //以下重点
                List<ChapterDownObject> dols = OnlineGet.getDownObjectList(md); //新章节 加入 更新列表
                int cnt = dols.Count;

                StatusBarInfo sbi2 = LocalManage.StatusList[(int)Status_type.updateChapter];
                // Chapter progress starts from zero for each book; allCount becomes the sum over
                // all batches, e.g. batches of 3 and 5 chapters give 8.
                sbi2.allCount = 0;
                sbi2.finishCount = 0;
                sbi2.ID = "";
                sbi2.Title = "";
                if (cnt > 0)
                {
                    chapterThread = new ThreadHelp(OnChaptersDownloaded, OnBookDownloaded, OnChaptersDownloaded, 2);
                    for (int i = 0; i < cnt; i++)
                    {
                        ChapterDownObject cdo = dols[i];
                        sbi2.allCount += cdo.ChapterList.Count;
                        // Every batch is queued before the worker is started.
                        chapterThread.QueueWorkItem<ChapterDownObject, DownResult>(DownloadChapters, cdo);
                    }

                    chapterThread.Start();
                }
                else
                {
                    // No batches: the book is reported at once with count -1, which
                    // OnBookDownloaded treats as nothing new.
                    DownResult dr = new DownResult();
                    dr.Book = cb;
                    dr.chapter = null;
                    dr.count = -1;
                    OnBookDownloaded(dr);
                }
            }
            else
            {
                // A book that cannot be found even after fetching its info ends at once, so the
                // queue still advances.
                EndWithNothingNew(md);
            }
        }

        /// <summary>
        /// Ends a book that brought no chapters (count -1) without a stored Book to report, so
        /// the queue moves on to the next book.
        /// </summary>
        private static void EndWithNothingNew(string md)
        {
            // Zeroing chapter progress means OnBookDownloaded adds nothing from this book to
            // totalFinished.
            LocalManage.StatusList[(int)Status_type.updateChapter].finishCount = 0;
            DownResult dr = new DownResult();
            // The DownResult constructor supplies an empty Book, so only MD is set;
            // OnBookDownloaded uses it to find the queue entry.
            dr.Book.MD = md;
            dr.count = -1;
            OnBookDownloaded(dr);
        }

        /// <summary>
        /// Fetches one batch and saves each matched chapter under the book key and its Offset.
        /// Direction picks the request: none fetches the first chapter by Url, prev and next use
        /// Info_List and the batch size. When nothing fits, the constructor's defaults are returned
        /// (count 0, empty Book and Chapter); otherwise count is the chapters handled and chapter
        /// the last one saved.
        /// </summary>
        public static DownResult DownloadChapters(ChapterDownObject cdo)
        {
            DownResult dr = new DownResult();

            int total = 0;
            HtmlJson hj = null;
            switch (cdo.Direction)
            {
                case Enum_Direction.none:
                    if (cdo.ChapterList.Count > 0)
                    {
                        hj = OnlineGet.getChapter(cdo.MD, cdo.ChapterList[0].Url);
                        if (hj != null && hj.list.ChapterList.Count > 0)
                        {
                            // Putting the stored chapter into the fetched list makes the CMD/Url
                            // match below find it.
                            hj.list.ChapterList[0] = cdo.ChapterList[0];
                        }
                    }
                    break;
                case Enum_Direction.prev:
                    hj = OnlineGet.getPrevChaptes(cdo.MD, cdo.Info_List, cdo.ChapterList.Count);
                    break;
                case Enum_Direction.next:
                    hj = OnlineGet.getNextChaptes(cdo.MD, cdo.Info_List, cdo.ChapterList.Count);
                    break;
            }

            if (hj == null)
            {
                return dr;
            }

            dr.Book = cdo.book;

            string html = hj.html;

            List<ChapterBasic> cbs = hj.list.ChapterList;

            // The fetched html holds all chapters in one string, cut apart at a looked-up
            // separator; empty pieces are dropped.
            string[] ss = html.Split(new string[] { StringTable.LookupTable.VFrKCi2oL1(940) }, StringSplitOptions.RemoveEmptyEntries);
            // Pieces pair with list entries by position, so the counts must agree or nothing is
            // saved.
            if (cbs.Count != ss.Length)
            {
                return dr; //内容 章节 无法匹配
            }

            // Caps at the batch size, e.g. 5 pieces for a batch of 3 chapters handles 3.
            total = Math.Min(ss.Length, cdo.ChapterList.Count);

            dr.count = total;
            int result = 0;
            for (int i = 0; i < total; i++)
            {
                Chapter mcc = cdo.ChapterList[i];
                // The list entry is found by CMD or Url, while the content is still taken from
                // piece i.
                ChapterBasic cb = cbs.Find(delegate(ChapterBasic cb2) { return cb2.CMD == mcc.CMD || cb2.Url == mcc.Url; });
                if (cb != null)
                {
                    mcc.DownTicks = DateTime.Now.Ticks;
                    if (!String.IsNullOrEmpty(cb.Title)) mcc.Title = cb.Title;
                    if (!String.IsNullOrEmpty(cb.Url)) mcc.Url = cb.Url;

                    string content = ss[i];

                    // Every occurrence of the title is removed from the content text.
                    if (!String.IsNullOrEmpty(mcc.Title)) content = content.Replace(mcc.Title, "");

                    LocalManage.saveChapterByKey(cdo.book.BKey, mcc.Offset.ToString(), content);
                    // Holds the last matched index; if none matched it stays 0 and the first
                    // chapter is reported.
                    result = i;
                }
            }

            dr.chapter = cdo.ChapterList[result];

            return dr;
        }

        /// <summary>
        /// Per-batch callback: saves the book's chapter list, adds the batch's count to chapter
        /// progress and shows the latest chapter.
        /// </summary>
        private static void OnChaptersDownloaded(object state)
        {
            DownResult dr = (DownResult)state;
            LocalManage.saveCsByKey(dr.Book.BKey, dr.Book.ChapterList);
            StatusBarInfo sbi2 = LocalManage.StatusList[(int)Status_type.updateChapter];
            // A failed batch has count 0, so it adds nothing.
            sbi2.finishCount += dr.count;
            if (dr.chapter != null)
            {
                sbi2.ID = dr.chapter.CMD;
                sbi2.Title = dr.chapter.Title;
            }
            if (MainForm != null){
                MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(954), 2, ProgressState.font);
            }
        }

        /// <summary>
        /// Ends one book: counts it done, adds its chapters to totalFinished, removes it from
        /// downQueue, then starts the next head or, with the queue empty, closes the run.
        /// </summary>
        private static void OnBookDownloaded(object state)
        {
            DownResult dr = (DownResult)state;

            StatusBarInfo sbi2 = LocalManage.StatusList[(int)Status_type.updateChapter];
            StatusBarInfo sbi3 = LocalManage.StatusList[(int)Status_type.updateBook];

            sbi3.finishCount += 1;
            Interlocked.Exchange(ref totalFinished, totalFinished + sbi2.finishCount);
            int count = sbi2.finishCount;
            // -1 marks a book with nothing new; the form gets -1 instead of 0, and the refreshes
            // for a positive count are skipped.
            if (dr.count == -1) count = -1;
            if (MainForm != null)
            {
                MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(970), 2, ProgressState.status, count);
                MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(986), dr.Book.MD, true);
                if (count > 0)
                {
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(1012), "");
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(1046), dr.Book.MD);
                }
            }

            // Matched by MD alone, which is all that EndWithNothingNew sets.
            BookDownObject bdo = downQueue.Find(delegate(BookDownObject w) { return w.Md == dr.Book.MD; });
            if (bdo != null)
            {
                lock (downQueue)
                {
                    downQueue.Remove(bdo);
                }
            }

            // With the finished head removed, the new head still has IsDownloading false, so
            // StartQueue starts it.
            if (downQueue.Count > 0)
            {
                StartQueue();
            }
            else
            {
                // Queue empty: the book counters are brought level so progress ends full, e.g.
                // allCount 5 and finishCount 4 set finishCount to 5.
                if (sbi3.finishCount < sbi3.allCount)
                {
                    sbi3.finishCount = sbi3.allCount;
                }
                else if (sbi3.allCount < sbi3.finishCount)
                {
                    sbi3.allCount = sbi3.finishCount;
                }
                if (MainForm != null) {
                    MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(1078), 2, ProgressState.all, totalFinished);
                }

                // Reset for the next run after the total is reported.
                Interlocked.Exchange(ref totalFinished, 0);
            }
        }

        #region 对照表UpdateDown

        /// <summary>
        /// 更新一批
        /// </summary>
        /// <param name="mds"></param>
        public static void EnqueueBooks(List<string> mds)
        {
            // A null or empty list does nothing, not even starting the timer.
            if (mds == null || mds.Count == 0) return;
            if (DownloadTimer == null)
            {
                DownloadTimer = new Stopwatch();
                DownloadTimer.Start();
            }

            if (MainForm != null){
                MainForm.Refresh(StringTable.LookupTable.VFrKCi2oL1(1094), null);
            }

            int toadd = mds.Count;

            lock (downQueue)
            {
                int add = 0;
                for (int i = 0; i < toadd; i++)
                {
                    string md = mds[i];
                    if (!String.IsNullOrEmpty(md))
                    {
                        // Skips empty ids and ids already queued, the running head included; e.g.
                        // [a, a, b] with a queued adds only b, so allCount grows by 1.
                        if (!downQueue.Exists(delegate(BookDownObject b) { return b.Md == md; }))
                        {
                            BookDownObject bdo = new BookDownObject();
                            bdo.Md = md;
                            bdo.IsDownloading = false;
                            downQueue.Add(bdo);
                            add++;
                        }
                    }
                }

                StatusBarInfo sbi3 = LocalManage.StatusList[(int)Status_type.updateBook];
                sbi3.allCount += add;
            }

            // Called on every enqueue; it starts nothing while the head is downloading.
            StartQueue();
        }

        /// <summary>
        /// 启动 update 队列处理 自动启动
        /// </summary>
        private static void StartQueue()
        {
            // Only the head of the queue is started, and only if it is not already running, so
            // repeated calls do not launch a second download. The head is checked and marked as
            // downloading under the lock, so two calls close together start it once.
            lock (downQueue)
            {
                if (downQueue.Count > 0 && !downQueue[0].IsDownloading)
                {
                    downQueue[0].IsDownloading = true;
                    // One-item worker with no callbacks; only DownloadNextBook runs on it.
                    queueThread = new ThreadHelp(null, null, null, 1);

                    queueThread.QueueWorkItem(new Amib.Threading.Action(DownloadNextBook));
                    queueThread.Start();
                }
            }
        }

        /// <summary>
        /// 更新单本  不可直接使用  请使用 EnqueueBooks
        /// </summary>
        private static void DownloadNextBook()
        {
            // Works on the queue head, which StartQueue has already marked as downloading.
            BookDownObject bdo = downQueue[0];
            try
            {
                lock (downQueue)
                {
                    bdo.IsDownloading = true;
                }

                DownloadBook(bdo.Md);
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown; the book then ends with nothing new,
                // so it leaves the queue and the next one starts.
                Utils.ReportError(StringTable.LookupTable.VFrKCi2oL1(1118), LocalManage.ErrorMessage(ex));
                // The failed book is ended with nothing new so it leaves the queue.
                EndWithNothingNew(bdo.Md);
            }
        }

        /// <summary>
        /// 所有书籍加入更新
        /// </summary>
        internal static void EnqueueLocalBooks()
        {
            // Ids of all local books, in the order getByTypeOrder gives.
            List<string> mds = LocalManage.getBooksMd(LocalManage.getByTypeOrder());
            EnqueueBooks(mds);
        }

        #endregion
    }
}
