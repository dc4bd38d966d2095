/*
 * Describes one status bar entry. The constructor derives its icon, text colour, progress colour
 * and whether it shows progress from its Status_type, while finishCount and allCount carry the
 * progress figures.
 */
using System.Drawing;
using System.Threading;

namespace MelneVik
{
    /// <summary>
    /// 状态里显示
    /// </summary>
    public class StatusBarInfo
    {
        /// <summary>
        /// Only search, updateChapter and updateBook show progress; the other listed types share
        /// one progress colour. A Status_type not listed here leaves icon null, both colours
        /// Color.Empty and needProcess false.
        /// </summary>
        public StatusBarInfo( Status_type _type)
        {
            type =  _type;
            switch (type)
            {
                case Status_type.read :
                    icon = MelneVik.Properties.Resources.Status_Read;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(15, 181, 43);
                    needProcess = false;
                    break;
                case Status_type.search :
                    icon = MelneVik.Properties.Resources.Status_Find;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(0, 162, 232);
                    needProcess = true;
                    break;
                case Status_type.updateChapter:
                    icon = MelneVik.Properties.Resources.Status_Down;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(15, 181, 43);
                    needProcess = true;
                    break;
                case Status_type.updateBook:
                    icon = MelneVik.Properties.Resources.Status_Down;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(0, 162, 232);
                    needProcess = true;
                    break;
                case Status_type.del :
                    icon = MelneVik.Properties.Resources.Status_Del;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(15, 181, 43);
                    needProcess = false;
                    break;
                case Status_type.clean:
                    icon = MelneVik.Properties.Resources.Status_Clean;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(15, 181, 43);
                    needProcess = false;
                    break;
                case Status_type.save:
                    icon = MelneVik.Properties.Resources.Status_Save;
                    ForceColor = Color.Black;
                    ProcessColor = Color.FromArgb(15, 181, 43);
                    needProcess = false;
                    break;
            }
            Title = "";
            ID = "";
        }
        public Status_type type { get; set; }
        /// <summary>
        /// Writes to finishCount and allCount go through Interlocked.Exchange, so values set from
        /// worker threads land atomically; reads are plain field reads.
        /// </summary>
        public int finishCount {
            get { return m_finish; }
            set { Interlocked.Exchange(ref m_finish, value); }
        }
        int m_finish = 0;
        public int allCount
        {
            get { return m_all; }
            set { Interlocked.Exchange(ref m_all, value); }
        }
        int m_all = 0;
        public string Title { get; set; }
        public string ID { get; set; }
        public Color ForceColor { get; set; }
        public Color ProcessColor { get; set; }
        public Image icon { get; set; }
        public bool needProcess { get; set; }
        
    }
   
}
