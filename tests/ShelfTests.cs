/*
 * Checks the shelf side of the main window end to end: loading books through the splash context,
 * the genre tree and its groups, the shelf cards and their read filter, and the card buttons that
 * clean, delete and export a book. Tests seed books with TestEnv, open MainFrm and wait until the
 * shelf shows the expected group, act on the UI thread, and then compare the UI, LocalManage.Books
 * and the files on disk. Export posts the card click because the dialog's ShowDialog blocks. It
 * waits for the dialog, drives it, and closes it in a finally block. ReadZip unpacks the EPUB the
 * export writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LayeredSkin.Controls;
using LayeredSkin.DirectUI;
using MelneVik;
using Xunit;
using YouBook;
using YouBook.UC;

namespace Tests
{
    /// <summary>
    /// The shelf side of the main window: start through the splash, the genre tree, the shelf
    /// cards with their filter menu, delete / clean / export buttons.
    /// </summary>
    public class ShelfTests
    {
        /// <summary>
        /// Group names as the tree shows them; books added as 仙侠 or 武侠 land in the first, 都市 books
        /// in the second.
        /// </summary>
        const string Xian = "仙侠.武侠", Dushi = "都市.言情.娱乐";

        /// <summary>
        /// The tree sits in bookListUC under the field booksTree1; the cards sit in typeBooksUC
        /// under bookList.
        /// </summary>
        static BooksTree Tree(MainFrm main) { return Ui.Field<BooksTree>(main.bookListUC, "booksTree1"); }

        static LayeredListBox Cards(MainFrm main) { return Ui.Field<LayeredListBox>(main.typeBooksUC, "bookList"); }

        /// <summary>The mds of the cards on the shelf, in order. Call on the UI thread.</summary>
        static string CardMds(MainFrm main)
        {
            // Each card's Tag is its Book, so the result reads like "st1,st3".
            return string.Join(",", Cards(main).Items.Select(i => ((Book)i.Tag).MD));
        }

        /// <summary>The mds of a tree group's book rows (Controls[0] is the header).</summary>
        static string RowMds(DuiBaseControl group)
        {
            // Rows are named after their book's md, so skipping the header gives, for example,
            // "tr1,tr2"; an empty group gives "".
            return string.Join(",", group.Controls.Skip(1).Select(r => r.Name));
        }

        static DuiBaseControl CardButton(MainFrm main, string md, string name)
        {
            // Finds the card of the book with this md and, among its children, the button with
            // this name; First throws if either is missing.
            DuiBaseControl card = Cards(main).Items.First(i => ((Book)i.Tag).MD == md);
            return card.Controls.First(c => c.Name == name);
        }

        /// <summary>
        /// Builds and shows the window without the splash, then waits until the shelf shows the
        /// given group, the first group that has books.
        /// </summary>
        static MainFrm ShowMain(string firstGroup)
        {
            MainFrm main = null;
            Ui.Do(() => { main = new MainFrm(); main.Show(); });
            Ui.WaitFor(() => main.typeBooksUC.typeName == firstGroup);
            return main;
        }

        /// <summary>
        /// Sets the book's last read offset and saves the index at once, so a window loaded
        /// afterwards sees it; returns the book so calls can be chained.
        /// </summary>
        static Book Read(Book b, int lastRead)
        {
            b.lastReadOffSet = lastRead;
            LocalManage.SaveBooks();
            return b;
        }

        [Fact]
        public void StartLoadsShelfThroughSplashAndShowsTreeAndFirstGroup()
        {
            TestEnv.Reset();
            // 玄幻.奇幻 stays empty, so the first group with books is 仙侠.武侠.
            TestEnv.AddBook("st1", "甲书", "仙侠", 3, true);
            TestEnv.AddBook("st2", "乙书", "都市", 2, true);
            TestEnv.AddBook("st3", "丙书", "武侠", 2, false);
            // 美食 has no group of its own; the book ends up in 其他.
            TestEnv.AddBook("st4", "丁书", "美食", 1, true);
            // Clears the in-memory list after seeding, so the books can only come back through the
            // load the splash context runs.
            LocalManage.Books.Clear();
            SplashForm splash = null;
            MainFrm main = null;
            bool splashShown = false;
            Ui.Do(() =>
            {
                splash = new SplashForm();
                // Load fires when the splash is first shown, which proves it was displayed.
                splash.Load += delegate { splashShown = true; };
                main = new MainFrm();
                // The context object is not kept; once created, it drives the splash and main by
                // itself.
                new SplashApplicationContext(main, splash, 0);
            });
            // The test waits for main to show and for the shelf to pick a group, the sign that
            // loading has finished.
            Ui.WaitFor(() => main.Visible && main.typeBooksUC.typeName != "");
            Assert.True(splashShown);
            Assert.True(Ui.Get(() => splash.IsDisposed), "the splash closes once the shelf is loaded");
            // Books reload in the order they were added.
            Assert.Equal(new[] { "st1", "st2", "st3", "st4" }, LocalManage.Books.Select(b => b.MD));
            Ui.Do(() =>
            {
                BooksTree tree = Tree(main);
                // The tree has one group for each genre in types_str, in that order, empty ones
                // included.
                Assert.Equal(LocalManage.types_str, tree.Items.Select(g => g.Name));
                foreach (string type in LocalManage.types_str)
                {
                    DuiBaseControl g = tree.getGroupByName(type);
                    string expected = string.Join(",", LocalManage.getByType(type).Select(b => b.MD));
                    Assert.Equal(expected, RowMds(g));
                    // A group is visible only when it has books, so 玄幻.奇幻 stays hidden here.
                    Assert.Equal(expected != "", g.Visible);
                }
                Assert.Equal("st1,st3", RowMds(tree.getGroupByName(Xian)));
                Assert.Equal("st4", RowMds(tree.getGroupByName("其他")));
                Assert.Equal(Xian, main.typeBooksUC.typeName);
                // The shelf opens on the first group that has books and shows their cards in load
                // order.
                Assert.Equal("st1,st3", CardMds(main));
            });
            Ui.Do(() => main.ExitProgram());
        }

        [Fact]
        public void TreeClicksFilterMenuAndFoldingDriveTheShelf()
        {
            TestEnv.Reset();
            // tr1 is read to its last chapter (3 of 3) and tr2 only to chapter 1, so the read and
            // unread filters split them.
            Read(TestEnv.AddBook("tr1", "读完书", "仙侠", 3, true), 3);
            Read(TestEnv.AddBook("tr2", "未完书", "武侠", 3, true), 1);
            TestEnv.AddBook("tr3", "都市书", "都市", 2, true);
            MainFrm main = ShowMain(Xian);
            BooksTree tree = Tree(main);

            // Clicking a group's header, Controls[0], switches the shelf to that group.
            Ui.Do(() => Ui.Click(tree, tree.getGroupByName(Dushi).Controls[0]));
            Ui.WaitFor(() => main.typeBooksUC.typeName == Dushi);
            Assert.Equal("tr3", Ui.Get(() => CardMds(main)));

            // Clicking a book row switches the shelf to that book's group.
            Ui.Do(() => Ui.Click(tree, tree.getItemByMd("tr2")));
            Ui.WaitFor(() => main.typeBooksUC.typeName == Xian);
            Assert.Equal("tr1,tr2", Ui.Get(() => CardMds(main)));

            TypeBooksUC shelf = main.typeBooksUC;
            // Each filter click applies at once, so the cards are checked with no wait.
            Ui.Do(() => Ui.Field<ToolStripMenuItem>(shelf, "menuUnread").PerformClick());
            Assert.Equal("tr2", Ui.Get(() => CardMds(main)));
            Ui.Do(() => Ui.Field<ToolStripMenuItem>(shelf, "menuRead").PerformClick());
            Assert.Equal("tr1", Ui.Get(() => CardMds(main)));
            Ui.Do(() => Ui.Field<ToolStripMenuItem>(shelf, "menuAll").PerformClick());
            Assert.Equal("tr1,tr2", Ui.Get(() => CardMds(main)));

            // Folding 仙侠.武侠 (header + 2 rows) leaves its header, and 都市 below moves up.
            Ui.Do(() =>
            {
                DuiBaseControl g = tree.getGroupByName(Xian), next = tree.getGroupByName(Dushi);
                int y = next.Location.Y;
                // A group is 30 high for its header plus 35 for each book row, so two rows give
                // 100.
                Assert.Equal(30 + 2 * 35, g.Height);
                // Controls[2] of the header is the fold toggle: one click folds the group, the
                // next unfolds it.
                Ui.Click(tree, g.Controls[0].Controls[2]);
                Assert.Equal(30, g.Height);
                // Groups are stacked, so the next group's Y moves by exactly the height of the
                // folded rows, 70.
                Assert.Equal(y - 2 * 35, next.Location.Y);
                Ui.Click(tree, g.Controls[0].Controls[2]);
                Assert.Equal(30 + 2 * 35, g.Height);
                Assert.Equal(y, next.Location.Y);
            });

            // A book added to the tree on its own shows in its group: row, count and height.
            TestEnv.AddBook("tr4", "新加书", "仙侠", 1, true);
            Ui.Do(() =>
            {
                DuiBaseControl g = tree.getGroupByName(Xian);
                tree.AddOrSetItem("tr4", true);
                Assert.Equal("tr1,tr2,tr4", RowMds(g));
                // Controls[1] of the header shows the book count followed by two spaces.
                Assert.Equal("3  ", ((DuiLabel)g.Controls[0].Controls[1]).Text);
                // Three rows now: 30 + 3 × 35 = 135.
                Assert.Equal(30 + 3 * 35, g.Height);
            });
            Ui.Do(() => main.ExitProgram());
        }

        [Fact]
        public void CardCleanAndDeleteButtonsClearDiskTreeAndShelf()
        {
            TestEnv.Reset();
            // Progress at chapter 4 of 5 sets where the clean button cuts.
            Book kept = Read(TestEnv.AddBook("cd1", "甲书", "仙侠", 5, true), 4);
            Book gone = TestEnv.AddBook("cd2", "乙书", "都市", 2, true);
            string keptDir = TestEnv.BookDir(kept), goneDir = TestEnv.BookDir(gone);
            MainFrm main = ShowMain(Xian);
            BooksTree tree = Tree(main);

            // Clean: chapters before the last read one (offset 4) go, the rest and the book stay.
            Ui.Do(() => Ui.Click(Cards(main), CardButton(main, "cd1", "clean_books_all_button")));
            // Cleaning finishes in the background; the test waits until chapter 3's file is gone,
            // then checks the rest.
            TestEnv.WaitFor(() => !File.Exists(Path.Combine(keptDir, "3")));
            Assert.False(File.Exists(Path.Combine(keptDir, "1")) || File.Exists(Path.Combine(keptDir, "2")));
            Assert.True(File.Exists(Path.Combine(keptDir, "4")) && File.Exists(Path.Combine(keptDir, "5")));
            // Cleaned chapters stay in ChapterList flagged with IsDel rather than being removed.
            Assert.Equal(new[] { 1, 2, 3 }, kept.ChapterList.Where(c => c.IsDel).Select(c => c.Offset));
            // The status title names the book just acted on.
            Assert.Equal("甲书", Ui.Get(() => main.statusTitle.Text));
            Assert.Equal("cd1", Ui.Get(() => CardMds(main)));

            // Delete the only book of 都市: it leaves the shelf, the index, the tree and the disk.
            Ui.Do(() => Ui.Click(tree, tree.getGroupByName(Dushi).Controls[0]));
            Ui.WaitFor(() => CardMds(main) == "cd2");
            Ui.Do(() => Ui.Click(Cards(main), CardButton(main, "cd2", "del_leibie")));
            // The book list changes within the click, while the directory is removed later and is
            // polled for below.
            Assert.Equal(new[] { "cd1" }, LocalManage.Books.Select(b => b.MD));
            Assert.Equal("乙书", Ui.Get(() => main.statusTitle.Text));
            Ui.Do(() =>
            {
                DuiBaseControl g = tree.getGroupByName(Dushi);
                Assert.Equal("", RowMds(g));
                // With its only book gone, the group hides, as empty groups do at start.
                Assert.False(g.Visible);
                Assert.Equal("cd1", RowMds(tree.getGroupByName(Xian)));
                Assert.DoesNotContain("cd2", CardMds(main));
            });
            TestEnv.WaitFor(() => !Directory.Exists(goneDir));
            Assert.True(Directory.Exists(keptDir));
            Ui.Do(() => main.ExitProgram());

            // A fresh load from Books\index finds only the kept book, with its clean marks.
            LocalManage.Init(FileVersionInfo.GetVersionInfo(typeof(MainFrm).Assembly.Location), new Version(1, 0));
            Book reloaded = LocalManage.Books.Single();
            Assert.Equal("cd1", reloaded.MD);
            // The IsDel marks were saved with the index, so they survive the reload.
            Assert.Equal(new[] { 1, 2, 3 }, reloaded.ChapterList.Where(c => c.IsDel).Select(c => c.Offset));
        }

        /// <summary>
        /// Clicks a card's export button (its handler blocks in ShowDialog), drives the dialog with
        /// drive on the UI thread, then closes it (also when drive fails, so no modal loop is
        /// left running) and returns what drive returned.
        /// </summary>
        static string Export(MainFrm main, string md, Func<ExportFile, string> drive)
        {
            // Posted rather than run with Ui.Do, because the click's ShowDialog would block the
            // call until the dialog closed.
            Ui.Post(() => Ui.Click(Cards(main), CardButton(main, md, "export")));
            ExportFile dlg = null;
            // The dialog is matched by its book's md, so a dialog for another book is not picked
            // up.
            Ui.WaitFor(() => (dlg = Application.OpenForms.OfType<ExportFile>().FirstOrDefault(f => f.Visible && f.book.MD == md)) != null);
            try
            {
                return Ui.Get(() => drive(dlg));
            }
            finally
            {
                // Closing the dialog ends its modal loop and lets the posted click return.
                Ui.Do(() => dlg.Close());
                Ui.WaitFor(() => !dlg.Visible);
            }
        }

        [Fact]
        public void ExportWritesTxtAsOneFileOrFilePerChapterRawOrFiltered()
        {
            TestEnv.Reset();
            Book b = TestEnv.AddBook("ex1", "导出书", "仙侠", 4, true);
            // Chapter 3 has no stored text and is left out.
            File.Delete(Path.Combine(TestEnv.BookDir(b), "3"));
            MainFrm main = ShowMain(Xian);
            string outDir = Path.Combine(TestEnv.Dir, "out");
            // One dialog session runs two exports; the two messages are joined with | and split
            // apart again.
            string[] messages = Export(main, "ex1", dlg =>
            {
                dlg.rbTxt.Checked = true;
                dlg.rbKeepText.Checked = true;
                dlg.rbOneFile.Checked = true;
                // An empty path sends the export to the Export folder beside Books, as checked
                // below.
                dlg.txtPath.Text = "";
                dlg.btnExport.PerformClick();
                string first = dlg.lblMessage.Text;
                dlg.rbFilterText.Checked = true;
                dlg.rbFilePerChapter.Checked = true;
                dlg.txtPath.Text = outDir;
                dlg.btnExport.PerformClick();
                return first + "|" + dlg.lblMessage.Text;
            }).Split('|');
            Ui.Do(() => main.ExitProgram());

            // One file, stored text kept, in the Export folder beside Books.
            string one = Path.Combine(TestEnv.Dir, "Export", "导出书.txt");
            // Three chapters: chapter 3 of the four has no text and is skipped.
            Assert.StartsWith("已导出 3 章", messages[0]);
            Assert.True(File.Exists(one), messages[0]);
            string text = File.ReadAllText(one);
            // Raw mode keeps the stored HTML as it is, each chapter written as its title, CRLF,
            // then its text.
            Assert.Contains("导出书第1章\r\n<p>导出书正文1</p><br/>第二段1", text);
            Assert.DoesNotContain("导出书第3章", text);
            // Chapters are written in offset order.
            Assert.True(text.IndexOf("导出书第2章") < text.IndexOf("导出书第4章"));

            // One file a chapter, filtered, in the chosen folder.
            Assert.StartsWith("已导出 3 章", messages[1]);
            string[] files = Directory.GetFiles(Path.Combine(outDir, "导出书")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            // File names are the offset, a dot, the title and .txt; offsets 1, 2 and 4 keep the
            // gap left by chapter 3.
            Assert.Equal(new[] { "1.导出书第1章.txt", "2.导出书第2章.txt", "4.导出书第4章.txt" }, files);
            string second = File.ReadAllText(Path.Combine(outDir, "导出书", files[1]));
            // Filtered output is the title line, the FilterText result and a closing CRLF, with no
            // tag left.
            Assert.Equal("导出书第2章\r\n" + LocalManage.FilterText("<p>导出书正文2</p><br/>第二段2") + "\r\n", second);
            Assert.DoesNotContain("<", second);
            // The choices are kept in the ini.
            Assert.Equal(2, LocalManage.Cfg.FilterTxt);
            Assert.Equal(2, LocalManage.Cfg.AllInOneTxt);
            Assert.Equal(outDir, LocalManage.Cfg.PathTxt);
        }

        [Fact]
        public void ExportWritesEpubAndNothingForABookWithoutChapters()
        {
            TestEnv.Reset();
            TestEnv.AddBook("ep1", "电子书", "仙侠", 3, true);
            // false gives ep2 no stored chapter text.
            TestEnv.AddBook("ep2", "空书", "仙侠", 2, false);
            MainFrm main = ShowMain(Xian);
            string message = Export(main, "ep1", dlg =>
            {
                dlg.rbEpub.Checked = true;
                dlg.txtPath.Text = "";
                dlg.btnExport.PerformClick();
                return dlg.lblMessage.Text;
            });
            string epub = Path.Combine(TestEnv.Dir, "Export", "电子书.epub");
            Assert.True(File.Exists(epub), message);
            byte[] bytes = File.ReadAllBytes(epub);
            // The first entry is "mimetype", stored, its text at byte 38.
            Assert.Equal(0x04034b50, BitConverter.ToInt32(bytes, 0));
            Assert.Equal(0, BitConverter.ToInt16(bytes, 8));
            // The local header is 30 bytes, so the 8-byte name mimetype starts at 30 and its
            // content follows at 38, 28 ASCII bytes for the two; EPUB requires this first,
            // uncompressed entry.
            Assert.Equal("mimetypeapplication/epub+zip", Encoding.ASCII.GetString(bytes, 30, 28));
            Dictionary<string, string> entries = ReadZip(bytes);
            // An ordinal sort puts the uppercase META-INF first and orders the rest by code point.
            Assert.Equal(new[] { "META-INF/container.xml", "chapter1.xhtml", "chapter2.xhtml", "chapter3.xhtml", "content.opf", "mimetype", "toc.ncx" },
                entries.Keys.OrderBy(k => k, StringComparer.Ordinal));
            // Each chapter becomes an xhtml page: the title as an h2 and each part split at <br/>
            // as its own paragraph.
            Assert.Contains("<h2>电子书第2章</h2>", entries["chapter2.xhtml"]);
            Assert.Contains("<p>电子书正文2</p>", entries["chapter2.xhtml"]);
            Assert.Contains("<p>第二段2</p>", entries["chapter2.xhtml"]);
            Assert.Contains("<dc:title>电子书</dc:title>", entries["content.opf"]);
            Assert.Contains("full-path=\"content.opf\"", entries["META-INF/container.xml"]);

            // ep2 has no downloaded chapter, so this export only reports that.
            message = Export(main, "ep2", dlg =>
            {
                dlg.rbTxt.Checked = true;
                dlg.btnExport.PerformClick();
                return dlg.lblMessage.Text;
            });
            Ui.Do(() => main.ExitProgram());
            Assert.Equal("《空书》还没有已下载的章节，没有导出任何文件。", message);
            // Only the epub is in Export, because the empty book wrote no file.
            Assert.Equal(new[] { "电子书.epub" }, Directory.GetFileSystemEntries(Path.Combine(TestEnv.Dir, "Export")).Select(Path.GetFileName));
        }

        /// <summary>
        /// The entries of a zip (names to UTF-8 texts).
        /// </summary>
        static Dictionary<string, string> ReadZip(byte[] z)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream(z)))
            {
                // Each entry is read fully as UTF-8 while the archive is still open; the keys are
                // full entry paths, such as META-INF/container.xml.
                return zip.Entries.ToDictionary(e => e.FullName, e => new StreamReader(e.Open(), Encoding.UTF8).ReadToEnd());
            }
        }
    }
}
