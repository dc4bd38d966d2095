namespace Downloader
{
    /// <summary>
    /// What a download progress message reports: none a book starts, font a batch of chapters
    /// done, status a book done, all the whole queue done.
    /// </summary>
    internal enum ProgressState
    {
        none,
        font,
        status,
        all
    }
}
