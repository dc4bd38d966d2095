/*
 * A settings dialog that copies values from MelneVik.LocalManage.Cfg into its controls when built,
 * and writes them back on OK. The values are a global hotkey (modifier check boxes plus a key
 * combo), the auto-update switch and interval, the close behaviour and a speed slider.
 * InitControls binds both combo boxes before it selects anything. The four modifier boxes carry
 * bit values in Tag (Alt 1, Ctrl 2, Shift 4, Win 8), which are summed on save and decoded from
 * enum names on load. SetLable redraws the key preview after every modifier or key change. Cancel
 * writes nothing.
 */
using CCWin;
using LayeredSkin.Controls;
using Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelneVik;

namespace YouBook
{
    public class Setting : BasicFrm
    {
        private System.ComponentModel.IContainer components = null;
        private CCWin.SkinControl.SkinPanel skinPanel1;
        public CCWin.SkinControl.SkinButton btn_cal;
        public CCWin.SkinControl.SkinButton btn_OK;
        private CCWin.SkinControl.SkinCheckBox cb_Enable;
        private CCWin.SkinControl.SkinGroupBox gb_Enable;
        private CCWin.SkinControl.SkinComboBox cb_k;
        private CCWin.SkinControl.SkinCheckBox cb_ctrl;
        private CCWin.SkinControl.SkinCheckBox cb_alt;
        private CCWin.SkinControl.SkinCheckBox cb_shift;
        private CCWin.SkinControl.SkinCheckBox cb_win;
        private CCWin.SkinControl.SkinLabel lb_show;
        private CCWin.SkinControl.SkinLabel skinLabel1;
        private CCWin.SkinControl.SkinCheckBox cb_Auto;
        private CCWin.SkinControl.SkinGroupBox gb_Auto;
        private CCWin.SkinControl.SkinLabel skinLabel2;
        private CCWin.SkinControl.SkinComboBox cb_Times;
        private CCWin.SkinControl.SkinGroupBox gb_Hide;
        private CCWin.SkinControl.SkinRadioButton rb_AutoMin;
        private CCWin.SkinControl.SkinRadioButton rb_AutoHide;
        private CCWin.SkinControl.SkinGroupBox gb_Speed;
        private CCWin.SkinControl.SkinTrackBar tb_Speed;
        private CCWin.SkinControl.SkinLabel lb_Fast;
        private CCWin.SkinControl.SkinLabel lb_Slow;

        public Setting()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it reads and sets the controls that
            // method creates.
            InitControls();
        }
        private void InitControls()
        {
            if (DesignMode)
            {
                return;
            }
            // The combos get their data sources first, so that setting SelectedValue below can
            // find a matching item.
            InitKeyComboBox();
            InitTimeComboBox();
            int Modifier = MelneVik.LocalManage.Cfg.Modifier;
            int Key = MelneVik.LocalManage.Cfg.Key;
            int Times = MelneVik.LocalManage.Cfg.Times;
            cb_Auto.Checked = MelneVik.LocalManage.Cfg.AutoUpdate;
            gb_Auto.Enabled = MelneVik.LocalManage.Cfg.AutoUpdate;
            cb_Enable.Checked = MelneVik.LocalManage.Cfg.EnableKeys;
            gb_Enable.Enabled = MelneVik.LocalManage.Cfg.EnableKeys;

            // A saved key missing from the list leaves SelectedIndex at -1, so the code falls back
            // to 65, listed as "A". For example, a stored 200 shows as A.
            cb_k.SelectedValue = Key;
            if (cb_k.SelectedIndex < 0)
            {
                cb_k.SelectedValue = 65;
            }
            // Same fallback for the interval: a stored value outside 30–360 in the listed steps
            // selects 120 seconds.
            cb_Times.SelectedValue = Times;
            if (cb_Times.SelectedIndex < 0)
            {
                cb_Times.SelectedValue = 120;
            }

            if (MelneVik.LocalManage.Cfg.DoHide)
            {
                rb_AutoHide.Checked = true;
                rb_AutoMin.Checked = false;
            }
            else
            {
                rb_AutoHide.Checked = false;
                rb_AutoMin.Checked = true;
            }
            //自动更新速度
            tb_Speed.Value = MelneVik.LocalManage.Cfg.Speed;

            // 0–15 covers every sum of the four Tag bits (1+2+4+8 = 15). Anything else is treated
            // as no modifiers.
            if (Modifier < 0||Modifier>15)
            {
                Modifier = 0;
            }
            string s = ((LayeredSkin.Controls.KeyModifiers)Modifier).ToString();
            if (s == "None")
            {
                cb_shift.Checked = false;
                cb_win.Checked = false;
                cb_ctrl.Checked = false;
                cb_alt.Checked = false;
            }
            else
            {
                // Each part is trimmed before comparison because the enum text puts a space after
                // each comma. Parts other than Shift, Control, Win or Alt are ignored, and boxes
                // are only ever checked here, never cleared.
                string[] modifiers = s.Split(',');
                if (modifiers.Length > 0)
                {
                    for (int i = 0; i < modifiers.Length; i++)
                    {
                        var cb_name = modifiers[i].Trim();
                        if (cb_name == "Shift")
                        {
                            cb_shift.Checked = true;
                        }
                        if (cb_name == "Control")
                        {
                            cb_ctrl.Checked = true;
                        }
                        if (cb_name == "Win")
                        {
                            cb_win.Checked = true;
                        }
                        if (cb_name == "Alt")
                        {
                            cb_alt.Checked = true;
                        }
                    }
                }

            }
            // Called after every box is set, so the preview matches the loaded state even if a
            // change handler ran earlier with a partial state.
            SetLable();
        }
        /// <summary>
        /// Builds the key list in three runs: letters 65–90 named from the Keys enum, codes 48–57
        /// shown as their own numbers (48 shows as "48"), then function keys 112–123 named from
        /// Keys. Items expose Name for display and Value as the stored int.
        /// </summary>
        private void InitKeyComboBox()
        {
            if (!DesignMode)
            {
                ArrayList k_list = new ArrayList();
                for (int i = 65; i < 91; i++)
                {
                    k_list.Add(new NameValuePair(Enum.GetName(typeof(System.Windows.Forms.Keys), i), i));
                }
                for (int i = 48; i < 58; i++)
                {
                    k_list.Add(new NameValuePair(i.ToString(), i));
                }
                for (int i = 112; i < 124; i++)
                {
                    k_list.Add(new NameValuePair(Enum.GetName(typeof(System.Windows.Forms.Keys), i), i));
                }
                cb_k.DataSource = k_list;
                cb_k.DisplayMember = "Name";
                cb_k.ValueMember = "Value";
            }
        }
        /// <summary>
        /// Values are seconds and are what Cfg.Times stores; the display text is only the label.
        /// </summary>
        private void InitTimeComboBox()
        {
            if (!DesignMode)
            {
                ArrayList k_list = new ArrayList();
                k_list.Add(new NameValuePair("30秒", 30));
                k_list.Add(new NameValuePair("1分钟", 60));
                k_list.Add(new NameValuePair("2分钟", 120));
                k_list.Add(new NameValuePair("3分钟", 180));
                k_list.Add(new NameValuePair("4分钟", 240));
                k_list.Add(new NameValuePair("5分钟", 300));
                k_list.Add(new NameValuePair("6分钟", 360));

                cb_Times.DataSource = k_list;
                cb_Times.DisplayMember = "Name";
                cb_Times.ValueMember = "Value";
            }
        }
        /// <summary>
        /// Joins the checked modifiers in the fixed order Ctrl, Shift, Win, Alt, then the selected
        /// key's display name. For example, Ctrl and Alt with A give "Ctrl + Alt + A". With nothing
        /// checked and no key selected, the label becomes empty.
        /// </summary>
        private void SetLable()
        {
            if (DesignMode)
            {
                return;
            }
            List<string> keys = new List<string>();
            if (cb_ctrl.Checked)
            {
                keys.Add("Ctrl");
            }
            if (cb_shift.Checked)
            {
                keys.Add("Shift");
            }
            if (cb_win.Checked)
            {
                keys.Add("Win");
            }
            if (cb_alt.Checked)
            {
                keys.Add("Alt");
            }
            if (cb_k.SelectedIndex >= 0)
            {
                keys.Add((cb_k.SelectedItem as NameValuePair).Name);
            }
            lb_show.Text = string.Join(" + ", keys.ToArray());

        }
        /// <summary>
        /// Copies every control into Cfg and then saves once. The hotkey values are stored even
        /// when the enable box is off, because disabling the group box does not clear them.
        /// </summary>
        private void BtnOk()
        {
            if (DesignMode)
            {
                return;
            }
            MelneVik.LocalManage.Cfg.EnableKeys = cb_Enable.Checked;

            // The modifier is the sum of the checked boxes' Tag values. For example, Win and Shift
            // give 8 + 4 = 12, which InitControls accepts because it is within 0–15.
            int Modifier = 0;
            if (cb_win.Checked)
            {
                Modifier = Modifier + int.Parse(cb_win.Tag.ToString());
            }
            if (cb_ctrl.Checked)
            {
                Modifier = Modifier + int.Parse(cb_ctrl.Tag.ToString());
            }
            if (cb_alt.Checked)
            {
                Modifier = Modifier + int.Parse(cb_alt.Tag.ToString());
            }
            if (cb_shift.Checked)
            {
                Modifier = Modifier + int.Parse(cb_shift.Tag.ToString());
            }
            MelneVik.LocalManage.Cfg.Modifier = Modifier;
            // Stores the key code from the combo's ValueMember, not its display text.
            MelneVik.LocalManage.Cfg.Key = (int)cb_k.SelectedValue;

            //自动更新
            MelneVik.LocalManage.Cfg.AutoUpdate = cb_Auto.Checked;
            //自动更新时间
            MelneVik.LocalManage.Cfg.Times = (int)cb_Times.SelectedValue;
            //关闭操作
            if (rb_AutoHide.Checked)
            {
                MelneVik.LocalManage.Cfg.DoHide = true;
            }
            else if (rb_AutoMin.Checked)
            {
                MelneVik.LocalManage.Cfg.DoHide = false;
            }
            //自动更新速度
            if (this.tb_Speed.Value == 0)
            {
                this.tb_Speed.Value = 1;
            }
            MelneVik.LocalManage.Cfg.Speed = this.tb_Speed.Value;


            // Runs last so the saved configuration contains every field assigned above.
            MelneVik.LocalManage.saveCfg();
        }
        /// <summary>
        /// Turning the box off only greys out the hotkey controls; their values remain and are
        /// still saved.
        /// </summary>
        private void cb_Enable_CheckedChanged(object sender, EventArgs e)
        {
            gb_Enable.Enabled = cb_Enable.Checked;

        }

        /// <summary>
        /// Same pattern for the interval group: it is greyed out but still read and saved by BtnOk.
        /// </summary>
        private void cb_Auto_CheckedChanged(object sender, EventArgs e)
        {
            gb_Auto.Enabled = cb_Auto.Checked;

        }

        /// <summary>
        /// The modifier box handlers and the key combo handler below all just refresh the preview
        /// label.
        /// </summary>
        private void cb_ctrl_CheckedChanged(object sender, EventArgs e)
        {
            SetLable();
        }

        private void cb_alt_CheckedChanged(object sender, EventArgs e)
        {
            SetLable();
        }

        private void cb_shift_CheckedChanged(object sender, EventArgs e)
        {
            SetLable();
        }

        private void cb_win_CheckedChanged(object sender, EventArgs e)
        {
            SetLable();
        }

        private void cb_k_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetLable();
        }

        /// <summary>
        /// btn_OK also has DialogResult.OK, so a modally shown dialog closes after this handler
        /// returns.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            BtnOk();
        }






        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Tag strings on cb_ctrl, cb_alt, cb_shift and cb_win are the bit
        /// values BtnOk parses, so changing them changes the stored Modifier. The form's
        /// AcceptButton and CancelButton map Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Setting));
            this.btn_OK = new CCWin.SkinControl.SkinButton();
            this.btn_cal = new CCWin.SkinControl.SkinButton();
            this.skinPanel1 = new CCWin.SkinControl.SkinPanel();
            this.gb_Speed = new CCWin.SkinControl.SkinGroupBox();
            this.lb_Fast = new CCWin.SkinControl.SkinLabel();
            this.lb_Slow = new CCWin.SkinControl.SkinLabel();
            this.tb_Speed = new CCWin.SkinControl.SkinTrackBar();
            this.gb_Hide = new CCWin.SkinControl.SkinGroupBox();
            this.rb_AutoMin = new CCWin.SkinControl.SkinRadioButton();
            this.rb_AutoHide = new CCWin.SkinControl.SkinRadioButton();
            this.gb_Auto = new CCWin.SkinControl.SkinGroupBox();
            this.cb_Times = new CCWin.SkinControl.SkinComboBox();
            this.skinLabel2 = new CCWin.SkinControl.SkinLabel();
            this.cb_Auto = new CCWin.SkinControl.SkinCheckBox();
            this.gb_Enable = new CCWin.SkinControl.SkinGroupBox();
            this.lb_show = new CCWin.SkinControl.SkinLabel();
            this.skinLabel1 = new CCWin.SkinControl.SkinLabel();
            this.cb_k = new CCWin.SkinControl.SkinComboBox();
            this.cb_shift = new CCWin.SkinControl.SkinCheckBox();
            this.cb_alt = new CCWin.SkinControl.SkinCheckBox();
            this.cb_win = new CCWin.SkinControl.SkinCheckBox();
            this.cb_ctrl = new CCWin.SkinControl.SkinCheckBox();
            this.cb_Enable = new CCWin.SkinControl.SkinCheckBox();
            this.skinPanel1.SuspendLayout();
            this.gb_Speed.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Speed)).BeginInit();
            this.gb_Hide.SuspendLayout();
            this.gb_Auto.SuspendLayout();
            this.gb_Enable.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OK.BackColor = System.Drawing.Color.Transparent;
            this.btn_OK.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btn_OK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_OK.DownBack = global::YouBook.Properties.Resources.Btn_Blue_Press;
            this.btn_OK.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.btn_OK.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_OK.ForeColor = System.Drawing.Color.White;
            this.btn_OK.Location = new System.Drawing.Point(172, 399);
            this.btn_OK.MouseBack = global::YouBook.Properties.Resources.Btn_Blue_Hover;
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.NormlBack = global::YouBook.Properties.Resources.Btn_Blue_Normal;
            this.btn_OK.Radius = 6;
            this.btn_OK.Size = new System.Drawing.Size(48, 24);
            this.btn_OK.TabIndex = 14;
            this.btn_OK.Text = "确定";
            this.btn_OK.UseVisualStyleBackColor = false;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_cal
            // 
            this.btn_cal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_cal.BackColor = System.Drawing.Color.Transparent;
            this.btn_cal.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.btn_cal.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_cal.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cal.DownBack = global::YouBook.Properties.Resources.Btn_Gray_Press;
            this.btn_cal.DrawType = CCWin.SkinControl.DrawStyle.Img;
            this.btn_cal.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_cal.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(94)))), ((int)(((byte)(118)))));
            this.btn_cal.Location = new System.Drawing.Point(229, 399);
            this.btn_cal.MouseBack = global::YouBook.Properties.Resources.Btn_Gray_Hover;
            this.btn_cal.Name = "btn_cal";
            this.btn_cal.NormlBack = global::YouBook.Properties.Resources.Btn_Gray_Normal;
            this.btn_cal.Radius = 6;
            this.btn_cal.Size = new System.Drawing.Size(48, 24);
            this.btn_cal.TabIndex = 15;
            this.btn_cal.Text = "取消";
            this.btn_cal.UseVisualStyleBackColor = false;
            // 
            // skinPanel1
            // 
            this.skinPanel1.BackColor = System.Drawing.Color.White;
            this.skinPanel1.Controls.Add(this.gb_Speed);
            this.skinPanel1.Controls.Add(this.gb_Hide);
            this.skinPanel1.Controls.Add(this.gb_Auto);
            this.skinPanel1.Controls.Add(this.cb_Auto);
            this.skinPanel1.Controls.Add(this.gb_Enable);
            this.skinPanel1.Controls.Add(this.cb_Enable);
            this.skinPanel1.Controls.Add(this.btn_cal);
            this.skinPanel1.Controls.Add(this.btn_OK);
            this.skinPanel1.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.skinPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.skinPanel1.DownBack = null;
            this.skinPanel1.Location = new System.Drawing.Point(1, 31);
            this.skinPanel1.MouseBack = null;
            this.skinPanel1.Name = "skinPanel1";
            this.skinPanel1.NormlBack = null;
            this.skinPanel1.Size = new System.Drawing.Size(289, 435);
            this.skinPanel1.TabIndex = 0;
            // 
            // gb_Speed
            // 
            this.gb_Speed.BackColor = System.Drawing.Color.Transparent;
            this.gb_Speed.BorderColor = System.Drawing.Color.Gainsboro;
            this.gb_Speed.Controls.Add(this.lb_Fast);
            this.gb_Speed.Controls.Add(this.lb_Slow);
            this.gb_Speed.Controls.Add(this.tb_Speed);
            this.gb_Speed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gb_Speed.Location = new System.Drawing.Point(12, 325);
            this.gb_Speed.Name = "gb_Speed";
            this.gb_Speed.RectBackColor = System.Drawing.Color.White;
            this.gb_Speed.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.gb_Speed.Size = new System.Drawing.Size(265, 58);
            this.gb_Speed.TabIndex = 25;
            this.gb_Speed.TabStop = false;
            this.gb_Speed.Text = "自动更新速度";
            this.gb_Speed.TitleBorderColor = System.Drawing.Color.Transparent;
            this.gb_Speed.TitleRectBackColor = System.Drawing.Color.White;
            this.gb_Speed.TitleRoundStyle = CCWin.SkinClass.RoundStyle.None;
            // 
            // lb_Fast
            // 
            this.lb_Fast.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.lb_Fast.AutoSize = true;
            this.lb_Fast.BackColor = System.Drawing.Color.Transparent;
            this.lb_Fast.BorderColor = System.Drawing.Color.White;
            this.lb_Fast.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_Fast.Location = new System.Drawing.Point(241, 28);
            this.lb_Fast.Name = "lb_Fast";
            this.lb_Fast.Size = new System.Drawing.Size(20, 17);
            this.lb_Fast.TabIndex = 29;
            this.lb_Fast.Text = "快";
            // 
            // lb_Slow
            // 
            this.lb_Slow.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.lb_Slow.AutoSize = true;
            this.lb_Slow.BackColor = System.Drawing.Color.Transparent;
            this.lb_Slow.BorderColor = System.Drawing.Color.White;
            this.lb_Slow.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_Slow.Location = new System.Drawing.Point(6, 28);
            this.lb_Slow.Name = "lb_Slow";
            this.lb_Slow.Size = new System.Drawing.Size(20, 17);
            this.lb_Slow.TabIndex = 28;
            this.lb_Slow.Text = "慢";
            // 
            // tb_Speed
            // 
            this.tb_Speed.BackColor = System.Drawing.Color.Transparent;
            this.tb_Speed.Bar = null;
            this.tb_Speed.BarStyle = CCWin.SkinControl.HSLTrackBarStyle.DoubleCircle;
            this.tb_Speed.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(161)))), ((int)(((byte)(224)))));
            this.tb_Speed.Location = new System.Drawing.Point(35, 14);
            this.tb_Speed.Name = "tb_Speed";
            this.tb_Speed.Size = new System.Drawing.Size(200, 45);
            this.tb_Speed.TabIndex = 27;
            this.tb_Speed.Track = null;
            // 
            // gb_Hide
            // 
            this.gb_Hide.BackColor = System.Drawing.Color.Transparent;
            this.gb_Hide.BorderColor = System.Drawing.Color.Gainsboro;
            this.gb_Hide.Controls.Add(this.rb_AutoMin);
            this.gb_Hide.Controls.Add(this.rb_AutoHide);
            this.gb_Hide.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gb_Hide.Location = new System.Drawing.Point(12, 257);
            this.gb_Hide.Name = "gb_Hide";
            this.gb_Hide.RectBackColor = System.Drawing.Color.White;
            this.gb_Hide.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.gb_Hide.Size = new System.Drawing.Size(265, 58);
            this.gb_Hide.TabIndex = 24;
            this.gb_Hide.TabStop = false;
            this.gb_Hide.Text = "关闭操作";
            this.gb_Hide.TitleBorderColor = System.Drawing.Color.Transparent;
            this.gb_Hide.TitleRectBackColor = System.Drawing.Color.White;
            this.gb_Hide.TitleRoundStyle = CCWin.SkinClass.RoundStyle.None;
            // 
            // rb_AutoMin
            // 
            this.rb_AutoMin.AutoSize = true;
            this.rb_AutoMin.BackColor = System.Drawing.Color.Transparent;
            this.rb_AutoMin.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.rb_AutoMin.DownBack = null;
            this.rb_AutoMin.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rb_AutoMin.IsEnabledDraw = false;
            this.rb_AutoMin.LightEffect = false;
            this.rb_AutoMin.Location = new System.Drawing.Point(185, 26);
            this.rb_AutoMin.MouseBack = null;
            this.rb_AutoMin.Name = "rb_AutoMin";
            this.rb_AutoMin.NormlBack = null;
            this.rb_AutoMin.SelectedDownBack = null;
            this.rb_AutoMin.SelectedMouseBack = null;
            this.rb_AutoMin.SelectedNormlBack = null;
            this.rb_AutoMin.Size = new System.Drawing.Size(74, 21);
            this.rb_AutoMin.TabIndex = 2;
            this.rb_AutoMin.TabStop = true;
            this.rb_AutoMin.Text = "最小化";
            this.rb_AutoMin.UseVisualStyleBackColor = false;
            // 
            // rb_AutoHide
            // 
            this.rb_AutoHide.AutoSize = true;
            this.rb_AutoHide.BackColor = System.Drawing.Color.Transparent;
            this.rb_AutoHide.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.rb_AutoHide.DownBack = null;
            this.rb_AutoHide.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.rb_AutoHide.IsEnabledDraw = false;
            this.rb_AutoHide.LightEffect = false;
            this.rb_AutoHide.LightEffectWidth = 2;
            this.rb_AutoHide.Location = new System.Drawing.Point(8, 26);
            this.rb_AutoHide.MouseBack = null;
            this.rb_AutoHide.Name = "rb_AutoHide";
            this.rb_AutoHide.NormlBack = null;
            this.rb_AutoHide.SelectedDownBack = null;
            this.rb_AutoHide.SelectedMouseBack = null;
            this.rb_AutoHide.SelectedNormlBack = null;
            this.rb_AutoHide.Size = new System.Drawing.Size(170, 21);
            this.rb_AutoHide.TabIndex = 1;
            this.rb_AutoHide.TabStop = true;
            this.rb_AutoHide.Text = "隐藏到任务托盘，不离线";
            this.rb_AutoHide.UseVisualStyleBackColor = false;
            // 
            // gb_Auto
            // 
            this.gb_Auto.BackColor = System.Drawing.Color.Transparent;
            this.gb_Auto.BorderColor = System.Drawing.Color.Gainsboro;
            this.gb_Auto.Controls.Add(this.cb_Times);
            this.gb_Auto.Controls.Add(this.skinLabel2);
            this.gb_Auto.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gb_Auto.Location = new System.Drawing.Point(12, 177);
            this.gb_Auto.Name = "gb_Auto";
            this.gb_Auto.RectBackColor = System.Drawing.Color.White;
            this.gb_Auto.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.gb_Auto.Size = new System.Drawing.Size(265, 71);
            this.gb_Auto.TabIndex = 19;
            this.gb_Auto.TabStop = false;
            this.gb_Auto.Text = "自动更新";
            this.gb_Auto.TitleBorderColor = System.Drawing.Color.Transparent;
            this.gb_Auto.TitleRectBackColor = System.Drawing.Color.White;
            this.gb_Auto.TitleRoundStyle = CCWin.SkinClass.RoundStyle.None;
            // 
            // cb_Times
            // 
            this.cb_Times.BaseColor = System.Drawing.Color.White;
            this.cb_Times.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cb_Times.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Times.FormattingEnabled = true;
            this.cb_Times.Location = new System.Drawing.Point(103, 28);
            this.cb_Times.Name = "cb_Times";
            this.cb_Times.Size = new System.Drawing.Size(145, 22);
            this.cb_Times.TabIndex = 22;
            this.cb_Times.WaterText = "";
            // 
            // skinLabel2
            // 
            this.skinLabel2.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel2.AutoSize = true;
            this.skinLabel2.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel2.BorderColor = System.Drawing.Color.White;
            this.skinLabel2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skinLabel2.Location = new System.Drawing.Point(8, 31);
            this.skinLabel2.Name = "skinLabel2";
            this.skinLabel2.Size = new System.Drawing.Size(92, 17);
            this.skinLabel2.TabIndex = 23;
            this.skinLabel2.Text = "更新倒计时：";
            // 
            // cb_Auto
            // 
            this.cb_Auto.AutoSize = true;
            this.cb_Auto.BackColor = System.Drawing.Color.Transparent;
            this.cb_Auto.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_Auto.DownBack = null;
            this.cb_Auto.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_Auto.LightEffect = false;
            this.cb_Auto.Location = new System.Drawing.Point(12, 150);
            this.cb_Auto.MouseBack = null;
            this.cb_Auto.Name = "cb_Auto";
            this.cb_Auto.NormlBack = null;
            this.cb_Auto.SelectedDownBack = null;
            this.cb_Auto.SelectedMouseBack = null;
            this.cb_Auto.SelectedNormlBack = null;
            this.cb_Auto.Size = new System.Drawing.Size(99, 21);
            this.cb_Auto.TabIndex = 18;
            this.cb_Auto.Text = "自动更新：";
            this.cb_Auto.UseVisualStyleBackColor = false;
            this.cb_Auto.CheckedChanged += new System.EventHandler(this.cb_Auto_CheckedChanged);
            // 
            // gb_Enable
            // 
            this.gb_Enable.BackColor = System.Drawing.Color.Transparent;
            this.gb_Enable.BorderColor = System.Drawing.Color.Gainsboro;
            this.gb_Enable.Controls.Add(this.lb_show);
            this.gb_Enable.Controls.Add(this.skinLabel1);
            this.gb_Enable.Controls.Add(this.cb_k);
            this.gb_Enable.Controls.Add(this.cb_shift);
            this.gb_Enable.Controls.Add(this.cb_alt);
            this.gb_Enable.Controls.Add(this.cb_win);
            this.gb_Enable.Controls.Add(this.cb_ctrl);
            this.gb_Enable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gb_Enable.Location = new System.Drawing.Point(12, 34);
            this.gb_Enable.Name = "gb_Enable";
            this.gb_Enable.RectBackColor = System.Drawing.Color.White;
            this.gb_Enable.RoundStyle = CCWin.SkinClass.RoundStyle.None;
            this.gb_Enable.Size = new System.Drawing.Size(265, 106);
            this.gb_Enable.TabIndex = 17;
            this.gb_Enable.TabStop = false;
            this.gb_Enable.Text = "组合键设置";
            this.gb_Enable.TitleBorderColor = System.Drawing.Color.Transparent;
            this.gb_Enable.TitleRectBackColor = System.Drawing.Color.White;
            this.gb_Enable.TitleRoundStyle = CCWin.SkinClass.RoundStyle.None;
            // 
            // lb_show
            // 
            this.lb_show.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.lb_show.AutoSize = true;
            this.lb_show.BackColor = System.Drawing.Color.Transparent;
            this.lb_show.BorderColor = System.Drawing.Color.White;
            this.lb_show.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_show.Location = new System.Drawing.Point(71, 81);
            this.lb_show.Name = "lb_show";
            this.lb_show.Size = new System.Drawing.Size(0, 17);
            this.lb_show.TabIndex = 24;
            // 
            // skinLabel1
            // 
            this.skinLabel1.ArtTextStyle = CCWin.SkinControl.ArtTextStyle.None;
            this.skinLabel1.AutoSize = true;
            this.skinLabel1.BackColor = System.Drawing.Color.Transparent;
            this.skinLabel1.BorderColor = System.Drawing.Color.White;
            this.skinLabel1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skinLabel1.Location = new System.Drawing.Point(8, 79);
            this.skinLabel1.Name = "skinLabel1";
            this.skinLabel1.Size = new System.Drawing.Size(56, 17);
            this.skinLabel1.TabIndex = 23;
            this.skinLabel1.Text = "显示：";
            // 
            // cb_k
            // 
            this.cb_k.BaseColor = System.Drawing.Color.White;
            this.cb_k.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cb_k.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_k.FormattingEnabled = true;
            this.cb_k.Location = new System.Drawing.Point(8, 48);
            this.cb_k.Name = "cb_k";
            this.cb_k.Size = new System.Drawing.Size(240, 22);
            this.cb_k.TabIndex = 22;
            this.cb_k.WaterText = "";
            this.cb_k.SelectedIndexChanged += new System.EventHandler(this.cb_k_SelectedIndexChanged);
            // 
            // cb_shift
            // 
            this.cb_shift.AutoSize = true;
            this.cb_shift.BackColor = System.Drawing.Color.Transparent;
            this.cb_shift.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_shift.DownBack = null;
            this.cb_shift.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_shift.LightEffect = false;
            this.cb_shift.Location = new System.Drawing.Point(75, 20);
            this.cb_shift.MouseBack = null;
            this.cb_shift.Name = "cb_shift";
            this.cb_shift.NormlBack = null;
            this.cb_shift.SelectedDownBack = null;
            this.cb_shift.SelectedMouseBack = null;
            this.cb_shift.SelectedNormlBack = null;
            this.cb_shift.Size = new System.Drawing.Size(42, 21);
            this.cb_shift.TabIndex = 21;
            this.cb_shift.Tag = "4";
            this.cb_shift.Text = "Shift";
            this.cb_shift.UseVisualStyleBackColor = false;
            this.cb_shift.CheckedChanged += new System.EventHandler(this.cb_shift_CheckedChanged);
            // 
            // cb_alt
            // 
            this.cb_alt.AutoSize = true;
            this.cb_alt.BackColor = System.Drawing.Color.Transparent;
            this.cb_alt.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_alt.DownBack = null;
            this.cb_alt.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_alt.LightEffect = false;
            this.cb_alt.Location = new System.Drawing.Point(209, 20);
            this.cb_alt.MouseBack = null;
            this.cb_alt.Name = "cb_alt";
            this.cb_alt.NormlBack = null;
            this.cb_alt.SelectedDownBack = null;
            this.cb_alt.SelectedMouseBack = null;
            this.cb_alt.SelectedNormlBack = null;
            this.cb_alt.Size = new System.Drawing.Size(49, 21);
            this.cb_alt.TabIndex = 20;
            this.cb_alt.Tag = "1";
            this.cb_alt.Text = "Alt";
            this.cb_alt.UseVisualStyleBackColor = false;
            this.cb_alt.CheckedChanged += new System.EventHandler(this.cb_alt_CheckedChanged);
            // 
            // cb_win
            // 
            this.cb_win.AutoSize = true;
            this.cb_win.BackColor = System.Drawing.Color.Transparent;
            this.cb_win.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_win.DownBack = null;
            this.cb_win.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_win.LightEffect = false;
            this.cb_win.Location = new System.Drawing.Point(137, 20);
            this.cb_win.MouseBack = null;
            this.cb_win.Name = "cb_win";
            this.cb_win.NormlBack = null;
            this.cb_win.SelectedDownBack = null;
            this.cb_win.SelectedMouseBack = null;
            this.cb_win.SelectedNormlBack = null;
            this.cb_win.Size = new System.Drawing.Size(52, 21);
            this.cb_win.TabIndex = 19;
            this.cb_win.Tag = "8";
            this.cb_win.Text = "Win";
            this.cb_win.UseVisualStyleBackColor = false;
            this.cb_win.CheckedChanged += new System.EventHandler(this.cb_win_CheckedChanged);
            // 
            // cb_ctrl
            // 
            this.cb_ctrl.AutoSize = true;
            this.cb_ctrl.BackColor = System.Drawing.Color.Transparent;
            this.cb_ctrl.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_ctrl.DownBack = null;
            this.cb_ctrl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_ctrl.LightEffect = false;
            this.cb_ctrl.Location = new System.Drawing.Point(8, 20);
            this.cb_ctrl.MouseBack = null;
            this.cb_ctrl.Name = "cb_ctrl";
            this.cb_ctrl.NormlBack = null;
            this.cb_ctrl.SelectedDownBack = null;
            this.cb_ctrl.SelectedMouseBack = null;
            this.cb_ctrl.SelectedNormlBack = null;
            this.cb_ctrl.Size = new System.Drawing.Size(47, 21);
            this.cb_ctrl.TabIndex = 18;
            this.cb_ctrl.Tag = "2";
            this.cb_ctrl.Text = "Ctrl";
            this.cb_ctrl.UseVisualStyleBackColor = false;
            this.cb_ctrl.CheckedChanged += new System.EventHandler(this.cb_ctrl_CheckedChanged);
            // 
            // cb_Enable
            // 
            this.cb_Enable.AutoSize = true;
            this.cb_Enable.BackColor = System.Drawing.Color.Transparent;
            this.cb_Enable.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.cb_Enable.DownBack = null;
            this.cb_Enable.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_Enable.LightEffect = false;
            this.cb_Enable.Location = new System.Drawing.Point(12, 10);
            this.cb_Enable.MouseBack = null;
            this.cb_Enable.Name = "cb_Enable";
            this.cb_Enable.NormlBack = null;
            this.cb_Enable.SelectedDownBack = null;
            this.cb_Enable.SelectedMouseBack = null;
            this.cb_Enable.SelectedNormlBack = null;
            this.cb_Enable.Size = new System.Drawing.Size(87, 21);
            this.cb_Enable.TabIndex = 16;
            this.cb_Enable.Text = "快捷键呼出";
            this.cb_Enable.UseVisualStyleBackColor = false;
            this.cb_Enable.CheckedChanged += new System.EventHandler(this.cb_Enable_CheckedChanged);
            // 
            // Setting
            // 
            this.AcceptButton = this.btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(145)))), ((int)(((byte)(223)))));
            this.CancelButton = this.btn_cal;
            this.CaptionFont = new System.Drawing.Font("微软雅黑", 10F);
            this.CaptionHeight = 30;
            this.ClientSize = new System.Drawing.Size(291, 467);
            this.CloseDownBack = global::YouBook.Properties.Resources.Btn_Close_3;
            this.CloseMouseBack = global::YouBook.Properties.Resources.Btn_Close_2;
            this.CloseNormlBack = global::YouBook.Properties.Resources.Btn_Close_1;
            this.ControlBoxOffset = new System.Drawing.Point(8, 8);
            this.Controls.Add(this.skinPanel1);
            this.EffectCaption = CCWin.TitleType.Both;
            this.EffectWidth = 1;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Setting";
            this.Padding = new System.Windows.Forms.Padding(-3);
            this.Shadow = true;
            this.ShadowWidth = 5;
            this.ShowInTaskbar = false;
            this.Text = "设置";
            this.TitleOffset = new System.Drawing.Point(0, -1);
            this.skinPanel1.ResumeLayout(false);
            this.skinPanel1.PerformLayout();
            this.gb_Speed.ResumeLayout(false);
            this.gb_Speed.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_Speed)).EndInit();
            this.gb_Hide.ResumeLayout(false);
            this.gb_Hide.PerformLayout();
            this.gb_Auto.ResumeLayout(false);
            this.gb_Auto.PerformLayout();
            this.gb_Enable.ResumeLayout(false);
            this.gb_Enable.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
