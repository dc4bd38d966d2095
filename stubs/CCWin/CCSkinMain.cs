// Stand-in for the CCWin skin library (CCSkinMain form and its enums), written for this project.
using System.Drawing;
using System.Windows.Forms;

namespace CCWin
{
    public enum TitleType { Both }

    /// <summary>A plain Form; the skin settings are only stored.</summary>
    public class CCSkinMain : Form
    {
        public Font CaptionFont { get; set; }
        public int CaptionHeight { get; set; }
        public Image CloseDownBack { get; set; }
        public Image CloseMouseBack { get; set; }
        public Image CloseNormlBack { get; set; }
        public Point ControlBoxOffset { get; set; }
        public TitleType EffectCaption { get; set; }
        public int EffectWidth { get; set; }
        public bool Shadow { get; set; }
        public int ShadowWidth { get; set; }
        public Point TitleOffset { get; set; }
    }
}

namespace CCWin.SkinClass
{
    public enum ControlState { Normal }

    public enum RoundStyle { None, All }
}
