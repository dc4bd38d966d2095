namespace YouBook
{
    /// <summary>
    /// Base of the program's windows: the user controls and the downloader talk to their window
    /// through Refresh with a message key and its data.
    /// </summary>
    public class BasicFrm : CCWin.CCSkinMain
    {
        public virtual void Refresh(string key, params object[] data)
        {
        }
    }
}
