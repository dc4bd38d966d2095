/*
 * Drives the main window through the Ui helper to check reading a shelf book: opening it from its
 * shelf card or through Refresh, clicking chapter rows, the text shown, 换源, auto scroll, and the
 * progress written to Books\index. Each test resets the environment, seeds books with TestEnv,
 * shows MainFrm, acts and reads on the UI thread with Ui.Do and Ui.Get, and polls asynchronous
 * changes with Ui.WaitFor or TestEnv.WaitFor. Each test calls ExitProgram in a finally block. Rows
 * and ClickChapter find chapter rows by the Chapter each item carries in its Tag. StoredLastRead
 * reads progress from the stored index, so a test sees what was written to disk rather than the
 * in-memory book.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Downloader;
using LayeredSkin.Controls;
using LayeredSkin.DirectUI;
using MelneVik;
using Newtonsoft.Json.Linq;
using Xunit;
using YouBook;

namespace Tests
{
    /// <summary>
    /// Reading a shelf book: the chapter list, the chapter text, the progress kept, 换源.
    /// </summary>
    public class ReadingTests
    {
        /// <summary>
        /// The exact text the reader shows for a listed chapter whose text is missing; two tests
        /// compare lblText against it.
        /// </summary>
        const string NotDownloaded = "本章还没有下载，请先更新这本书。";

        /// <summary>
        /// Reaches the chapter list through the field named Listbox of chapterListUC; like Rows, it
        /// must run on the UI thread.
        /// </summary>
        static LayeredListBox Chapters(MainFrm main)
        {
            return Ui.Field<LayeredListBox>(main.chapterListUC, "Listbox");
        }

        /// <summary>
        /// The offsets of the chapter list's rows, top to bottom (call on the UI thread).
        /// </summary>
        static string Rows(MainFrm main)
        {
            // Each row's Tag holds its Chapter, so a list showing chapters 3 to 5 yields "3,4,5";
            // one string comparison checks both the filter and the order.
            return string.Join(",", Chapters(main).Items.Select(i => ((Chapter)i.Tag).Offset));
        }

        /// <summary>
        /// Finds the row whose Chapter has the given offset and clicks it on the UI thread; First
        /// throws if the current filter hides that offset, so callers must make sure it is listed.
        /// </summary>
        static void ClickChapter(MainFrm main, int offset)
        {
            Ui.Do(() =>
            {
                LayeredListBox box = Chapters(main);
                Ui.Click(box, box.Items.First(i => ((Chapter)i.Tag).Offset == offset));
            });
        }

        /// <summary>
        /// lastRead of a book as stored in Books\index (Base64 of GZip of JSON); -1 while unreadable.
        /// </summary>
        static int StoredLastRead(string md)
        {
            // Any failure, such as a file not yet written, a partial write, bad Base64 or JSON, or
            // a missing book, yields -1, so a caller polling with WaitFor simply tries again.
            try
            {
                // The index is Base64 text; decoding it gives GZip bytes, which are inflated to
                // UTF-8 JSON.
                byte[] zipped = Convert.FromBase64String(File.ReadAllText(Path.Combine(TestEnv.Dir, "Books", "index")));
                using (GZipStream zip = new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress))
                using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
                {
                    // The JSON is an array of book objects; the one whose md matches gives
                    // lastRead, the offset of the chapter last opened, for example 3 after chapter
                    // 3 was clicked.
                    return (int)JArray.Parse(reader.ReadToEnd()).First(b => (string)b["md"] == md)["lastRead"];
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        [Fact]
        public void OpeningBookShowsChaptersAndClickedChapterIsKept()
        {
            // Starts from a clean data folder; the book gets five chapters, and true stores their
            // texts (in ShelfTests a book added with false has nothing to export).
            TestEnv.Reset();
            Book book = TestEnv.AddBook("m1", "甲书", "玄幻", 5, true);
            // Chapter 5 is listed but its text is not downloaded.
            File.Delete(Path.Combine(TestEnv.BookDir(book), "5"));
            // Offset 5 sits at index 4 of the list; its DownTicks is cleared as well as its file
            // being removed.
            book.ChapterList[4].DownTicks = 0;
            MainFrm main = Ui.ShowMain();
            try
            {
                // The shelf card's 开始阅读 button opens the book at its first chapter.
                LayeredListBox shelf = Ui.Field<LayeredListBox>(main.typeBooksUC, "bookList");
                // The shelf fills asynchronously, so the test waits for the single card before
                // clicking its button.
                Ui.WaitFor(() => shelf.Items.Count == 1);
                Ui.Do(() => Ui.Click(shelf, shelf.Items[0].Controls.First(c => c.Name == "b_readAll")));
                // With no progress stored yet, opening lists all five chapters.
                Ui.WaitFor(() => main.ShownInterface == 3 && Rows(main) == "1,2,3,4,5");
                Ui.WaitFor(() => main.lblChapterTitle.Text == "甲书第1章");
                // The label shows the chapter text after LocalManage.FilterText, so the expected
                // value is built with the same filter rather than written out.
                Assert.Equal(LocalManage.FilterText("<p>甲书正文1</p><br/>第二段1"), Ui.Get(() => main.lblText.Text));
                Assert.Equal("m1", Ui.Get(() => main.ReadingMd));
                // Opening stores chapter 1 as read; the index is written in the background, hence
                // the polling.
                TestEnv.WaitFor(() => StoredLastRead("m1") == 1);

                // Clicking the third chapter shows it and stores the progress.
                ClickChapter(main, 3);
                Ui.WaitFor(() => main.lblChapterTitle.Text == "甲书第3章");
                Assert.Equal(LocalManage.FilterText("<p>甲书正文3</p><br/>第二段3"), Ui.Get(() => main.lblText.Text));
                Assert.Equal("m1-c3", Ui.Get(() => main.ReadingCmd));
                TestEnv.WaitFor(() => StoredLastRead("m1") == 3);
                // The progress filter the list starts with now lists chapters 3 on.
                Ui.WaitFor(() => Rows(main) == "3,4,5");

                // A chapter not downloaded shows the notice.
                ClickChapter(main, 5);
                Ui.WaitFor(() => main.lblChapterTitle.Text == "甲书第5章");
                // The title of chapter 5 still shows because the chapter is listed, but the text
                // is the notice instead of any file content.
                Assert.Equal(NotDownloaded, Ui.Get(() => main.lblText.Text));
            }
            finally
            {
                // Running ExitProgram in finally keeps a failed assertion from leaving the window
                // and its loop running.
                Ui.Do(() => main.ExitProgram());
            }
            // Checked after exit: the last chapter opened, 5, is what ends up stored, even though
            // its text was never downloaded.
            TestEnv.WaitFor(() => StoredLastRead("m1") == 5);
        }

        [Fact]
        public void ChangeSourceShowsOtherSourceText()
        {
            TestEnv.Reset();
            // BookService supplies the catalogue this test reads; the using block keeps it for the
            // whole test, downloads included.
            using (BookService service = new BookService())
            {
                // In the catalogue, bk1001's first chapter has its own text and a first
                // alternative source with another text; the first paragraph of each tells which
                // one is on screen.
                JArray books = (JArray)JObject.Parse(File.ReadAllText(service.Catalogue))["books"];
                JToken qy = books.First(b => (string)b["md"] == "bk1001");
                string own = (string)qy["chapters"][0]["text"][0];
                string other = (string)qy["sources"][0]["chapters"][0]["text"][0];
                // The checks below only mean something if the two texts differ.
                Assert.NotEqual(own, other);
                MainFrm main = Ui.ShowMain();
                try
                {
                    // Downloads both books; when done, the status line reports the total, 19
                    // chapters for these two, within the 30 second wait.
                    BookDownloader.EnqueueBooks(new List<string> { "bk1001", "bk1003" });
                    Ui.WaitFor(() => main.statusMessage.Text.StartsWith("更新完成，共下载 19 章"), 30000);

                    // Refresh with Opening and an md opens that book directly, without the shelf.
                    Ui.Do(() => main.Refresh("Opening", true, "bk1001", true));
                    Ui.WaitFor(() => main.lblChapterTitle.Text == "第一章 锈剑少年");
                    Assert.Contains(own, Ui.Get(() => main.lblText.Text));

                    // 换源 shows the chapter from the other source, and again goes back to its own.
                    Ui.Do(() => main.btnSource.PerformClick());
                    Assert.Contains(other, Ui.Get(() => main.lblText.Text));
                    Assert.DoesNotContain(own, Ui.Get(() => main.lblText.Text));
                    Assert.Equal("已换源：第一章 锈剑少年", Ui.Get(() => main.statusMessage.Text));
                    // The other source's text is also written to stored chapter 1, preceded by two
                    // ideographic spaces.
                    Assert.Contains("\u3000\u3000" + other, LocalManage.loadChapterByMD("bk1001", "1"));
                    // A second click switches back and shows bk1001's own text again.
                    Ui.Do(() => main.btnSource.PerformClick());
                    Assert.Contains(own, Ui.Get(() => main.lblText.Text));

                    // bk1003's ninth chapter has no other source.
                    Ui.Do(() => main.Refresh("Opening", true, "bk1003", true));
                    // Waits for both the reading md and all nine rows, so ClickChapter can find
                    // offset 9.
                    Ui.WaitFor(() => main.ReadingMd == "bk1003" && Chapters(main).Items.Count == 9);
                    ClickChapter(main, 9);
                    Ui.WaitFor(() => main.ReadingCmd == "ca-c09");
                    string text = Ui.Get(() => main.lblText.Text);
                    // Chapter 9 was downloaded, so this is real text, kept to compare after the
                    // failed switch.
                    Assert.NotEqual(NotDownloaded, text);
                    Ui.Do(() => main.btnSource.PerformClick());
                    // With no other source, only the status line changes; the text on screen stays
                    // as it was.
                    Assert.Equal("没有其他来源应答", Ui.Get(() => main.statusMessage.Text));
                    Assert.Equal(text, Ui.Get(() => main.lblText.Text));
                }
                finally
                {
                    Ui.Do(() => main.ExitProgram());
                }
            }
        }

        [Fact]
        public void AutoScrollReachesTheEndOfWrappedText()
        {
            TestEnv.Reset();
            Book book = TestEnv.AddBook("m3", "丙书", "玄幻", 1, true);
            // One paragraph is the sentence four times, and the chapter is four such paragraphs
            // joined by <br/>, long enough to wrap over many lines at the window's width.
            string paragraph = string.Concat(Enumerable.Repeat("山门外的雨下了一整夜，少年背着锈剑走过长长的石阶。", 4));
            // Overwrites chapter 1's stored text through the book's key before the window opens.
            LocalManage.saveChapterByKey(book.BKey, "1", string.Join("<br/>", Enumerable.Repeat(paragraph, 4)));
            // 100 is the highest speed the track bar offers (SettingsTests clamps 250 to 100), so
            // scrolling ends within the 30 second wait.
            LocalManage.Cfg.Speed = 100;
            MainFrm main = Ui.ShowMain();
            try
            {
                Ui.Do(() => main.Refresh("Opening", true, "m3", true));
                Ui.WaitFor(() => main.lblChapterTitle.Text == "丙书第1章");
                // At the opening size both reading buttons lie inside the reading bar.
                Assert.True(Ui.Get(() => main.btnAutoScroll.Right <= main.btnAutoScroll.Parent.ClientSize.Width));
                Ui.Do(() => main.btnAutoScroll.PerformClick());
                // The scroll timer turns itself off once scrolling ends; waiting for that tells
                // the test it is done.
                Ui.WaitFor(() => !main.scrollTimer.Enabled, 30000);
                Ui.Do(() =>
                {
                    Label text = main.lblText;
                    // Measures the text with word wrap at the label's width and unbounded height,
                    // giving the height the whole text needs.
                    int measured = TextRenderer.MeasureText(text.Text, text.Font, new System.Drawing.Size(text.Width, 0), TextFormatFlags.WordBreak).Height;
                    Assert.True(measured > 3 * text.Font.Height, "the text wraps to many lines");
                    // If the label were shorter than its wrapped text, scrolling could stop before
                    // the last lines.
                    Assert.True(text.Height >= measured, text.Height + " < " + measured);
                    // Scrolled to the end: the label's bottom is in view.
                    Assert.True(-main.textPanel.AutoScrollPosition.Y > 0 && text.Bottom <= main.textPanel.ClientSize.Height);
                });
            }
            finally
            {
                Ui.Do(() => main.ExitProgram());
            }
        }

        [Fact]
        public void ChapterListFilterAndOrder()
        {
            TestEnv.Reset();
            Book book = TestEnv.AddBook("m2", "乙书", "都市", 5, true);
            // Progress is set to chapter 3 and saved before the window opens, so the default
            // progress filter starts from it.
            book.lastReadOffSet = 3;
            LocalManage.SaveBooks();
            MainFrm main = Ui.ShowMain();
            try
            {
                Ui.Do(() => main.Refresh("Opening", true, "m2", true));
                // 阅读进度 (the default): chapters from the last read one on.
                Ui.WaitFor(() => Rows(main) == "3,4,5");
                // Menu items are found by field name; this one lists every chapter and relabels
                // the menu button 章节位置.
                Ui.Do(() => Ui.Field<ToolStripMenuItem>(main.chapterListUC, "最近更新2ToolStripMenuItem").PerformClick());
                Ui.WaitFor(() => Rows(main) == "1,2,3,4,5");
                Assert.Equal("章节位置", Ui.Get(() => Ui.Field<Button>(main.chapterListUC, "btnSelectMenu").Text));
                Ui.Do(() => Ui.Field<ToolStripMenuItem>(main.chapterListUC, "阅读位置2ToolStripMenuItem").PerformClick());
                // 阅读位置 lists the chapters up to the last read one, here 1 to 3.
                Ui.WaitFor(() => Rows(main) == "1,2,3");
                Ui.Do(() => Ui.Field<Button>(main.chapterListUC, "btnOrderBy").PerformClick());
                // btnOrderBy reverses the listed rows, and its text becomes 倒序.
                Ui.WaitFor(() => Rows(main) == "3,2,1");
                Assert.Equal("倒序", Ui.Get(() => Ui.Field<Button>(main.chapterListUC, "btnOrderBy").Text));
            }
            finally
            {
                Ui.Do(() => main.ExitProgram());
            }
        }
    }
}
