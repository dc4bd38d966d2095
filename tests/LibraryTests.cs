using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using MelneVik;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's jobs (MelneVik): the shelf and chapters on disk, the ini settings, the
    /// genre groups, the thread helper and the grouping of chapters into download requests.
    /// </summary>
    public class LibraryTests
    {
        static readonly string ExePath = typeof(YouBook.MainFrm).Assembly.Location;

        /// <summary>Starts the library the way the splash does, with the program's versions.</summary>
        static void Init()
        {
            LocalManage.Init(FileVersionInfo.GetVersionInfo(ExePath), typeof(YouBook.MainFrm).Assembly.GetName().Version);
        }

        /// <summary>Stores a file version in YouBook.ini and reloads the shelf from disk through Init.</summary>
        static void InitWithStoredVersion(string version)
        {
            LocalManage.Cfg.MyFileVersion = version;
            LocalManage.saveCfg();
            LocalManage.Books = new List<Book>();
            Init();
        }

        static string ChapterFile(Book b, int offset)
        {
            return Path.Combine(TestEnv.BookDir(b), offset.ToString());
        }

        static string Text(string md, int offset)
        {
            return LocalManage.loadChapterByMD(md, offset.ToString());
        }

        /// <summary>The file holds Base64 of GZip data whose content is the given text, never the text itself.</summary>
        static void AssertZipped(string path, string plain)
        {
            string raw = File.ReadAllText(path, Encoding.UTF8);
            Assert.DoesNotContain(plain, raw);
            byte[] bytes = Convert.FromBase64String(raw);
            Assert.True(bytes.Length > 2 && bytes[0] == 0x1f && bytes[1] == 0x8b, "not gzip data");
            using (var zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip, Encoding.UTF8))
                Assert.Contains(plain, reader.ReadToEnd());
        }

        [Fact]
        public void ChaptersAndIndexAreStoredZippedAndReadBack()
        {
            TestEnv.Reset();
            Book b = new Book { MD = "gz1", Title = "压缩书", Type = "玄幻" };
            string text = "<p>第一章正文 ü &nbsp;</p><br/>第二段" + new string('字', 300);
            LocalManage.saveChapterByKey(b.BKey, "1", text);
            AssertZipped(ChapterFile(b, 1), "第一章正文");
            Assert.Equal(text, LocalManage.loadChapterByKey(b.BKey, "1"));
            Assert.Equal(text, Text("gz1", 1));
            Assert.Equal("", Text("gz1", 2));

            var cs = new List<Chapter>
            {
                new Chapter { Title = "第一章", CMD = "c1", Url = "u1", Offset = 1, DownTicks = 5 },
                new Chapter { Title = "第二章", CMD = "c2", Url = "u2", Offset = 2, ReadTicks = 7, IsDel = true },
            };
            cs[1].SimilarList.Add(new Similar { MD = "other", Url = "x2" });
            LocalManage.saveCsByKey(b.BKey, cs);
            AssertZipped(Path.Combine(TestEnv.BookDir(b), "index"), "第二章");

            BookChapters back = LocalManage.loadCs(b, false);
            Assert.Equal(new[] { "c1", "c2" }, back.chapter.Select(c => c.CMD));
            Assert.Equal(new[] { "第一章", "第二章" }, back.chapter.Select(c => c.Title));
            Assert.Equal(new[] { 1, 2 }, back.chapter.Select(c => c.Offset));
            Assert.Equal(5, back.chapter[0].DownTicks);
            Assert.Equal(7, back.chapter[1].ReadTicks);
            Assert.True(back.chapter[1].IsDel);
            Assert.Equal("x2", back.chapter[1].SimilarList.Single().Url);
            // A book with no index file has no chapter list.
            Assert.Null(LocalManage.loadCs(new Book { MD = "none" }, false));
        }

        [Fact]
        public void InitReloadsShelfAndCleansUpOnlyBelowVersion03()
        {
            TestEnv.Reset();
            FileVersionInfo fv = FileVersionInfo.GetVersionInfo(ExePath);
            Assert.Equal("0.3.0.0", fv.FileVersion);

            // Book a1: 6 chapters; the one at offset 4 repeats the CMD of offset 2, offset 5 is
            // the one read last. A second shelf entry repeats a1's MD; b1 is a plain book.
            Book a = TestEnv.AddBook("a1", "甲书", "玄幻", 6, true);
            string[] texts = Enumerable.Range(1, 6).Select(i => Text("a1", i)).ToArray();
            a.ChapterList[3].CMD = a.ChapterList[1].CMD;
            a.ChapterList[4].ReadTicks = 1000;
            a.lastReadTicks = 1000;
            a.lastReadOffSet = 5;
            LocalManage.saveCsByKey(a.BKey, a.ChapterList);
            LocalManage.Books.Add(new Book { MD = "a1", Title = "甲书重复", Type = "玄幻" });
            TestEnv.AddBook("b1", "乙书", "都市", 3, true);
            LocalManage.SaveBooks();

            // Stored version 0.3: the shelf comes back as saved, no clean-up.
            InitWithStoredVersion("0.3.0.0");
            Assert.Equal(new[] { "a1", "a1", "b1" }, LocalManage.Books.Select(x => x.MD));
            Book a03 = LocalManage.Books[0];
            Assert.Equal("甲书", a03.Title);
            Assert.Equal(6, a03.ChapterList.Count);
            Assert.Equal("a1-c2", a03.ChapterList[3].CMD);
            Assert.Equal(5, a03.lastReadOffSet);
            Assert.Equal(texts[5], Text("a1", 6));
            Assert.Equal(3, LocalManage.Books[2].ChapterList.Count);

            // Stored version 0.2: the duplicate book and the duplicate chapter go, the chapters
            // are renumbered 1..5 with their files renamed, and the read chapter keeps the mark.
            InitWithStoredVersion("0.2.0.0");
            for (int pass = 0; pass < 2; pass++)
            {
                Assert.Equal(new[] { "a1", "b1" }, LocalManage.Books.Select(x => x.MD));
                Book a02 = LocalManage.Books[0];
                Assert.Equal("甲书", a02.Title);
                Assert.Equal(new[] { "a1-c1", "a1-c2", "a1-c3", "a1-c5", "a1-c6" }, a02.ChapterList.Select(c => c.CMD));
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, a02.ChapterList.Select(c => c.Offset));
                Assert.Equal(4, a02.lastReadOffSet);
                Assert.Equal(5, a02.ChapterNum);
                Assert.Equal("甲书第6章", a02.ChapterTitle);
                Assert.Equal(new[] { texts[0], texts[1], texts[2], texts[4], texts[5] }, Enumerable.Range(1, 5).Select(i => Text("a1", i)));
                Assert.False(File.Exists(ChapterFile(a02, 6)));
                Assert.Equal(3, LocalManage.Books[1].ChapterList.Count);
                Assert.Contains("乙书正文3", Text("b1", 3));

                // Init stored the program's file version; the clean-up was saved, so a second
                // start (now at 0.3) finds the same shelf.
                IniCfg ini = new IniCfg { FileName = Path.Combine(TestEnv.Dir, "YouBook.ini") };
                ini.Open();
                Assert.Equal("0.3.0.0", ini.MyFileVersion);
                LocalManage.Books = new List<Book>();
                Init();
            }
        }

        [Fact]
        public void DelBookAndCleanByMdRemoveFilesFromDisk()
        {
            TestEnv.Reset();
            Book gone = TestEnv.AddBook("d1", "删书", "玄幻", 3, true);
            Book kept = TestEnv.AddBook("d2", "留书", "仙侠", 5, true);
            string goneDir = TestEnv.BookDir(gone);
            Assert.True(Directory.Exists(goneDir));

            LocalManage.delBook(gone);
            Assert.False(LocalManage.isExistsByMd("d1"));
            TestEnv.WaitFor(() => !Directory.Exists(goneDir));
            Assert.True(File.Exists(ChapterFile(kept, 1)));
            InitWithStoredVersion("0.3.0.0");
            Assert.Equal(new[] { "d2" }, LocalManage.Books.Select(x => x.MD));

            // Chapters before the last read one (3) are deleted and marked; 3..5 stay.
            kept = LocalManage.getByMd("d2");
            kept.lastReadOffSet = 3;
            LocalManage.CleanByMd("d2");
            TestEnv.WaitFor(() => !File.Exists(ChapterFile(kept, 1)) && !File.Exists(ChapterFile(kept, 2)));
            for (int i = 3; i <= 5; i++) Assert.Contains("留书正文" + i, Text("d2", i));
            bool[] marks = { true, true, false, false, false };
            Assert.Equal(marks, kept.ChapterList.Select(c => c.IsDel));
            Assert.Equal(marks, LocalManage.loadCs(kept, false).chapter.Select(c => c.IsDel));
            Assert.Equal(5, kept.ChapterList.Count);
        }

        [Fact]
        public void SettingsRoundTripAndClampOutOfRangeValues()
        {
            TestEnv.Reset();
            IniCfg c = LocalManage.Cfg;
            c.Fontfamily = "宋体"; c.Fontsize = "22"; c.EnableKeys = true; c.Key = 66; c.Modifier = 3;
            c.AutoUpdate = true; c.Times = 200; c.DoHide = true; c.Speed = 77; c.FilterTxt = 1;
            c.AllInOneTxt = 2; c.PathTxt = "/tmp/导出"; c.MyFileVersion = "0.2.0.0";
            LocalManage.saveCfg();
            LocalManage.Cfg = new IniCfg();
            LocalManage.loadCfg();
            c = LocalManage.Cfg;
            Assert.Equal(new object[] { "宋体", "22", true, 66, 3, true, 200, true, 77, 1, 2, "/tmp/导出", "0.2.0.0" },
                new object[] { c.Fontfamily, c.Fontsize, c.EnableKeys, c.Key, c.Modifier, c.AutoUpdate, c.Times, c.DoHide, c.Speed, c.FilterTxt, c.AllInOneTxt, c.PathTxt, c.MyFileVersion });

            // Values written by hand outside the ranges are clamped when read, on both sides.
            foreach (var v in new[] { new[] { 5, 0, 0, -3, 30, 1, 1, 1 }, new[] { 999, 250, 9, 3, 360, 100, 2, 2 } })
            {
                File.WriteAllText(Path.Combine(TestEnv.Dir, "YouBook.ini"),
                    "[AutoUpdate]\r\nEnable=1\r\nInterval=" + v[0] + "\r\n[AutoScroll]\r\nSpeed=" + v[1] +
                    "\r\n[TxtFile]\r\nFilter=" + v[2] + "\r\nInOne=" + v[3] + "\r\n", new UTF8Encoding(false));
                LocalManage.Cfg = new IniCfg();
                LocalManage.loadCfg();
                c = LocalManage.Cfg;
                Assert.Equal(new[] { v[4], v[5], v[6], v[7] }, new[] { c.Times, c.Speed, c.FilterTxt, c.AllInOneTxt });
                Assert.True(c.AutoUpdate);
            }
        }

        [Fact]
        public void TypeGroupsAndOtherCatchAll()
        {
            TestEnv.Reset();
            string[] types = { "女生", "都市", "玄幻小说", "言情", "其他", "仙侠", "历史" };
            for (int i = 0; i < types.Length; i++)
                LocalManage.Books.Add(new Book { MD = "t" + i, Title = "书" + i, Type = types[i] });

            Func<List<Book>, string[]> mds = l => l.Select(b => b.MD).ToArray();
            Assert.Equal(new[] { "t2" }, mds(LocalManage.getByType("玄幻.奇幻")));
            Assert.Equal(new[] { "t1", "t3" }, mds(LocalManage.getByType("都市.言情.娱乐")));
            Assert.Equal(new[] { "t0", "t4" }, mds(LocalManage.getByType("其他")));
            Assert.Empty(LocalManage.getByType("科幻.灵异.悬疑"));
            Assert.Empty(LocalManage.getByType(""));
            // The shelf grouped in types_str order, shelf order kept inside a group.
            Assert.Equal(new[] { "t2", "t5", "t6", "t1", "t3", "t0", "t4" }, mds(LocalManage.getByTypeOrder()));

            Assert.Equal("玄幻.奇幻", LocalManage.getTypeNameByMD("t2"));
            Assert.Equal("都市.言情.娱乐", LocalManage.getTypeNameByMD("t3"));
            Assert.Equal("军事.历史", LocalManage.getTypeNameByMD("t6"));
            Assert.Equal("其他", LocalManage.getTypeNameByMD("t0"));
            Assert.Equal("其他", LocalManage.getTypeNameByMD("t4"));
            Assert.Equal("", LocalManage.getTypeNameByMD("unknown"));
        }

        [Fact]
        public void ThreadHelpReportsEachItemAndEachBatchOnce()
        {
            int ones = 0, alls = 0;
            var results = new ConcurrentBag<object>();
            ThreadHelp th = new ThreadHelp(r => { results.Add(r); Interlocked.Increment(ref ones); }, r => Interlocked.Increment(ref alls), null, 3);

            for (int i = 0; i < 6; i++)
                th.QueueWorkItem(new Amib.Threading.Func<int, object>(n => { Thread.Sleep(20); return n; }), i);
            Assert.Equal(6, th.allCount);
            Thread.Sleep(200);
            Assert.Equal(0, ones); // queued items wait for Start
            th.Start();
            TestEnv.WaitFor(() => Volatile.Read(ref alls) == 1);
            Thread.Sleep(200);
            Assert.Equal(6, ones);
            Assert.Equal(1, alls);
            Assert.Equal(new object[] { 0, 1, 2, 3, 4, 5 }, results.OrderBy(r => (int)r));
            Assert.Equal(0, th.allCount);
            Assert.Equal(0, th.finishedCount);
            Assert.True(th.IsFinished());

            // A second batch on the started helper is counted from zero. Its items wait on a gate
            // until all are queued, so the batch cannot end before it is complete.
            var gate = new ManualResetEvent(false);
            for (int i = 10; i < 13; i++)
                th.QueueWorkItem(new Amib.Threading.Func<int, object>(n => { gate.WaitOne(); return n; }), i);
            Assert.Equal(3, th.allCount);
            Assert.False(th.IsFinished());
            gate.Set();
            TestEnv.WaitFor(() => Volatile.Read(ref alls) == 2);
            Thread.Sleep(200);
            Assert.Equal(9, ones);
            Assert.Equal(2, alls);
            Assert.Equal(0, th.allCount);
            Assert.Equal(0, th.finishedCount);

            // A job that throws, the last of its batch, still ends the batch.
            th.QueueWorkItem(new Amib.Threading.Func<int, object>(n => { throw new InvalidOperationException("job " + n); }), 20);
            TestEnv.WaitFor(() => Volatile.Read(ref alls) == 3);
            Assert.Equal(9, ones);
            Assert.Equal(0, th.allCount);
            Assert.Equal(0, th.finishedCount);

            // Made with StartSuspended false, a helper runs its jobs without Start.
            int ran = 0;
            ThreadHelp running = new ThreadHelp(null, r => Interlocked.Increment(ref ran), null, 1, false);
            running.QueueWorkItem(new Amib.Threading.Func<int, object>(n => n), 1);
            TestEnv.WaitFor(() => Volatile.Read(ref ran) == 1);
        }

        [Fact]
        public void DownObjectListBuildsPrevNextAndLoneRequests()
        {
            TestEnv.Reset();
            // 12 chapters; not downloaded: 1-2 (start of the book), 6-8, 10 (alone between
            // downloaded ones), 11 (not downloaded but deleted, so skipped) and 12 (the last).
            Book b = TestEnv.AddBook("g1", "分组书", "玄幻", 12, true);
            foreach (int off in new[] { 1, 2, 6, 7, 8, 10, 11, 12 }) b.ChapterList[off - 1].DownTicks = 0;
            b.ChapterList[10].IsDel = true;

            List<ChapterDownObject> list = OnlineGet.getDownObjectList("g1");
            Func<List<Chapter>, int[]> offs = l => l == null ? null : l.Select(c => c.Offset).ToArray();
            Assert.Equal(new[] { Enum_Direction.prev, Enum_Direction.next, Enum_Direction.none, Enum_Direction.none },
                list.Select(o => o.Direction).ToArray());
            Assert.All(list, o => { Assert.Equal("g1", o.MD); Assert.Same(b, o.book); });
            // prev: the three chapters after the batch are its anchors.
            Assert.Equal(new[] { 1, 2 }, offs(list[0].ChapterList));
            Assert.Equal(new[] { 3, 4, 5 }, offs(list[0].Info_List));
            // next: the three chapters before the batch.
            Assert.Equal(new[] { 6, 7, 8 }, offs(list[1].ChapterList));
            Assert.Equal(new[] { 3, 4, 5 }, offs(list[1].Info_List));
            // lone chapters are requested by themselves, without anchors.
            Assert.Equal(new[] { 10 }, offs(list[2].ChapterList));
            Assert.Equal(new[] { 12 }, offs(list[3].ChapterList));
            Assert.Null(list[2].Info_List);
            Assert.Null(list[3].Info_List);

            Assert.Empty(OnlineGet.getDownObjectList("unknown"));
            b.ChapterList.ForEach(c => c.DownTicks = 1);
            Assert.Empty(OnlineGet.getDownObjectList("g1"));
        }
    }
}
