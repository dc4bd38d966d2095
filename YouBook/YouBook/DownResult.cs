/*
 * Result of one chapter batch or of a whole book, passed to the downloader's callbacks.
 */
using MelneVik;

namespace YouBook
{
    /// <summary>
    /// 下载结果
    /// </summary>
    public class DownResult
    {
        public DownResult()
        {
            // Every field is filled here, so callers can set Book.MD straight away; count 0 means
            // nothing downloaded, and the downloader sets -1 for a book with nothing new.
            Book = new Book();
            chapter = new Chapter();
            count = 0;
        }

        private Chapter currentChapter;

        /// <summary>
        /// 当前下载到的章节
        /// </summary>
        public Chapter chapter
        {
            get { return currentChapter; }
            set { currentChapter = value; }
        }

        private int downCount;

        /// <summary>
        /// 下载数量
        /// </summary>
        public int count
        {
            get { return downCount; }
            set { downCount = value; }
        }

        private Book book;

        /// <summary>
        /// 书籍
        /// </summary>
        public Book Book
        {
            get { return book; }
            set { book = value; }
        }
    }
}
