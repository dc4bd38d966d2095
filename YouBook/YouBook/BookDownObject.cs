/*
 * Queue entry for the downloader: a book's md id and whether a worker has been started for it;
 * BookDownloader sets IsDownloading only while holding its queue lock.
 */
namespace YouBook
{
    /// <summary>
    /// 更新队列实体
    /// </summary>
    public class BookDownObject
    {
        private string md;
        /// <summary>
        /// 书籍md
        /// </summary>
        public string Md
        {
            get { return md; }
            set { md = value; }
        }

        private bool isDownloading;
        /// <summary>
        /// 当前是否已启用线程
        /// </summary>
        public bool IsDownloading
        {
            get { return isDownloading; }
            set { isDownloading = value; }
        }
    }
}
