/*
 * End-to-end tests of downloading. Each test resets the test folder, starts a BookService (the
 * catalogue the program downloads from), shows the main form and closes it again in a finally
 * block. They act through the search page, the book tree and BookDownloader's queue, then check
 * the outcome in three places: the status bar's end message, which WaitForEnd polls; the shelf and
 * chapter texts in LocalManage; and the chapter files on disk. Control reads and actions go
 * through Ui.Do and Ui.Get.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Downloader;
using LayeredSkin.DirectUI;
using MelneVik;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using YouBook;

namespace Tests
{
    /// <summary>
    /// Adding a book from the search and updating shelf books download chapter texts.
    /// </summary>
    public class DownloadTests
    {
        /// <summary>
        /// Reads the book list's private field booksTree1 through Ui.Field; the tests use it to
        /// find a book's row with getItemByMd.
        /// </summary>
        static BooksTree Tree(MainFrm main)
        {
            return Ui.Field<BooksTree>(main.bookListUC, "booksTree1");
        }

        /// <summary>
        /// Waits for the status bar's end message of a download run with this chapter count.
        /// </summary>
        static void WaitForEnd(MainFrm main, int chapters)
        {
            // The count is the number of chapters fetched in that run only. After an update that
            // adds 2 chapters to a book holding 8, callers wait for 2. The status text stays until
            // it is replaced, so an earlier message with the same count would satisfy this wait at
            // once.
            string end = string.Format("更新完成，共下载 {0} 章", chapters);
            Ui.WaitFor(() => main.statusMessage.Text.StartsWith(end), 30000);
        }

        static void Search(MainFrm main, string keyword)
        {
            Ui.Do(() => { main.txtKeyword.Text = keyword; main.btnSearch.PerformClick(); });
        }

        /// <summary>
        /// Chapter files are named by their offset inside the book's folder, so offset 3 of bk1002
        /// is BookDir/3.
        /// </summary>
        static string ChapterFile(Book b, int offset)
        {
            return Path.Combine(TestEnv.BookDir(b), offset.ToString());
        }

        [Fact]
        public void AddingSearchedBookDownloadsEveryChapter()
        {
            TestEnv.Reset();
            using (new BookService())
            {
                MainFrm main = Ui.ShowMain();
                try
                {
                    // The add button of the book list shows the search interface.
                    Ui.Do(() => Ui.Field<Button>(main.bookListUC, "skinButton3").PerformClick());
                    // ShownInterface 2 is the search page.
                    Assert.Equal(2, Ui.Get(() => main.ShownInterface));
                    Search(main, "青云");
                    Assert.Equal("青云剑主", Ui.Get(() => main.lvResult.Items[0].Text));
                    Ui.Do(() => { main.lvResult.Items[0].Selected = true; main.btnAddBook.PerformClick(); });
                    Assert.Equal("《青云剑主》已加入书架，正在下载", Ui.Get(() => main.lblSearchMessage.Text));
                    // bk1001 has 10 chapters in the service's catalogue.
                    WaitForEnd(main, 10);

                    Book b = LocalManage.getByMd("bk1001");
                    Assert.Equal(10, b.ChapterList.Count);
                    foreach (Chapter c in b.ChapterList)
                    {
                        Assert.True(c.DownTicks > 0, "ticks " + c.Title);
                        Assert.True(File.Exists(ChapterFile(b, c.Offset)), "file " + c.Title);
                        Assert.Contains("<br/>", LocalManage.loadChapterByMD("bk1001", c.Offset.ToString()));
                    }
                    Assert.Contains("边陲小镇的铁匠铺里", LocalManage.loadChapterByMD("bk1001", "1"));
                    Assert.NotNull(Ui.Get(() => Tree(main).getItemByMd("bk1001")));
                    // The genre view changes only after the download ends, so the test polls for
                    // it rather than asserting once; 玄幻.奇幻 is the group that bk1001's type falls
                    // into.
                    Ui.WaitFor(() => main.typeBooksUC.typeName == "玄幻.奇幻");
                    LayeredSkin.Controls.LayeredListBox shelf = Ui.Field<LayeredSkin.Controls.LayeredListBox>(main.typeBooksUC, "bookList");
                    Assert.Equal(1, Ui.Get(() => shelf.Items.Count));
                    // Assert.Same shows that the row's read button holds the very Book object that
                    // LocalManage keeps, not an equal copy.
                    Assert.Same(b, Ui.Get(() => shelf.Items[0].Controls.First(c => c.Name == "b_readAll").Tag));
                }
                finally
                {
                    // Runs even when an assertion fails, so the main form never stays open after a
                    // test.
                    Ui.Do(() => main.ExitProgram());
                }
            }
        }

        [Fact]
        public void UpdateDownloadsOnlyNewChapters()
        {
            TestEnv.Reset();
            using (BookService service = new BookService())
            {
                MainFrm main = Ui.ShowMain();
                try
                {
                    BookDownloader.EnqueueBooks(new List<string> { "bk1002" });
                    WaitForEnd(main, 8);
                    Book b = LocalManage.getByMd("bk1002");
                    long[] ticks = b.ChapterList.ConvertAll(c => c.DownTicks).ToArray();
                    DateTime[] written = b.ChapterList.ConvertAll(c => File.GetLastWriteTimeUtc(ChapterFile(b, c.Offset))).ToArray();

                    // Two chapters join the book in the service's catalogue.
                    JObject cat = JObject.Parse(File.ReadAllText(service.Catalogue));
                    // The catalogue's second book entry is edited in place. The next line checks
                    // that it is bk1002, so a reordered catalogue fails here instead of silently
                    // changing another book.
                    JArray chapters = (JArray)((JArray)cat["books"])[1]["chapters"];
                    Assert.Equal("bk1002", (string)cat["books"][1]["md"]);
                    for (int i = 9; i <= 10; i++)
                    {
                        chapters.Add(new JObject { ["name"] = "第" + i + "章 新章", ["cmd"] = "new-c" + i, ["url"] = "new-u" + i, ["text"] = new JArray("新章正文" + i) });
                    }
                    // The catalogue is written back as UTF-8 without a byte order mark.
                    File.WriteAllText(service.Catalogue, cat.ToString(Formatting.Indented), new UTF8Encoding(false));

                    // A double click on the book's row in the tree queues that book.
                    BooksTree tree = Tree(main);
                    // The last argument of Ui.Click is the click count; 2 makes this a double
                    // click.
                    Ui.Do(() => Ui.Click(tree, tree.getItemByMd("bk1002"), 2));
                    WaitForEnd(main, 2);

                    Assert.Equal(10, b.ChapterNum);
                    Assert.Equal(10, b.ChapterList.Count);
                    for (int i = 0; i < 8; i++)
                    {
                        Assert.Equal(ticks[i], b.ChapterList[i].DownTicks);
                        // Offsets start at 1, so list index i has file i + 1.
                        Assert.Equal(written[i], File.GetLastWriteTimeUtc(ChapterFile(b, i + 1)));
                    }
                    for (int i = 9; i <= 10; i++)
                    {
                        // Chapter with offset i sits at list index i - 1; i = 9 and 10 are the two
                        // appended chapters.
                        Assert.True(b.ChapterList[i - 1].DownTicks > 0);
                        Assert.Contains("新章正文" + i, LocalManage.loadChapterByMD("bk1002", i.ToString()));
                    }
                    // The tree's row shows the new unread count.
                    Ui.WaitFor(() => ((DuiLabel)tree.getItemByMd("bk1002").Controls[1]).Text == "10");

                    // The sync button (and the timer) update every shelf book: nothing new now.
                    Ui.Do(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(Ui.Field<Control>(main.bookListUC, "skinAnimatorImg2"), new object[] { EventArgs.Empty }));
                    // A count of 0 means that every shelf book was checked and none had new
                    // chapters.
                    WaitForEnd(main, 0);
                    Assert.Equal(10, b.ChapterList.Count);
                    Assert.Equal(ticks[0], b.ChapterList[0].DownTicks);
                }
                finally
                {
                    Ui.Do(() => main.ExitProgram());
                }
            }
        }

        [Fact]
        public void QueueDownloadsEachBookOnceAndGoesOnPastBooksThatFail()
        {
            TestEnv.Reset();
            using (new BookService())
            {
                MainFrm main = Ui.ShowMain();
                try
                {
                    // Two books queued one right after the other: each is fetched once, in turn.
                    BookDownloader.EnqueueBooks(new List<string> { "bk1002" });
                    BookDownloader.EnqueueBooks(new List<string> { "bk1003" });
                    // The test passes only if a single end message reports 17 chapters, that is 8
                    // for bk1002 plus 9 for bk1003.
                    WaitForEnd(main, 8 + 9);
                    Assert.Equal(new[] { "bk1002", "bk1003" }, LocalManage.Books.Select(b => b.MD));

                    // A book the service does not know, then one whose folder cannot be made (a
                    // file stands in its place): each ends, and the book after it is downloaded.
                    BookDownloader.EnqueueBooks(new List<string> { "bk0000", "bk1004" });
                    // bk0000 is not in the catalogue, so the 8 counted here are bk1004's alone.
                    WaitForEnd(main, 8);
                    // An empty file is written at the path bk1005's folder would take, so that
                    // folder cannot be created.
                    File.WriteAllText(TestEnv.BookDir(new Book { MD = "bk1005" }), "");
                    // Clears the previous message saying 8 chapters. Without this, the next
                    // WaitForEnd(main, 8) would return before bk1006 is done.
                    Ui.Do(() => main.statusMessage.Text = "");
                    BookDownloader.EnqueueBooks(new List<string> { "bk1005", "bk1006" });
                    WaitForEnd(main, 8);
                    Assert.All(LocalManage.getByMd("bk1006").ChapterList, c => Assert.True(c.DownTicks > 0));
                }
                finally
                {
                    Ui.Do(() => main.ExitProgram());
                }
            }
        }

        [Fact]
        public void SearchErrorPaths()
        {
            TestEnv.Reset();
            // bk1001 is put on the shelf beforehand, so adding it from the search must be refused.
            TestEnv.AddBook("bk1001", "青云剑主", "玄幻", 3, true);
            // This service is not in a using block because the test disposes it midway. It is set
            // to null after that, so the finally block disposes it only if the test stopped
            // earlier.
            BookService service = new BookService();
            MainFrm main = Ui.ShowMain();
            try
            {
                // Switches straight to the search page (interface 2) instead of clicking the add
                // button.
                Ui.Do(() => main.Refresh("setf2bookinterface", 2));
                Search(main, "青云");
                Assert.Equal(1, Ui.Get(() => main.lvResult.Items.Count));

                // Adding with nothing selected, then a book already on the shelf: nothing queued.
                Ui.Do(() => main.btnAddBook.PerformClick());
                Assert.Equal("请先选择一本书", Ui.Get(() => main.lblSearchMessage.Text));
                Ui.Do(() => { main.lvResult.Items[0].Selected = true; main.btnAddBook.PerformClick(); });
                Assert.Equal("《青云剑主》已在书架上", Ui.Get(() => main.lblSearchMessage.Text));
                // downQueue is private and static, so it is read by reflection to prove that
                // nothing was queued.
                IList queue = (IList)typeof(BookDownloader).GetField("downQueue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.Equal(0, queue.Count);
                Assert.Equal(0, LocalManage.StatusList[3].allCount);

                // A blank keyword clears the results and asks for one.
                Search(main, "   ");
                Assert.Equal("请输入书名或作者", Ui.Get(() => main.lblSearchMessage.Text));
                Assert.Equal(0, Ui.Get(() => main.lvResult.Items.Count));

                // The service no longer answers.
                service.Dispose();
                service = null;
                Search(main, "青云");
                Assert.Equal("搜索失败，书库没有应答", Ui.Get(() => main.lblSearchMessage.Text));
                Assert.Equal(0, Ui.Get(() => main.lvResult.Items.Count));
                // A failed search reports only on the search page and leaves the status bar empty.
                Assert.Equal("", Ui.Get(() => main.statusMessage.Text));
            }
            finally
            {
                Ui.Do(() => main.ExitProgram());
                if (service != null) service.Dispose();
            }
        }
    }
}
