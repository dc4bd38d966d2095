/*
 * Talks to the online book service over HTTP and turns its JSON replies into the reader's book and
 * chapter objects. getJson and getJsonAndHtml make every request and pause briefly after each one.
 * The search, menu, chapter and similar-source calls only build query URLs and pass them through
 * those two. newBookInfo fetches either a book's full menu or only what follows its last three
 * stored chapters, merges new chapters by CMD, downloads the cover and saves through LocalManage.
 * getDownObjectList then groups chapters not yet downloaded into batches, each carrying three
 * neighbouring chapters that getPrevChaptes or getNextChaptes send as anchors.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Threading;
namespace MelneVik
{
    /// <summary>
    /// Menu response: update tells newBookInfo whether chapter holds chapters to merge ("append" or
    /// "all"), and book holds the book's own details. Every property starts empty rather than null
    /// when constructed.
    /// </summary>
    public class BookInfo
    {
        public BookInfo()
        {
            update = "";
            status = "";
            type = "";
            chapter = new System.Collections.Generic.List<Chapter>();
            book = new Book();
        }
        public string update { get; set; }        
        public string status { get; set; }        
        public string type { get; set; }
        public System.Collections.Generic.List<Chapter> chapter { get; set; }
        public Book book { get; set; }
    }
    /// <summary>
    /// One page of search results; the JsonProperty attributes map the service's field names onto
    /// these properties.
    /// </summary>
    public class searchResult
    {
        private System.Collections.Generic.List<Book> m_list = new System.Collections.Generic.List<Book>();
        public searchResult()
        {
            PageCount = 0;
            PageSize = 0;
            PageNo = 0;        
            TotalCount = 0;
        }
        [JsonProperty("pagetotal")]
        public int PageCount { get; set; }
        [JsonProperty("pagesize")]
        public int PageSize { get; set; }
        [JsonProperty("pagenum")]
        public int PageNo { get; set; }
        [JsonProperty("totalnum")]
        public int TotalCount { get; set; }
        [JsonProperty("list")]
        public System.Collections.Generic.List<Book> ResultList
        {
            get
            {
                // Each read drops books with an empty MD and stores the filtered list back in
                // m_list, so later reads see it filtered too; an empty list is replaced by a new
                // one.
                if (m_list.Count > 0)
                {
                    m_list = m_list.FindAll(b =>
                    {
                        return !string.IsNullOrEmpty(b.MD);
                    });
                }
                else
                {
                    m_list = new System.Collections.Generic.List<Book>();
                }
                return m_list;
            }
            set
            {
                m_list = value;
            }
        }
    }
    /// <summary>
    /// Wraps the chapter list that getJsonAndHtml cuts out of a chapter response, read from the key
    /// detail.
    /// </summary>
    public class DetailList
    {
        public DetailList()
        {
            ChapterList = new System.Collections.Generic.List<ChapterBasic>();
        }
        [JsonProperty("detail")]
        public System.Collections.Generic.List<ChapterBasic>  ChapterList { get; set; }
    }
    /// <summary>
    /// Result of getJsonAndHtml: html is the response text left once the JSON line is removed, and
    /// list holds the chapters parsed from that line.
    /// </summary>
    public class HtmlJson
    {
        public HtmlJson()
        {
            html = "";
            list = new DetailList();
        }
        public string html { get; set; }
        public DetailList list { get; set; }
    }
    /// <summary>
    /// A chapter as the service identifies it: newBookInfo matches chapters by CMD, and getChapter
    /// fetches text with Url.
    /// </summary>
    public class ChapterBasic
    {
        public ChapterBasic()
        {
            Title = "";
            CMD = "";
            Url = "";
        }
        [JsonProperty("name")]
        public string Title { get; set; }
        [JsonProperty("cmd")]
        public string CMD { get; set;}
        [JsonProperty("url")]
        public string Url { get; set; }
    }
    /// <summary>
    /// OptOut serialises every public property, so IsReapter and IsChecked are stored too, under
    /// their own names.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Chapter : ChapterBasic
    {   
        public Chapter()
        {
            // getDownObjectList treats a DownTicks of zero or below as not downloaded.
            DownTicks = 0;
            ReadTicks = 0;
            // Offset is the chapter's 1-based position in the book's list; newBookInfo sets it,
            // and getOneSimilar saves the chapter text under it.
            Offset = 0;
            // SimilarNo is the index of the SimilarList entry that getOneSimilar will try next.
            SimilarNo = 0;
            IsDel = false;
            SimilarList = new System.Collections.Generic.List<Similar>();
        }
        [JsonProperty("down")]
        public long DownTicks { get; set; }
        [JsonProperty("read")]
        public long ReadTicks { get; set; }
        [JsonProperty("offset")]
        public int Offset { get; set; }
        [JsonProperty("sNo")]
        public int SimilarNo { get; set; }
        [JsonProperty("isDel")]
        public bool IsDel { get; set; }
        [JsonProperty("sList")]
        public System.Collections.Generic.List<Similar> SimilarList { get; set; }
        public bool IsReapter { get; set; }
        public bool IsChecked { get; set; }        
    }
    /// <summary>
    /// An alternative source for one chapter: the book md and the chapter url on that source.
    /// </summary>
    public class Similar
    {
        public Similar()
        {
            MD = "";
            Url = "";         
        }
        [JsonProperty("md")]
        public string MD { get; set; }
        [JsonProperty("urlExt")]
        public string Url { get; set; }
    }
    [JsonObject(MemberSerialization.OptOut)]
    public class BookChapters
    {
        public BookChapters()
        {
            chapter = new System.Collections.Generic.List<Chapter>();
        }
        [JsonProperty("chapter")]
        public System.Collections.Generic.List<Chapter> chapter { get; set; }
    }
    public class OnlineGet
    {
        /// <summary>
        /// Fetches url and deserialises the body as T. It gives default(T), which is null for
        /// classes, when the status is not OK, the body is empty or parsing throws. The timeout is
        /// given in seconds, so second 30 becomes 30000 ms.
        /// </summary>
        public static T getJson<T>(string url, int second)
        {
            HttpHelper helper = new HttpHelper();
            HttpItem item = new HttpItem();
            T ret = default(T);
            item.Referer = "http://k.sogou.com/";
            item.URL = url;
            item.Timeout = (second * 1000);
            item.UserAgent = "Mozilla/5.0 (Linux; U; Android 4.0.3; zh-cn; M032 Build/IML74K) AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Mobile Safari/534.30";
            HttpResult result = helper.GetHtml(item);
            string str = result.Html;
            if (result.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(str))
            {
                // Runs of two or more whitespace characters collapse to one space before parsing,
                // including runs inside JSON strings.
                str = System.Text.RegularExpressions.Regex.Replace(str, @"\s{2,}", " ");
                try
                {
                    ret = JsonConvert.DeserializeObject<T>(str);
                }
                catch (System.Exception)
                {
                    ret = default(T);
                }

            }
            // Every call, failed or not, then sleeps 150 to 199 ms (Random.Next excludes its upper
            // bound), so consecutive requests are spaced apart.
            System.Random r = new System.Random();
            Thread.Sleep(r.Next(150, 200));
            return ret;
        }
        /// <summary>
        /// Same as getJson with a 30-second timeout.
        /// </summary>
        public static T getJson<T>(string url)
        {
            return getJson<T>(url, 30);

        }
        /// <summary>
        /// Downloads raw bytes and decodes them as an image, returning null when the status is not
        /// OK, no bytes came back or the bytes are not an image. The current ticks appended to the
        /// URL make each request URL distinct.
        /// </summary>
        public static System.Drawing.Image getImg(string imgUrl, int second)
        {          
            System.Drawing.Image img = null;
            HttpHelper helper = new HttpHelper();
            HttpItem item = new HttpItem();
            item.Timeout = (second * 1000);
            item.URL = imgUrl + "&" + DateTime.Now.Ticks.ToString();
            item.ResultType = ResultType.Byte;            
            HttpResult result = helper.GetHtml(item);
            if (result.StatusCode == HttpStatusCode.OK && result.ResultByte != null)
            {
                MemoryStream ms = new MemoryStream(result.ResultByte); 
                try
                {
                    img = System.Drawing.Image.FromStream(ms);
                }
                catch (ArgumentException)
                {
                }
            }
            return img;
        }
        /// <summary>
        /// Works like getJson but for chapter responses, which are read as GBK and mix plain text
        /// with one JSON line.
        /// </summary>
        public static HtmlJson getJsonAndHtml(string url, int second)
        {
            HttpHelper helper = new HttpHelper();
            HttpItem item = new HttpItem();
            item.Referer = "http://k.sogou.com/";
            item.URL = url + "&" + DateTime.Now.Ticks.ToString(); 
            item.Timeout = (second * 1000);
            item.Encoding = System.Text.Encoding.GetEncoding("gbk");
            item.UserAgent = "Mozilla/5.0 (Linux; U; Android 4.0.3; zh-cn; M032 Build/IML74K) AppleWebKit/534.30 (KHTML, like Gecko) Version/4.0 Mobile Safari/534.30";
            HttpResult result = helper.GetHtml(item);
            string str = result.Html;
            HtmlJson ret = new HtmlJson();
            if (result.StatusCode == HttpStatusCode.OK && !string.IsNullOrEmpty(str))
            {
                // The pattern matches, within a single line, the span from a '{' to a '}' that
                // ends that line, because '.' stops at newlines. That span is parsed into list,
                // and the rest of the text, with the span replaced by a space, becomes html.
                string strJson   = System.Text.RegularExpressions.Regex.Match(str, @"{.*}\n").Value;
                try
                {
                    ret.list = JsonConvert.DeserializeObject<DetailList>(strJson);
                    ret.html = System.Text.RegularExpressions.Regex.Replace(str, @"{.*}\n", " ");                    
                }
                catch (System.Exception)
                {
                    ret.list = new DetailList();   
                    ret.html = "";
                }

            }
            else
            {
                ret.list = new DetailList();
                ret.html = "";
            }
            // Same randomised pause as getJson, taken after every call.
            System.Random r = new System.Random();
            Thread.Sleep(r.Next(150,200));
            return ret;
        }
        public static HtmlJson getJsonAndHtml(string url)
        {
           return  getJsonAndHtml(url, 30);
          
        }
        /// <summary>
        /// Returns null without making a request when keywords is empty. Page numbers below 1 are
        /// raised to 1, so pageno 0 fetches page 1. The keyword fills {0} and the page fills {1}.
        /// </summary>
        public static searchResult searchByKeyWords(string keywords, int pageno, int second)
        {
            searchResult ret = null;
            string strUrl = "http://k.sogou.com/api/app/search?json=1&eid=0&nolog=1&uid=&sdkandroid=2.3.7&versioncode=1321&p={1}&keyword={0}";
            if (pageno < 1)
            {
                pageno = 1;
            }           
            if (!string.IsNullOrEmpty(keywords))
            {              
                string url = string.Format(strUrl ,Uri.EscapeDataString(keywords),pageno);
                ret = getJson<searchResult>(url,second);
            }
            return ret;
        }
        /// <summary>
        /// 获取详细目录
        /// </summary>
        /// <param name="md">md</param>
        /// <returns></returns>
        static BookInfo getBookInfo(string md)
        {
            // Fetches the full menu for md; gives null when md is empty or the request fails.
            BookInfo ret = null;
            string strUrl = "http://k.sogou.com/api/app/menu?md={0}&eid=0&uid=&versioncode=1321";
            if (!string.IsNullOrEmpty(md))
            {
                string url = string.Format(strUrl, md);
                ret = getJson<BookInfo>(url);
            }
            return ret;
        }

        /// <summary>
        /// Asks only for what the service reports after the book's last three chapters, passed in
        /// order as c4 to c6. A list of any size other than 3 gives null without a request.
        /// </summary>
        static BookInfo getUpdateInfo(string md,System.Collections.Generic.List<Chapter> lastThree)
        {
            BookInfo ret = null;
            string strUrl = "http://k.sogou.com/api/app/menu?md={0}&c4.title={1}&c4.cmd={2}&c5.title={3}&c5.cmd={4}&c6.title={5}&c6.cmd={6}";
            if (!string.IsNullOrEmpty(md) && lastThree.Count == 3)
            {
                string url = string.Format(strUrl, md,Uri.EscapeDataString(lastThree[0].Title),lastThree[0].CMD,Uri.EscapeDataString(lastThree[1].Title),lastThree[1].CMD,Uri.EscapeDataString(lastThree[2].Title),lastThree[2].CMD);
                ret = getJson<BookInfo>(url);
            }
            return ret;
        }
        /// <summary>
        /// 获取指定章节的相似记录
        /// </summary>
        /// <param name="md">书籍md</param>
        /// <param name="cmd">章节cmd</param>
        /// <returns></returns>
        public static System.Collections.Generic.List<Similar> getSimilar(string md, string cmd)
        {
            // Null when either argument is empty or the request fails.
            System.Collections.Generic.List<Similar> ret = null;
            if (!string.IsNullOrEmpty(md) && !string.IsNullOrEmpty(cmd))
            {
                string strUrl = "http://k.sogou.com/novel/ajax/similarChapter?md={0}&cmd={1}";                
                string url = string.Format(strUrl, md,cmd);
                ret = getJson<System.Collections.Generic.List<Similar>>(url);                
            }
            return ret;
        }
        /// <summary>
        /// Replaces one chapter's stored text with the text from its next source in turn. Returns
        /// true only when non-blank text came back and was saved.
        /// </summary>
        public static bool getOneSimilar(string md , string cmd)
        {
            bool ret = false;
            if (!string.IsNullOrEmpty(md) && !string.IsNullOrEmpty(cmd))
            {                
                Book book = LocalManage.getByMd(md);
                Chapter chapter = LocalManage.getByMd(md,cmd);
                // The alternatives are fetched only while the chapter has none; later calls reuse
                // the stored list.
                if (chapter.SimilarList == null || chapter.SimilarList.Count ==0)
                {                    
                    chapter.SimilarList = getSimilar(md,cmd);
                }
                if (chapter.SimilarList != null && chapter.SimilarList.Count > 0)
                {
                    string sMD = "";
                    string sUrl = "";
                    // SimilarNo walks the list and, once past its end, wraps to the chapter's own
                    // source. With two entries, successive calls use entry 0, entry 1, then md
                    // with chapter.Url, then entry 0 again.
                    if (chapter.SimilarNo >= chapter.SimilarList.Count)
                    {
                        chapter.SimilarNo = 0;
                        sMD = md;
                        sUrl = chapter.Url;
                    }
                    else
                    {
                        sMD = chapter.SimilarList[chapter.SimilarNo].MD;
                        sUrl = chapter.SimilarList[chapter.SimilarNo].Url;
                        chapter.SimilarNo ++;
                    }
                    if (!string.IsNullOrEmpty(sMD) && !string.IsNullOrEmpty(sUrl))
                    {
                        string txt = getChapter(sMD, sUrl).html;
                        if(!string.IsNullOrEmpty(txt.Trim()))
                        {
                            if(!string.IsNullOrEmpty(chapter.Title))
                            {
                               // The chapter title is removed from the text wherever it appears.
                               txt =  txt.Replace(chapter.Title,"");
                            }                           
                            // The text is saved under the chapter's Offset. The whole chapter
                            // list, which holds the updated SimilarList and SimilarNo, is then
                            // saved under the book's BKey by a ThreadHelp worker.
                            LocalManage.saveChapterByMD(md,chapter.Offset.ToString(), txt);                                                       
                            ThreadHelp th = new ThreadHelp(null,null,null,1);
                            th.QueueWorkItem<Book>(b =>
                            {                                
                                LocalManage.saveCsByKey(book.BKey, book.ChapterList);                                
                            }, book);
                            th.Start();
                            ret = true;                                                    
                        }
                    }

                }
            }
            return ret;
        }
        /// <summary>
        /// Fetches one chapter's text by its book md and url; gives null when either is empty.
        /// </summary>
        public static HtmlJson  getChapter(string md ,string c_url)
        {
            HtmlJson ret = null;
            string strUrl = "http://k.sogou.com/api/app/chapter?md={0}&url={1}";
            if (!string.IsNullOrEmpty(md) && !string.IsNullOrEmpty(c_url))
            {                
                string url = string.Format(strUrl, md, c_url);
                ret = getJsonAndHtml(url);
            }
            return ret;
        }
        /// <summary>
        /// Sends the three chapters that follow the wanted range, in order as c4 to c6, together
        /// with count. getDownObjectList's prev batches supply these chapters.
        /// </summary>
        public static HtmlJson getPrevChaptes(string md, System.Collections.Generic.List<Chapter> nextThree  ,int count)
        {
            HtmlJson ret = null;
            string strUrl = "http://k.sogou.com/api/app/chapter?md={0}&c4.title={1}&c4.cmd={2}&c5.title={3}&c5.cmd={4}&c6.title={5}&c6.cmd={6}&count={7}";
            if (!string.IsNullOrEmpty(md) && nextThree.Count== 3)
            {
                string url = string.Format(strUrl, md, Uri.EscapeDataString(nextThree[0].Title),nextThree[0].CMD,Uri.EscapeDataString(nextThree[1].Title),nextThree[1].CMD,Uri.EscapeDataString(nextThree[2].Title),nextThree[2].CMD,count);
                ret = getJsonAndHtml(url);
            }
            return ret;
        }
        /// <summary>
        /// Sends the three chapters before the wanted range, with the nearest one (preThree[2]) as
        /// c3 and the farthest as c1. getDownObjectList's next batches supply these chapters.
        /// </summary>
        public static HtmlJson getNextChaptes(string md, System.Collections.Generic.List<Chapter> preThree, int count)
        {
            HtmlJson ret = null;
            string strUrl = "http://k.sogou.com/api/app/chapter?md={0}&c3.title={1}&c3.cmd={2}&c2.title={3}&c2.cmd={4}&c1.title={5}&c1.cmd={6}&count={7}";
            if (!string.IsNullOrEmpty(md) && preThree.Count== 3)
            {
                string url = string.Format(strUrl, md,Uri.EscapeDataString(preThree[2].Title), preThree[2].CMD, Uri.EscapeDataString(preThree[1].Title),preThree[1].CMD ,Uri.EscapeDataString(preThree[0].Title),preThree[0].CMD,count);
                ret = getJsonAndHtml(url);
            }
            return ret;
        }
       /// <summary>
       /// Saves the book's cover once; it does nothing when PicUrl is empty or the logo file
       /// already exists. A failed download falls back to the bundled BookCover image. Save errors
       /// are ignored, so the cover is tried again on a later call while the file is still missing.
       /// </summary>
       private static void DownCover(Book book)
        {
            if (book != null && !string.IsNullOrEmpty(book.PicUrl))
            {
                string path = string.Format(LocalManage.Path_book_logo,book.BKey);
                if (!System.IO.File.Exists(path))
                {
                    System.Drawing.Image image = getImg(book.PicUrl, 10);
                    if (image == null)
                    {
                        image = MelneVik.Properties.Resources.BookCover;
                    }
                    try
                    {
                        string sPath = string.Format(LocalManage.Path_book, book.BKey);
                        if (!Directory.Exists(sPath))
                        {
                            Directory.CreateDirectory(sPath);
                        }
                        using (FileStream stream = File.Create(path)) image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    catch (System.Exception)
                    {
                    }
                    finally
                    {
                        image.Dispose();
                    }
                }
            }
        
        }
        /// <summary>
        /// Refreshes md's menu and returns true only when new chapters were appended and saved. A
        /// stored book with three or more chapters asks only for updates after its last three;
        /// otherwise the full menu is fetched. A book not yet stored is added to LocalManage.Books
        /// when the response carries its MD.
        /// </summary>
        public static bool newBookInfo(string md)
        {          
            bool ret = false;          
            bool bNew = false;            
            if (!string.IsNullOrEmpty(md))
            {
                Book book = LocalManage.getByMd(md);                
                bNew = book == null;
                BookInfo info = null;
                if (!bNew && book.ChapterList.Count >= 3)
                {
                    System.Collections.Generic.List<Chapter> lastThree = book.ChapterList.GetRange(book.ChapterList.Count - 3, 3);                    
                    info = getUpdateInfo(md,lastThree);
                }
                else
                {
                    info = getBookInfo(md);
                }
                if (info != null)
                {                               
                    if (bNew && !string.IsNullOrEmpty(info.book.MD)) 
                    {                        
                        book = info.book;
                        LocalManage.Books.Add(book);                        
                    }
                    //封面
                    DownCover(book);  
                    // Any other update value leaves the chapter list untouched, though the cover
                    // step above has already run. A book not stored whose reply carries no MD has
                    // nothing to merge into, so it is left out.
                    if (book != null && (info.update == "append" || info.update == "all"))
                    {
                        System.Collections.Generic.List<Chapter> list = new System.Collections.Generic.List<Chapter>();
                        System.Collections.Generic.List<Chapter> APIList = info.chapter;
                        System.Collections.Generic.List<Chapter> BookList = null;
                        if (!bNew && book.ChapterList != null)
                        {
                            BookList = book.ChapterList;
                        }
                        else
                        {
                            BookList = new System.Collections.Generic.List<Chapter>();                            
                        }
                        int nBookCount =book.ChapterList.Count;
                        int nAPICount = APIList.Count;
                        int nNum = nBookCount;

                        // API chapters are matched by CMD, first against the stored chapters and
                        // then against those already accepted in this call, so a CMD repeated in
                        // the response is added only once. A match only takes the new Title and
                        // Url. An unmatched chapter is appended with an Offset counted on from the
                        // stored count.
                        for(int i=0;i<nAPICount;i++)
                        {                            
                            Chapter chapterApi = APIList[i];                   
                            Chapter chapterExist = null;
                            if (nBookCount > 0)
                            {
                                chapterExist = BookList.Find(c => { return c.CMD == chapterApi.CMD; });
                            }
                            if (chapterExist == null)
                            {                                
                                chapterExist = list.Find(c => { return c.CMD == chapterApi.CMD; });
                            }
                            if (chapterExist == null)
                            {
                                list.Add(chapterApi);
                                nNum++;
                                chapterApi.Offset = nNum;                               
                            }
                            else
                            {
                                chapterExist.Title = chapterApi.Title;
                                chapterExist.Url = chapterApi.Url;                               
                            }                         
                        }
                        // Example: 100 stored chapters and a response with one known CMD and two
                        // new ones give offsets 101 and 102, ChapterNum 102, and ChapterTitle from
                        // index 101.
                        if (list.Count > 0)
                        {
                            book.ChapterList.AddRange(list);                            
                            ret = true;
                            LocalManage.saveCsByMD(md, book.ChapterList);                            
                            book.ChapterNum = nNum;
                            book.ChapterTitle = book.ChapterList[nNum - 1].Title;
                            book.UpdateTime = DateTime.Now.Ticks.ToString();
                            LocalManage.SaveBooks();
                        }                      
                    }
                }
            }
            return ret;
        }      
        /// <summary>
        /// 获取章节下载队列
        /// </summary>
        /// <param name="md"></param>
        /// <returns></returns>
        public static System.Collections.Generic.List<ChapterDownObject> getDownObjectList(string md)
        {
            // Groups the book's undownloaded, undeleted chapters, in list order, into
            // ChapterDownObject requests. An unknown md gives an empty list.
            System.Collections.Generic.List<ChapterDownObject> retList = new System.Collections.Generic.List<ChapterDownObject>();
            Book book = LocalManage.getByMd(md);
            if (book != null)
            {
                
                System.Collections.Generic.List<Chapter> uList = book.ChapterList.FindAll(c => { return c.DownTicks <= 0 && c.IsDel == false; });                
                System.Collections.Generic.List<Chapter> pList = new System.Collections.Generic.List<Chapter>();
                Enum_Direction Direction = Enum_Direction.none;
                if (uList.Count > 0)
                {
                    // A batch holds at most 50 chapters.
                    int nSingMaxCount = 50;//每次请求最多章节个数
                    for (int i = 0; i < uList.Count; i++)
                    {
                        Chapter ch = uList[i];
                        // Because Offset is 1-based, these count the chapters before and after ch
                        // in the whole book.
                        int nPrevCount = ch.Offset - 1;
                        int nNextCount = (book.ChapterList.Count - ch.Offset);
                        ChapterDownObject obj = new ChapterDownObject();
                        obj.book = book;
                        // A batch is already open, so ch joins it.
                        if (pList.Count > 0)
                        {
                            pList.Add(ch);
                            Chapter next = null;
                            if (nNextCount > 0 && i < uList.Count -1)
                            {
                                next = uList[i + 1];
                            }
                            bool isFull = pList.Count >= nSingMaxCount;

                            // The batch closes when no further undownloaded chapter follows, the
                            // next one is not adjacent, the batch has reached 50 chapters, or a
                            // prev batch has come within three chapters of the book's end.
                            if (next == null || next.Offset - ch.Offset > 1 || isFull || (Direction == Enum_Direction.prev && nNextCount <= 3))
                            {
                                System.Collections.Generic.List<Chapter> info_list = new System.Collections.Generic.List<Chapter>();
                                obj.ChapterList = new System.Collections.Generic.List<Chapter>(pList);
                                switch (Direction)
                                {
                                    case Enum_Direction.prev:
                                       // A prev batch is anchored by the three chapters right
                                       // after its last one, at indices ch.Offset to ch.Offset+2.
                                       // It closes by the time nNextCount reaches 3, so the range
                                       // fits. Example: with 10 chapters and undownloaded offsets
                                       // 1, 2, 3, the batch closes at 3 with anchors at offsets 4,
                                       // 5 and 6.
                                       info_list = book.ChapterList.GetRange(ch.Offset, 3);
                                       obj.Info_List = info_list;
                                       obj.Direction = Enum_Direction.prev;                                       
                                       obj.MD = md;                                       
                                       retList.Add(obj);
                                       break;
                                    case Enum_Direction.next:
                                       // A next batch is anchored by the three chapters right
                                       // before its first one, at indices Offset-4 to Offset-2. A
                                       // next batch only starts with at least three chapters
                                       // before it, so the start index is never negative. Example:
                                       // undownloaded offsets 5, 6, 7 give anchors at offsets 2, 3
                                       // and 4.
                                       info_list = book.ChapterList.GetRange(pList[0].Offset - 4, 3);
                                       obj.Info_List = info_list;
                                       obj.Direction = Enum_Direction.next;
                                       obj.MD = md;
                                       retList.Add(obj);
                                       break;
                                   
                                   
                                }
                                // Resetting here lets the next undownloaded chapter start a fresh
                                // batch.
                                pList.Clear();
                                Direction = Enum_Direction.none;
                            }

                        }
                        else
                        {
                            // No batch is open. A chapter with fewer than three chapters before it
                            // can only open a prev batch, which needs more than three chapters
                            // after it and an adjacent undownloaded chapter. Otherwise it is
                            // requested alone, with no anchors.
                            if (nPrevCount < 3)
                            {
                                if (nNextCount <= 3)
                                {
                                    obj.ChapterList = new System.Collections.Generic.List<Chapter>();
                                    obj.ChapterList.Add(ch);
                                    obj.Direction = Enum_Direction.none;
                                    obj.MD = md;                                   
                                    retList.Add(obj);
                                }
                                else
                                {
                                    Chapter next = i < uList.Count - 1 ? uList[i + 1] : null;
                                    if (next != null && next.Offset - ch.Offset == 1)
                                    {
                                        pList.Add(ch);
                                        Direction = Enum_Direction.prev;
                                    }
                                    else
                                    {
                                        obj.ChapterList = new System.Collections.Generic.List<Chapter>();
                                        obj.ChapterList.Add(ch);
                                        obj.Direction = Enum_Direction.none;
                                        obj.MD = md;                                                                          
                                        retList.Add(obj);
                                    }
                                }
                            }
                            else if (nNextCount > 0 && i < uList.Count - 1 && uList[i + 1].Offset - ch.Offset == 1)
                            {
                                // Like a prev batch, a next batch opens only on an adjacent
                                // undownloaded chapter.
                                pList.Add(ch);
                                Direction = Enum_Direction.next;
                            }
                            else
                            {
                                // The book's last chapter, or one whose next undownloaded
                                // chapter is not adjacent, is requested alone.
                                obj.ChapterList = new System.Collections.Generic.List<Chapter>();
                                obj.ChapterList.Add(ch);
                                obj.Direction = Enum_Direction.none;
                                obj.MD = md;                                                             
                                retList.Add(obj);
                            }
                           
                       
                        }

                    }

                }           
            }           
            return retList;
        }

    }
    /// <summary>
    /// One download request built by getDownObjectList. Info_List holds the three anchor chapters
    /// for prev and next batches and is left unset when Direction is none.
    /// </summary>
    public class ChapterDownObject
    {
        public Enum_Direction Direction  { get; set; }
        public string  MD { get; set; }
        public System.Collections.Generic.List<Chapter> Info_List { get; set; }
        public System.Collections.Generic.List<Chapter> ChapterList { get; set; }
        public Book book { get; set; }
    }

}
