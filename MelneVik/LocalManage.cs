/*
 * Keeps the whole shelf in static state: Books holds every book with its chapter list, and Cfg
 * holds the ini settings. On disk everything sits under the working directory. Books\index holds
 * the book list, and each book has a Books\<bkey>\ folder where bkey is getMD5 of the book's MD.
 * That folder holds an index file with the chapter list, one file per chapter named by its offset,
 * and an optional logo.jpg. Every index and chapter text goes through GZip before writing and
 * UnGZip after reading. Call loadCfg before Init, because Init reads the stored file version from
 * Cfg to decide whether loadBookList should dedupe and renumber what it loads.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO.Compression;
using Amib.Threading;
using System.Drawing;
using Newtonsoft.Json;

using MelneVik.Properties;

namespace MelneVik
{
    public class LocalManage
    {
        /// <summary>
        /// The in-memory shelf; every lookup below searches only this list, and SaveBooks writes it
        /// back to Books\index.
        /// </summary>
        public static List<Book> Books = new List<Book>();
        public static IniCfg Cfg = new IniCfg();

        /// <summary>
        /// Fixed once, when the type is initialised, from the working directory at that moment; all
        /// path templates below are built from it.
        /// </summary>
        public static string Path_base = Environment.CurrentDirectory + "\\";
        static string Path_books = Path_base + "Books\\";
        static string Path_books_db = Path_base + "Books\\index";
        /// <summary>
        /// Templates for string.Format: {0} is a book's bkey and {1} is a chapter offset as a
        /// decimal string, so chapter 12 lives at Books\&lt;bkey&gt;\12 with no extension.
        /// </summary>
        internal static string Path_book = Path_base + "Books\\{0}\\";
        internal static string Path_book_logo = Path_base + "Books\\{0}\\logo.jpg";
        static string Path_book_db = Path_base + "Books\\{0}\\index";
        static string Path_chapter = Path_base + "Books\\{0}\\{1}";


        /// <summary>
        /// When false, GZip and UnGZip pass text through unchanged; the same flag governs both
        /// reading and writing, so files can only be read back under the setting they were written
        /// with.
        /// </summary>
        static bool IsZip = true;


        /// <summary>
        /// Joins message, source, stack trace and target site, each after a line break, into one
        /// string.
        /// </summary>
        public static string ErrorMessage(Exception e)
        {
            string str = "\r\n msg:" + e.Message;
            str += "\r\n Source:" + e.Source;
            str += "\r\n StackTrace:" + e.StackTrace;
            str += "\r\n TargetSite:" + e.TargetSite;
            return str;
        }
        #region 本地工具
        /// <summary>
        /// 删除书架下的书籍
        /// </summary>
        static void DeleteDirectoryByMd(string MD)
        {
            if (!string.IsNullOrEmpty(MD))
            {
                // The MD is hashed into the folder key, so the same MD always reaches the same
                // folder.
                string bkey = LocalManage.getMD5(MD);
                DeleteDirectoryByKey(bkey);
            }

        }
        /// <summary>
        /// 删除书架下的书籍
        /// </summary>
        static void DeleteDirectoryByKey(string bkey)
        {
            if (!string.IsNullOrEmpty(bkey))
            {
                string path = string.Format(Path_book, bkey);
                if (Directory.Exists(path))
                {
                    try
                    {
                        // The recursive delete removes chapters, index and logo together; an
                        // exception is caught here, so a locked file can leave the folder partly
                        // deleted without the caller seeing an error.
                        Directory.Delete(path, true);
                    }
                    catch (Exception ex)
                    {
                        ErrorMessage(ex);
                    }
                }
            }
        }
        /// <summary>
        /// 读取文本
        /// </summary>
        static string ReadFile(string path)
        {
            // A missing file yields an empty string rather than an exception.
            string result = "";
            if (File.Exists(path))
            {
                // FileShare.ReadWrite lets the file be read while another stream has it open for
                // writing.
                FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                StreamReader streamReader = new StreamReader(fileStream, Encoding.UTF8);
                result = streamReader.ReadToEnd();
                streamReader.Close();
                fileStream.Close();
            }
            return result;
        }
        /// <summary>
        /// 写入文本
        /// </summary>
        public static void WriteFile(string path, string content)
        {
            WriteFile(path, content, Encoding.UTF8);
        }
        public static void WriteFile(string path, string content, Encoding encoder)
        {
            // FileMode.Create truncates an existing file, so every save replaces the whole
            // content.
            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            StreamWriter streamWriter = new StreamWriter(fileStream, encoder);
            streamWriter.Write(content);
            streamWriter.Close();
            fileStream.Close();
        }

        /// <summary>
        /// md5加密
        /// </summary>
        internal static string getMD5(string txt)
        {

            // Hashes the UTF-8 bytes, then BitConverter.ToString with start 4 and length 8 formats
            // only the middle eight of the sixteen hash bytes as "AB-CD-…"; removing the dashes
            // and lowercasing leaves a 16-character hex key. Book.BKey uses this same function,
            // which ties each book to its folder name.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            string result = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(txt)), 4, 8);
            result = result.Replace("-", "").ToLower();
            return result;
        }

        /// <summary>
        /// GZip压缩
        /// </summary>
        static string GZip(string rawString)
        {
            // Null or empty input gives an empty string, so nothing is compressed.
            if (string.IsNullOrEmpty(rawString) || rawString.Length == 0)
            {
                return "";
            }
            if (IsZip)
            {
                byte[] buffur = System.Text.Encoding.UTF8.GetBytes(rawString);
                MemoryStream ms = new MemoryStream();
                // leaveOpen is true so ms stays usable after the GZip stream is disposed;
                // disposing is what flushes the last compressed bytes, so ms.ToArray must come
                // after the using block.
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    zip.Write(buffur, 0, buffur.Length);
                }
                byte[] compressed = ms.ToArray();
                // Base64 turns the compressed bytes into text that WriteFile can store through its
                // UTF-8 writer.
                return Convert.ToBase64String(compressed);
            }
            return rawString;
        }
        /// <summary>
        /// GZip解压
        /// </summary>
        static string UnGZip(string zippedString)
        {
            if (string.IsNullOrEmpty(zippedString) || zippedString.Length == 0)
            {
                return "";
            }
            if (IsZip)
            {
                // Expects Base64 of gzip data; text that was written while IsZip was false makes
                // Convert.FromBase64String throw FormatException here.
                byte[] buffer = Convert.FromBase64String(zippedString);
                MemoryStream ms = new MemoryStream(buffer);
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
                {
                    using (MemoryStream outBuffer = new MemoryStream())
                    {
                        // Reads in 1 KB blocks until Read returns 0, because the decompressed
                        // length is not known beforehand.
                        byte[] block = new byte[1024];
                        while (true)
                        {
                            int bytesRead = zip.Read(block, 0, block.Length);
                            if (bytesRead <= 0)
                                break;
                            else
                                outBuffer.Write(block, 0, bytesRead);
                        }
                        zip.Close();
                        return UTF8Encoding.UTF8.GetString(outBuffer.ToArray());
                    }
                }
            }
            return zippedString;
        }

        /// <summary>
        /// 时间显示
        /// </summary>
        public static string getWatchString(TimeSpan ts)
        {
            // Any leftover milliseconds round the seconds up, so 1 minute 4.2 seconds shows as
            // 1分5秒, and 59.5 seconds carries into the next minute as 1分0秒.
            if (ts.Milliseconds > 0)
                ts = TimeSpan.FromSeconds(Math.Ceiling(ts.TotalSeconds));
            int Seconds = ts.Seconds;
            // The hour form is used only when the Hours component is non-zero, and the minute form
            // only when Minutes is non-zero; otherwise just seconds are shown.
            if (ts.Hours > 0)
                return string.Format("{0}小时{1}分{2}秒", ts.Hours, ts.Minutes, Seconds);
            if (ts.Minutes > 0)
                return string.Format("{0}分{1}秒", ts.Minutes, Seconds);
            return string.Format("{0}秒", Seconds);
        }

        /// <summary>
        /// 过滤文本
        /// </summary>
        public static string FilterText(string v)
        {
            System.Text.RegularExpressions.Regex regexObj1 = new System.Text.RegularExpressions.Regex(@"()", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);//分章
            System.Text.RegularExpressions.Regex regexObj2 = new System.Text.RegularExpressions.Regex(@"(; ){2,}", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);//段落
            System.Text.RegularExpressions.Regex regexObj3 = new System.Text.RegularExpressions.Regex(@"<br[^>]*>", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);//段落
            System.Text.RegularExpressions.Regex regexObj4 = new System.Text.RegularExpressions.Regex(@"(\xa0)|(<[^>]+>)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);//过滤HTML标记
            System.Text.RegularExpressions.Regex regexObj5 = new System.Text.RegularExpressions.Regex(@"\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);//过滤
            // Replacements run in this order: regexObj2 turns runs of two or more "; " into a line
            // break followed by eight &nbsp; entities, regexObj3 turns <br> tags into CRLF,
            // regexObj4 removes \xa0 characters and any remaining tags, and regexObj5 turns each
            // \n into CRLF. The &nbsp; entities added earlier are plain text rather than tags, so
            // regexObj4 leaves them in place.
            v = regexObj1.Replace(v, "");
            v = regexObj2.Replace(v, "\r\n &nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;");
            v = regexObj3.Replace(v, "\r\n");
            v = regexObj4.Replace(v, "");
            v = regexObj5.Replace(v, "\r\n");
            return v;
        }
        #endregion
        #region 章节
        /// <summary>
        /// 读取章节
        /// </summary>
        public static string loadChapterByMD(string MD, string offset)
        {
            string result = "";
            // Both MD and offset must be non-empty; otherwise the empty string is returned without
            // touching the disk.
            if (!string.IsNullOrEmpty(MD) && !string.IsNullOrEmpty(offset))
            {
                string bkey = LocalManage.getMD5(MD);
                result = loadChapterByKey(bkey, offset);
            }
            return result;
        }
        public static string loadChapterByKey(string bkey, string offset)
        {
            string result = "";
            if (!string.IsNullOrEmpty(bkey) && !string.IsNullOrEmpty(offset))
            {
                // The offset is used verbatim as the file name inside the book folder.
                string path = string.Format(Path_chapter, bkey, offset);
                if (File.Exists(path))
                {
                    // A missing chapter file gives an empty string, the same result as an empty
                    // chapter.
                    result = UnGZip(ReadFile(path));
                }
            }
            return result;
        }
        /// <summary>
        /// 保存章节
        /// </summary>
        public static void saveChapterByMD(string MD, string offset, string content)
        {
            // Empty content is skipped, so no empty chapter file is written and any existing file
            // stays as it is.
            if (!string.IsNullOrEmpty(MD) && !string.IsNullOrEmpty(offset) && !string.IsNullOrEmpty(content))
            {
                string bkey = LocalManage.getMD5(MD);
                saveChapterByKey(bkey, offset, content);
            }
        }
        public static void saveChapterByKey(string bkey, string offset, string content)
        {
            if (!string.IsNullOrEmpty(bkey) && !string.IsNullOrEmpty(offset) && !string.IsNullOrEmpty(content))
            {
                string path = string.Format(Path_book, bkey);
                // Creates the book folder so the first chapter of a new book can be written.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = string.Format(Path_chapter, bkey, offset);
                lock (path)
                {
                    // The whole chapter file is replaced with the compressed text.
                    WriteFile(path, GZip(content));
                }
            }
        }
        /// <summary>
        /// 删除章节
        /// </summary>
        public static void delChapterByMd(string MD, string offset)
        {
            // Unlike the other By-MD methods there is no empty check here; File.Delete does not
            // throw when the file is already gone, so deleting the same chapter twice is harmless.
            string bkey = LocalManage.getMD5(MD);
            delChapterByKey(bkey, offset);
        }
        static void delChapterByKey(string bkey, string offset)
        {

            string path = string.Format(Path_chapter, bkey, offset);
            File.Delete(path);
        }
        /// <summary>
        /// 重命名章节
        /// </summary>
        static void renameChapterByMd(string MD, string oldOffset, string newOffset)
        {
            string bkey = LocalManage.getMD5(MD);
            renameChapterByKey(bkey, oldOffset, newOffset);
        }
        static void renameChapterByKey(string bkey, string oldOffset, string newOffset)
        {

            string oldpath = string.Format(Path_chapter, bkey, oldOffset);
            string newpath = string.Format(Path_chapter, bkey, newOffset);
            // Renames only when the source exists; File.Move throws IOException if a file already
            // sits at the new offset.
            if (File.Exists(oldpath))
            {
                File.Move(oldpath, newpath);
            }
        }
        #endregion
        #region 章节目录
        /// <summary>
        /// 读取章节目录
        /// </summary>
        public static BookChapters loadCs(Book book, bool isCheck)
        {
            // Returns null when the book has no bkey or no index file; loadBookList drops such
            // books from the shelf.
            BookChapters result = null;
            if (!string.IsNullOrEmpty(book.BKey))
            {
                string path = string.Format(Path_book_db, book.BKey);
                if (File.Exists(path))
                {
                    string json = UnGZip(ReadFile(path));
                    result = JsonConvert.DeserializeObject<BookChapters>(json);
                    // With isCheck, duplicate chapters are removed and the rest renumbered before
                    // the list is returned.
                    if (isCheck)
                        CheckChapterList(result.chapter, book);
                }
            }
            return result;
        }
        /// <summary>
        /// 保存章节目录
        /// </summary>
        public static void saveCsByMD(string MD, List<Chapter> cs)
        {
            // An empty or null list is not saved, so the previous index file, if any, stays.
            if (!string.IsNullOrEmpty(MD) && cs != null && cs.Count > 0)
            {
                string bkey = LocalManage.getMD5(MD);
                saveCsByKey(bkey, cs);
            }
        }
        public static void saveCsByKey(string bkey, List<Chapter> cs)
        {
            if (!string.IsNullOrEmpty(bkey) && cs != null && cs.Count > 0)
            {
                string path = string.Format(Path_book, bkey);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = string.Format(Path_book_db, bkey);
                lock (path)
                {
                    // The list is wrapped in BookChapters so the file holds an object with a
                    // chapter field, the shape loadCs deserializes.
                    BookChapters bcs = new BookChapters();
                    bcs.chapter = cs;
                    string json = JsonConvert.SerializeObject(bcs);
                    WriteFile(path, GZip(json));
                }
            }
        }
        /// <summary>
        /// 清理书籍就章节
        /// </summary>
        public static void CleanByMd(string md)
        {
            // Marks every chapter before lastReadOffSet with IsDel. For example, lastReadOffSet 5
            // marks offsets 1 to 4 and keeps 5. The marked chapters stay in ChapterList, so the
            // saved index still lists them.
            Book book = getByMd(md);
            if (book != null)
            {
                book.ChapterList.ForEach(c =>
                {
                    if (c.Offset < book.lastReadOffSet)
                    {
                        c.IsDel = true;
                    }
                });
                // The index, with the IsDel flags, is saved before any file deletion is queued.
                saveCsByKey(book.BKey, book.ChapterList);
                ThreadHelp th = new ThreadHelp(null, null, null, 4);

                for (int i = 0, len = book.ChapterList.Count; i < len; i++)
                {
                    Chapter c = book.ChapterList[i];
                    if (c.IsDel)
                    {
                        // The bkey and the offset string are passed as work-item arguments rather
                        // than read from the loop variable inside the lambda.
                        th.QueueWorkItem((string BKey, string offset) =>
                        {
                            delChapterByKey(BKey, offset);
                        }, book.BKey, c.Offset.ToString());
                    }
                }
                th.Start();
            }
        }
        public static void CleanByKey(string bkey)
        {
            // Same marking as CleanByMd, but each file is deleted at once on the calling thread,
            // and the index is saved only after the loop.
            Book book = getByKey(bkey);
            if (book != null)
            {
                for (int i = 0, len = book.ChapterList.Count; i < len; i++)
                {
                    Chapter c = book.ChapterList[i];
                    if (c.Offset < book.lastReadOffSet)
                    {
                        c.IsDel = true;
                        delChapterByKey(book.BKey, c.Offset.ToString());
                    }
                }
                saveCsByKey(book.BKey, book.ChapterList);
            }
        }

        #endregion
        #region 书籍
        /// <summary>
        /// 读取书籍
        /// </summary>
        static List<Book> loadBookList(bool isCheck)
        {
            string path = Path_books_db;
            List<Book> result = new List<Book>();
            // With no Books\index file the shelf starts as an empty list.
            if (File.Exists(path))
            {
                string YouBooks = UnGZip(ReadFile(Path_books_db));
                result = JsonConvert.DeserializeObject<List<Book>>(YouBooks);
                if (result != null && result.Count > 0)
                {
                    if (isCheck)
                        CheckBookList(result);
                    int len = result.Count;

                    // Books whose chapter index cannot be loaded are collected here and removed
                    // after the loop, rather than during the indexed loop; only the list entry
                    // goes, not the folder.
                    List<Book> newbooks = new List<Book>();
                    for (int i = 0; i < len; i++)
                    {
                        Book b = result[i];
                        BookChapters bc = loadCs(b, isCheck);
                        if (bc != null && bc.chapter != null)
                        {
                            b.ChapterList = bc.chapter;
                            if (isCheck)
                            {
                                // Saves the deduped chapter list so the cleanup persists across
                                // starts.
                                saveCsByKey(b.BKey, b.ChapterList);
                            }
                        }
                        else
                        {
                            newbooks.Add(b);
                        }
                    }
                    for (int i = 0; i < newbooks.Count; i++)
                    {
                        result.Remove(newbooks[i]);
                    }
                    if (isCheck)
                    {
                        // Writes the cleaned book list back so removed duplicates and dropped
                        // books do not reappear on the next start.
                        saveBookList(result);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 保存书籍
        /// </summary>
        static void saveBookList(List<Book> bookList)
        {
            if (bookList != null)
            {
                if (!Directory.Exists(Path_books))
                {
                    Directory.CreateDirectory(Path_books);
                }
                // Serialization and compression happen outside the lock; only the file write is
                // inside it.
                string Json = GZip(JsonConvert.SerializeObject(bookList));
                lock (Path_books)
                {
                    WriteFile(Path_books_db, Json);
                }
            }
        }
        public static void SaveBooks()
        {
            saveBookList(Books);
        }
        /// <summary>
        /// 删除书籍
        /// </summary>
        public static void delBook(Book book)
        {
            if (book != null)
            {
                // The book leaves the shelf and the list is saved before the folder deletion is
                // queued, so the shelf no longer shows the book even if deleting the folder fails.
                Books.Remove(book);
                SaveBooks();
                ThreadHelp th = new ThreadHelp(null, null, null, 1);
                th.QueueWorkItem((string bkeyl) =>
                {
                    DeleteDirectoryByKey(bkeyl);
                }, book.BKey);
                th.Start();
            }
        }

        /// <summary>
        /// 检测章节是否重复
        /// </summary>
        static void CheckChapterList(List<Chapter> cs, Book book)
        {
            // First pass: for each chapter not yet checked, every unchecked chapter with the same
            // CMD is marked checked, and all but the first in list order are flagged IsReapter.
            // For example, CMDs a,b,a,c,a flag the third and fifth chapters.
            foreach (Chapter ch in cs)
            {
                if (!ch.IsChecked)
                {
                    // This match includes ch itself, so index 0 is the first occurrence and is the
                    // one kept.
                    List<Chapter> repeatCs = cs.FindAll(c => c.CMD == ch.CMD && !c.IsChecked);
                    for (int i = 0, len = repeatCs.Count; i < len; i++)
                    {
                        Chapter c = repeatCs[i];
                        c.IsChecked = true;
                        if (i > 0)
                        {
                            c.IsReapter = true;
                        }
                    }
                }
            }

            // Flagged chapters are removed in a second loop because the foreach above cannot
            // modify cs.
            List<Chapter> cacheBooks = cs.FindAll(c => c.IsReapter);
            int len_c = cacheBooks.Count;
            if (len_c > 0)
            {
                for (int i = 0; i < len_c; i++)
                {
                    Chapter c = cacheBooks[i];
                    cs.Remove(c);
                    //重复章节删除
                    delChapterByKey(book.BKey, c.Offset.ToString());
                }
                //check 序号
                int offset = cs.Count;
                // ChapterNum, ChapterTitle, lastRead and the file renames are updated only when at
                // least one duplicate was removed.
                book.ChapterNum = offset;
                book.ChapterTitle = cs[offset - 1].Title;
                for (int i = 0; i < offset; i++)
                {
                    Chapter c = cs[i];
                    int new_offset = i + 1;
                    // Using >= means a later chapter wins a tie. lastReadOffSet becomes that
                    // chapter's new 1-based number. For example, survivors at offsets 1, 2 and 4,
                    // with offset 4 read last, give lastReadOffSet 3.
                    if (c.ReadTicks >= book.lastReadTicks)
                    {
                        book.lastReadTicks = c.ReadTicks;
                        book.lastReadOffSet = new_offset;
                    }
                    if (c.Offset != new_offset)
                    {
                        // Files are renamed in ascending order, so each survivor moves down to a
                        // number that has already been freed. For example, 4 moves to 3 once 3 has
                        // been removed.
                        renameChapterByKey(book.BKey, c.Offset.ToString(), new_offset.ToString());
                        c.Offset = new_offset;
                    }
                }

            }

        }

        /// <summary>
        ///  检测书籍是否重复
        /// </summary>
        static void CheckBookList(List<Book> bs)
        {
            // Applies the same two-pass duplicate check as CheckChapterList, keyed on MD; the
            // first book with a given MD is kept.
            foreach (Book book in bs)
            {
                if (!book.IsChecked)
                {
                    List<Book> repeatBs = bs.FindAll(b => b.MD == book.MD && !b.IsChecked);
                    for (int i = 0, len = repeatBs.Count; i < len; i++)
                    {
                        Book b = repeatBs[i];
                        b.IsChecked = true;
                        if (i > 0)
                        {
                            b.IsReapter = true;
                        }
                    }

                }
            }

            List<Book> cacheBooks = bs.FindAll(b => b.IsReapter);
            int len_c = cacheBooks.Count;
            if (len_c > 0)
            {
                for (int i = 0; i < len_c; i++)
                {
                    Book b = cacheBooks[i];
                    // The flagged duplicates are removed from the list passed in, which
                    // loadBookList then loads and saves. Their folder is not deleted: the same
                    // MD gives the same bkey, so it is the kept book's folder.
                    bs.Remove(b);
                }
            }

        }


        /// <summary>
        /// 根据 md查找书籍是否存在
        /// </summary>
        public static bool isExistsByMd(string md)
        {
            bool result = false;
            // Returns false for an empty shelf or an empty md without searching.
            if (Books.Count > 0 && !string.IsNullOrEmpty(md))
            {
                result = Books.Exists(b => b.MD == md);
            }
            return result;
        }
        /// <summary>
        /// 根据bkey查找书籍是否存在
        /// </summary>
        public static bool isExistsByKey(string bkey)
        {
            bool result = false;
            if (Books.Count > 0 && !string.IsNullOrEmpty(bkey))
            {
                result = Books.Exists(b => b.BKey == bkey);
            }
            return result;
        }
        /// <summary>
        /// 根据 md查找一本书籍
        /// </summary>
        public static Book getByMd(string md)
        {
            Book result = null;
            if (Books.Count > 0 && !string.IsNullOrEmpty(md))
            {
                // Find returns the first match in shelf order; a book with an empty MD counts as
                // not found.
                result = Books.Find(b => b.MD == md);
                if (result == null || string.IsNullOrEmpty(result.MD))
                {
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        /// 根据 bkey查找一本书
        /// </summary>
        public static Book getByKey(string bkey)
        {
            Book result = null;
            if (Books.Count > 0 && !string.IsNullOrEmpty(bkey))
            {
                result = Books.Find(b => b.BKey == bkey);
                if (result == null || string.IsNullOrEmpty(result.MD))
                {
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        ///  根据 md查找书籍分类
        /// </summary>
        public static string getTypeNameByMD(string md)
        {
            // Returns the first types_str entry that contains the book's two-character Type. For
            // example, "仙侠" gives "仙侠.武侠". If nothing matches, the loop ends on the last entry,
            // "其他". An unknown md gives "".
            string typename = "";
            if (!string.IsNullOrEmpty(md))
            {
                Book b = getByMd(md);
                if (b != null)
                {

                    for (int i = 0; i < types_str.Count; i++)
                    {
                        typename = types_str[i];
                        if (typename.IndexOf(b.Type) >= 0)
                        {
                            break;
                        }
                    }
                }
            }
            return typename;
        }


        #endregion
        #region 分类
        /// <summary>
        /// 根据 type查找书籍
        /// </summary>
        public static List<Book> getByType(string type)
        {
            List<Book> result = new List<Book>();
            if (!string.IsNullOrEmpty(type))
            {
                // The last group is the catch-all: the other groups are joined with "." and every
                // book whose Type appears in none of them is returned. Other groups match by
                // substring, so Type "都市" falls in "都市.言情.娱乐".
                string lastType = types_str[types_str.Count - 1];
                if (type == lastType)
                {
                    string _type = string.Join(".", types_str.FindAll(s => s != lastType).ToArray());
                    result = Books.FindAll(b => !_type.Contains(b.Type));
                }
                else
                {
                    result = Books.FindAll(b => type.Contains(b.Type));
                }

            }
            return result;
        }
        public static List<Book> getByTypeOrder()
        {
            // Concatenates getByType for each group in types_str order, giving the shelf grouped
            // by genre while keeping Books order within each group.
            List<Book> result = new List<Book>();
            for (int i = 0; i < types_str.Count; i++)
            {

                string type = types_str[i];
                result.AddRange(getByType(type));
            }
            return result;
        }
        /// <summary>
        /// 根据 bs获取书籍md
        /// </summary>
        public static List<string> getBooksMd(List<Book> bs)
        {
            List<string> result = new List<string>();
            // A null list gives an empty result.
            if (bs != null)
            {
                for (int i = 0, len = bs.Count; i < len; i++)
                {
                    result.Add(bs[i].MD);
                }
            }
            return result;
        }
        #endregion
        #region 章节
        /// <summary>
        /// 根据 md和cmd查找章节是否存在
        /// </summary>
        public static bool isExistsByMd(string md, string cmd)
        {
            bool result = false;
            if (Books.Count > 0 && !string.IsNullOrEmpty(md) && !string.IsNullOrEmpty(cmd))
            {
                // Chapter existence is checked by CMD within the first book whose MD matches.
                Book b = Books.Find(book => book.MD == md);
                if (b != null && !string.IsNullOrEmpty(b.MD))
                    result = b.ChapterList.Exists(c => c.CMD == cmd);
            }
            return result;
        }
        /// <summary>
        /// 根据 bkey和cmd查找章节是否存在
        /// </summary>
        public static bool isExistsByKey(string bkey, string cmd)
        {
            bool result = false;
            if (Books.Count > 0 && !string.IsNullOrEmpty(bkey) && !string.IsNullOrEmpty(cmd))
            {
                Book b = Books.Find(book => book.BKey == bkey);
                if (b != null && !string.IsNullOrEmpty(b.MD))
                    result = b.ChapterList.Exists(c => c.CMD == cmd);
            }
            return result;
        }

        /// <summary>
        /// 根据 md和cmd查找一个章节
        /// </summary>
        public static Chapter getByMd(string md, string cmd)
        {
            Chapter result = null;
            if (Books.Count > 0 && !string.IsNullOrEmpty(md) && !string.IsNullOrEmpty(cmd))
            {
                Book b = Books.Find(book => book.MD == md);
                if (b != null && !string.IsNullOrEmpty(b.MD))
                {
                    // A chapter with an empty CMD counts as not found, the same as no match.
                    result = b.ChapterList.Find(c => c.CMD == cmd);
                    if (result == null || string.IsNullOrEmpty(result.CMD))
                    {
                        result = null;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 根据 bkey和cmd查找一个章节
        /// </summary>
        public static Chapter getByKey(string bkey, string cmd)
        {
            Chapter result = null;
            if (Books.Count > 0 && !string.IsNullOrEmpty(bkey) && !string.IsNullOrEmpty(cmd))
            {
                Book b = Books.Find(book => book.BKey == bkey);
                if (b != null && !string.IsNullOrEmpty(b.MD))
                {
                    result = b.ChapterList.Find(c => c.CMD == cmd);
                    if (result == null || string.IsNullOrEmpty(result.CMD))
                    {
                        result = null;
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// 根据 md 读取缩略图
        /// </summary>
        public static Image ReadCorverByMd(string MD)
        {
            // The built-in cover is returned when MD is empty or the book has no logo file.
            Image result = Resources.BookCover;
            if (!string.IsNullOrEmpty(MD))
            {
                string bkey = LocalManage.getMD5(MD);
                result = ReadCorverByKey(bkey);
            }
            return result;
        }
        /// <summary>
        /// 根据 bkey 读取缩略图
        /// </summary>
        public static Image ReadCorverByKey(string bkey)
        {
            Image result = Resources.BookCover;
            if (!string.IsNullOrEmpty(bkey))
            {
                string path = string.Format(Path_book_logo, bkey);
                if (File.Exists(path))
                {
                    // The whole file is read into a byte array and the Image is built from a
                    // MemoryStream, so the file is closed after loading and not held open by the
                    // Image.
                    FileStream fileStream = File.OpenRead(path);
                    int byteLen = (int)fileStream.Length;
                    byte[] image = new byte[byteLen];
                    fileStream.Read(image, 0, byteLen);
                    result = Image.FromStream(new MemoryStream(image));
                    fileStream.Close();
                }
            }
            return result;
        }
        public static StatusBarInfo[] StatusList = new StatusBarInfo[]
        {
            new  StatusBarInfo(Status_type.read),
            new  StatusBarInfo(Status_type.search),
            new  StatusBarInfo(Status_type.updateChapter),
            new  StatusBarInfo(Status_type.updateBook),
            new  StatusBarInfo(Status_type.del),
            new  StatusBarInfo(Status_type.clean),
            new  StatusBarInfo(Status_type.save)
        };
        /// <summary>
        /// Eight genre groups split on commas, each a dot-joined list of two-character names.
        /// getByType treats the last entry, "其他", as the catch-all, so it must stay last.
        /// </summary>
        public static List<string> types_str = new List<string>("玄幻.奇幻,仙侠.武侠,军事.历史,都市.言情.娱乐,游戏.竞技.同人,科幻.灵异.悬疑,校园.职场.耽美,其他".Split(','));
        #region 设置
        /// <summary>
        /// 加载配置
        /// </summary>
        public static void loadCfg()
        {
            // The ini file sits in the working directory beside the Books folder.
            Cfg.FileName = Path_base + "YouBook.ini";
            Cfg.Open();
        }
        /// <summary>
        /// 保存配置
        /// </summary>
        public static void saveCfg()
        {
            // Cfg is closed and then reopened through loadCfg, so it stays usable after a save.
            Cfg.Close();
            loadCfg();
        }


        #endregion
        #region 初始化
        public static void Init(FileVersionInfo fileVersion,Version version)
        {
            bool isCheck = false;
            // Used when no file version is stored or the stored one cannot be parsed.
            int[] userFileVersion = new int[] { 0, 1, 0, 0 };
            if (!string.IsNullOrEmpty(Cfg.MyFileVersion))
            {
                string[] userVersionStr = Cfg.MyFileVersion.Split('.');
                if (userVersionStr.Length == 4)
                {
                    try
                    {
                        for (int i = 0; i < userVersionStr.Length; i++)
                        {
                            // Any part that fails int.Parse sends control to the catch, which
                            // resets all four parts to the default.
                            userFileVersion[i] = int.Parse(userVersionStr[i]);
                        }
                    }
                    catch (Exception)
                    {
                        userFileVersion = new int[] { 0, 1, 0, 0 };
                    }
                    finally
                    {
                        if (userFileVersion[0] <= 0 && userFileVersion[1] < 3)
                        {
                            isCheck = true;
                        }
                    }

                }
            }
            // The shelf is replaced as a whole by what is loaded from disk.
            Books = loadBookList(isCheck);

            if (new Version(fileVersion.FileMajorPart, fileVersion.FileMinorPart, fileVersion.FileBuildPart, fileVersion.FilePrivatePart) >= new Version(userFileVersion[0], userFileVersion[1], userFileVersion[2], userFileVersion[3]))
            {
                Cfg.MyFileVersion = fileVersion.FileVersion;
                saveCfg();
            }
        }
        #endregion
    }
}
