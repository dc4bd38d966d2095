using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using MelneVik;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The library's online jobs (OnlineGet) against the stand-in book service and its catalogue.
    /// </summary>
    public class OnlineTests
    {
        [Fact]
        public void SearchFindsByTitleAndAuthorInPages()
        {
            TestEnv.Reset();
            using (new BookService())
            {
                searchResult title = OnlineGet.searchByKeyWords("星河", 1, 30);
                Assert.Equal(new[] { "bk1004", "bk1005" }, title.ResultList.Select(b => b.MD));
                Assert.Equal(new[] { "星河之下", "星河旅人" }, title.ResultList.Select(b => b.Title));
                Assert.Equal(new[] { "bk1005" }, OnlineGet.searchByKeyWords("陆远舟", 1, 30).ResultList.Select(b => b.MD));

                // "记" matches 3 books, 2 a page; a page number below 1 asks for page 1.
                searchResult p1 = OnlineGet.searchByKeyWords("记", 0, 30);
                searchResult p2 = OnlineGet.searchByKeyWords("记", 2, 30);
                Assert.Equal(new[] { 1, 2, 3, 2 }, new[] { p1.PageNo, p1.PageCount, p1.TotalCount, p1.ResultList.Count });
                Assert.Equal(new[] { 2, 2, 3, 1 }, new[] { p2.PageNo, p2.PageCount, p2.TotalCount, p2.ResultList.Count });
                Assert.Equal(3, p1.ResultList.Concat(p2.ResultList).Select(b => b.MD).Distinct().Count());

                // The service answers an empty keyword with an empty page, so null means no request.
                Assert.Null(OnlineGet.searchByKeyWords("", 1, 30));
            }
        }

        [Fact]
        public void NewBookInfoStoresBookThenAppendsOnlyNewChapters()
        {
            TestEnv.Reset();
            using (BookService service = new BookService())
            {
                Assert.True(OnlineGet.newBookInfo("bk1006"));
                Book b = LocalManage.getByMd("bk1006");
                Assert.Same(b, LocalManage.Books.Single());
                Assert.Equal("逆风翻盘", b.Title);
                AssertMenu(b, Chapters(Catalogue(service), "bk1006"));
                Assert.Equal(b.ChapterList.Select(c => c.CMD), LocalManage.loadCs(b, false).chapter.Select(c => c.CMD));
                Assert.Equal(new[] { "bk1006:8" }, Shelf().Select(x => x.MD + ":" + x.ChapterNum));

                // The cover is the service's picture (60x80), not the built-in blank placeholder.
                Assert.True(File.Exists(LocalManage.Path_base + "Books\\" + b.BKey + "\\logo.jpg"));
                using (System.Drawing.Image cover = LocalManage.ReadCorverByKey(b.BKey))
                using (System.Drawing.Image blank = MelneVik.Properties.Resources.BookCover)
                {
                    Assert.NotEqual(blank.Size, cover.Size);
                }

                // Two chapters published: only they are appended, with the next offsets.
                JObject cat = Catalogue(service);
                JArray chs = Chapters(cat, "bk1006");
                chs.Add(new JObject { ["name"] = "第九章 决赛", ["cmd"] = "nf-c09", ["url"] = "nf-0009", ["text"] = new JArray("决赛开始了。") });
                chs.Add(new JObject { ["name"] = "第十章 冠军", ["cmd"] = "nf-c10", ["url"] = "nf-0010", ["text"] = new JArray("奖杯举了起来。") });
                File.WriteAllText(service.Catalogue, cat.ToString());
                List<Chapter> old = b.ChapterList.ToList();
                Assert.True(OnlineGet.newBookInfo("bk1006"));
                AssertMenu(b, chs);
                Assert.Equal(old, b.ChapterList.Take(8));
                Assert.Equal(10, b.ChapterNum);
                Assert.Equal("第十章 冠军", b.ChapterTitle);
                Assert.Equal(b.ChapterList.Select(c => c.CMD), LocalManage.loadCs(b, false).chapter.Select(c => c.CMD));
                Assert.Equal(new[] { "bk1006:10" }, Shelf().Select(x => x.MD + ":" + x.ChapterNum));

                Assert.False(OnlineGet.newBookInfo("bk1006"));
                Assert.Equal(10, b.ChapterList.Count);
            }
        }

        [Fact]
        public void ChapterRepliesLineUpTextsWithDetails()
        {
            TestEnv.Reset();
            using (BookService service = new BookService())
            {
                JObject cat = Catalogue(service);
                JArray chs = Chapters(cat, "bk1001");
                List<Chapter> menu = chs.Select(c => new Chapter { Title = (string)c["name"], CMD = (string)c["cmd"], Url = (string)c["url"] }).ToList();

                AssertLinedUp(OnlineGet.getChapter("bk1001", menu[2].Url), chs, menu.GetRange(2, 1));
                AssertLinedUp(OnlineGet.getChapter("bk9001", "qy-b-0003"), Chapters(cat, "bk9001"), menu.GetRange(2, 1));
                // Prev: the 3 chapters before the anchors 5..7; next: the 4 after the anchors 2..4.
                AssertLinedUp(OnlineGet.getPrevChaptes("bk1001", menu.GetRange(4, 3), 3), chs, menu.GetRange(1, 3));
                AssertLinedUp(OnlineGet.getNextChaptes("bk1001", menu.GetRange(1, 3), 4), chs, menu.GetRange(4, 4));

                // An unknown chapter gives an empty result; an empty url sends nothing.
                HtmlJson missing = OnlineGet.getChapter("bk1001", "qy-a-9999");
                Assert.Empty(missing.list.ChapterList);
                Assert.Equal("", missing.html);
                Assert.Null(OnlineGet.getChapter("bk1001", ""));
            }
        }

        [Fact]
        public void DownloadListFetchesEveryChapterOfNewBook()
        {
            TestEnv.Reset();
            using (BookService service = new BookService())
            {
                Assert.True(OnlineGet.newBookInfo("bk1005"));
                Book b = LocalManage.getByMd("bk1005");
                JArray chs = Chapters(Catalogue(service), "bk1005");
                List<ChapterDownObject> batches = OnlineGet.getDownObjectList("bk1005");
                Assert.Equal(b.ChapterList, batches.SelectMany(d => d.ChapterList));
                foreach (ChapterDownObject d in batches)
                {
                    Assert.Equal(d.ChapterList.Count, Downloader.BookDownloader.DownloadChapters(d).count);
                }
                foreach (Chapter c in b.ChapterList)
                {
                    Assert.True(c.DownTicks > 0, c.CMD + " not marked downloaded");
                    AssertHolds(chs[c.Offset - 1], LocalManage.loadChapterByMD("bk1005", c.Offset.ToString()));
                }
                Assert.Empty(OnlineGet.getDownObjectList("bk1005"));
            }
        }

        [Fact]
        public void OneSimilarSwapsSourcesInTurn()
        {
            TestEnv.Reset();
            using (BookService service = new BookService())
            {
                JObject cat = Catalogue(service);
                Assert.True(OnlineGet.newBookInfo("bk1003"));
                Book b = LocalManage.getByMd("bk1003");
                string cmd = b.ChapterList[1].CMD;
                LocalManage.saveChapterByMD("bk1003", "2", "旧文");

                // First the other source's text, then the chapter's own again.
                Assert.True(OnlineGet.getOneSimilar("bk1003", cmd));
                string text = LocalManage.loadChapterByMD("bk1003", "2");
                AssertHolds(Chapters(cat, "bk9003")[1], text);
                Assert.DoesNotContain("旧文", text);
                TestEnv.WaitFor(() => SavedChapter(b, 1, c => c.SimilarNo == 1 && c.SimilarList.Single().MD == "bk9003"));
                Assert.True(OnlineGet.getOneSimilar("bk1003", cmd));
                text = LocalManage.loadChapterByMD("bk1003", "2");
                AssertHolds(Chapters(cat, "bk1003")[1], text);
                Assert.DoesNotContain((string)Chapters(cat, "bk9003")[1]["text"][0], text);
                TestEnv.WaitFor(() => SavedChapter(b, 1, c => c.SimilarNo == 0));

                // The last chapter has no second source.
                Assert.False(OnlineGet.getOneSimilar("bk1003", b.ChapterList.Last().CMD));
                Assert.Equal("", LocalManage.loadChapterByMD("bk1003", b.ChapterList.Last().Offset.ToString()));
            }
        }

        [Fact]
        public void NewBookInfoLeavesOutReplyWithoutBookAndSavesCoverThatIsNoImage()
        {
            TestEnv.Reset();
            string menu = "{\"update\":\"all\",\"chapter\":[{\"name\":\"第一章\",\"cmd\":\"x-c1\",\"url\":\"x-u1\"}],\"book\":{\"md\":\"\",\"book\":\"无名书\"}}";
            using (Serve(path => path == "/api/app/menu" ? menu : "not a picture"))
            {
                // The reply's book carries no MD: nothing to store, and no failure.
                Assert.False(OnlineGet.newBookInfo("x1"));
                Assert.Empty(LocalManage.Books);

                // The cover's address answers with bytes that are no picture: the built-in cover
                // is saved and the book is stored.
                menu = menu.Replace("\"md\":\"\"", "\"md\":\"x1\",\"picurl\":\"http://k.sogou.com/cover/x1.png?v=1\"");
                Assert.True(OnlineGet.newBookInfo("x1"));
                Book b = LocalManage.getByMd("x1");
                Assert.Equal(new[] { "x-c1" }, b.ChapterList.Select(c => c.CMD));
                Assert.True(File.Exists(Path.Combine(TestEnv.BookDir(b), "logo.jpg")));
            }
        }

        /// <summary>
        /// A service on a free port, set as the proxy, that answers every request with the text
        /// reply gives for its path: replies the stand-in service never sends.
        /// </summary>
        static IDisposable Serve(Func<string, string> reply)
        {
            System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch (Exception) { return; }
                    byte[] body = Encoding.UTF8.GetBytes(reply(ctx.Request.Url.AbsolutePath));
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            return listener;
        }

        static JObject Catalogue(BookService service)
        {
            return JObject.Parse(File.ReadAllText(service.Catalogue));
        }

        /// <summary>
        /// The chapters of a book or of one of its sources in the catalogue.
        /// </summary>
        static JArray Chapters(JObject cat, string md)
        {
            JToken entry = cat["books"].SelectMany(b => new[] { b }.Concat(b["sources"] ?? new JArray())).First(e => (string)e["md"] == md);
            return (JArray)entry["chapters"];
        }

        static void AssertMenu(Book b, JArray chs)
        {
            Assert.Equal(chs.Select(c => (string)c["cmd"]), b.ChapterList.Select(c => c.CMD));
            Assert.Equal(chs.Select(c => (string)c["name"]), b.ChapterList.Select(c => c.Title));
            Assert.Equal(Enumerable.Range(1, chs.Count), b.ChapterList.Select(c => c.Offset));
        }

        /// <summary>
        /// The text holds every paragraph of the catalogue chapter.
        /// </summary>
        static void AssertHolds(JToken chapter, string text)
        {
            foreach (JToken p in chapter["text"]) Assert.Contains((string)p, text);
        }

        /// <summary>
        /// Splits the reply the way BookDownloader.DownloadChapters does: the details are the
        /// wanted chapters, one text piece each, piece i holding the text of detail i.
        /// </summary>
        static void AssertLinedUp(HtmlJson hj, JArray chs, List<Chapter> wanted)
        {
            string[] pieces = hj.html.Split(new[] { StringTable.LookupTable.VFrKCi2oL1(940) }, StringSplitOptions.RemoveEmptyEntries);
            List<ChapterBasic> detail = hj.list.ChapterList;
            Assert.Equal(wanted.Select(c => c.CMD), detail.Select(d => d.CMD));
            Assert.Equal(detail.Count, pieces.Length);
            for (int i = 0; i < pieces.Length; i++)
            {
                JToken ch = chs.First(c => (string)c["cmd"] == detail[i].CMD);
                Assert.Equal((string)ch["url"], detail[i].Url);
                AssertHolds(ch, pieces[i]);
            }
        }

        /// <summary>
        /// The shelf as the program reads it back from Books\index at start.
        /// </summary>
        static List<Book> Shelf()
        {
            MethodInfo load = typeof(LocalManage).GetMethod("loadBookList", BindingFlags.NonPublic | BindingFlags.Static);
            return (List<Book>)load.Invoke(null, new object[] { false });
        }

        /// <summary>
        /// Whether the saved chapter index has chapter i matching; false while it is being written.
        /// </summary>
        static bool SavedChapter(Book b, int i, Func<Chapter, bool> match)
        {
            try { return match(LocalManage.loadCs(b, false).chapter[i]); }
            catch (Exception) { return false; }
        }
    }
}
