// Stand-in for the CCWin skin library (simple skinned controls), written for this project.
// These keep the designer's look settings as plain properties and otherwise behave like the
// Windows Forms control they derive from.
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinControl
{
    public enum ArtTextStyle { None }

    public enum HSLTrackBarStyle { DoubleCircle }

    public class SkinPanel : Panel
    {
        public ControlState ControlState { get; set; }
        public Image NormlBack { get; set; }
        public Image MouseBack { get; set; }
        public Image DownBack { get; set; }
    }

    public class SkinCheckBox : CheckBox
    {
        public ControlState ControlState { get; set; }
        public Image NormlBack { get; set; }
        public Image MouseBack { get; set; }
        public Image DownBack { get; set; }
        public Image SelectedNormlBack { get; set; }
        public Image SelectedMouseBack { get; set; }
        public Image SelectedDownBack { get; set; }
        public bool LightEffect { get; set; }
    }

    public class SkinRadioButton : RadioButton
    {
        public ControlState ControlState { get; set; }
        public Image NormlBack { get; set; }
        public Image MouseBack { get; set; }
        public Image DownBack { get; set; }
        public Image SelectedNormlBack { get; set; }
        public Image SelectedMouseBack { get; set; }
        public Image SelectedDownBack { get; set; }
        public bool IsEnabledDraw { get; set; }
        public bool LightEffect { get; set; }
        public int LightEffectWidth { get; set; }
    }

    public class SkinGroupBox : GroupBox
    {
        public Color BorderColor { get; set; }
        public Color RectBackColor { get; set; }
        public Color TitleBorderColor { get; set; }
        public Color TitleRectBackColor { get; set; }
        public RoundStyle RoundStyle { get; set; }
        public RoundStyle TitleRoundStyle { get; set; }
    }

    public class SkinLabel : Label
    {
        public ArtTextStyle ArtTextStyle { get; set; }
        public Color BorderColor { get; set; }
    }

    /// <summary>A TrackBar with range 0..100.</summary>
    public class SkinTrackBar : TrackBar
    {
        public SkinTrackBar()
        {
            // The designer sets BackColor = Transparent.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            Minimum = 0;
            Maximum = 100;
            TickFrequency = 10;
        }

        public Image Bar { get; set; }
        public Image Track { get; set; }
        public HSLTrackBarStyle BarStyle { get; set; }
        public Color BaseColor { get; set; }
    }

    public class SkinContextMenuStrip : ContextMenuStrip
    {
        public SkinContextMenuStrip() { }
        public SkinContextMenuStrip(System.ComponentModel.IContainer container) : base(container) { }
        public Color Arrow { get; set; }
        public Color Back { get; set; }
        public Color Base { get; set; }
        public Color DropDownImageSeparator { get; set; }
        public Color Fore { get; set; }
        public Color HoverFore { get; set; }
        public Color ItemBorder { get; set; }
        public Color ItemHover { get; set; }
        public Color ItemPressed { get; set; }
        public Color ItemSplitter { get; set; }
        public Color TitleColor { get; set; }
        public int BackRadius { get; set; }
        public int ItemRadius { get; set; }
        public int TitleRadius { get; set; }
        public RoundStyle RadiusStyle { get; set; }
        public RoundStyle ItemRadiusStyle { get; set; }
        public RoundStyle TitleRadiusStyle { get; set; }
        public bool ItemAnamorphosis { get; set; }
        public bool ItemBorderShow { get; set; }
        public bool SkinAllColor { get; set; }
        public bool TitleAnamorphosis { get; set; }
    }
}
