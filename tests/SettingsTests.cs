using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelneVik;
using Xunit;
using YouBook;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The ini file LocalManage.loadCfg / saveCfg use.
        /// </summary>
        static string IniPath { get { return LocalManage.Path_base + "YouBook.ini"; } }

        public SettingsTests()
        {
            TestEnv.Reset();
        }

        static T F<T>(Setting dlg, string name) { return Ui.Field<T>(dlg, name); }

        /// <summary>
        /// Clicks 设置 the way the user does (ShowDialog blocks the UI thread, so it is posted) and
        /// returns the dialog once it is on screen; done is set when the click handler returns.
        /// </summary>
        static Setting OpenDialog(MainFrm main, Action<Exception> done)
        {
            Ui.Post(() =>
            {
                Exception error = null;
                try { main.btnSetting.PerformClick(); } catch (Exception e) { error = e; }
                done(error);
            });
            Setting dlg = null;
            Ui.WaitFor(() => (dlg = Application.OpenForms.OfType<Setting>().FirstOrDefault(f => f.Visible)) != null);
            return dlg;
        }

        static void CloseAll(MainFrm main)
        {
            Ui.Do(() =>
            {
                foreach (Setting s in Application.OpenForms.OfType<Setting>().ToList()) s.Close();
                if (main != null && !main.IsDisposed) main.ExitProgram();
            });
        }

        [Fact]
        public void SettingsDialogSavesOnOkAppliesAtOnceAndCancelKeepsValues()
        {
            IniCfg c = LocalManage.Cfg;
            c.EnableKeys = false; c.Key = 70; c.Modifier = 3; c.AutoUpdate = false; c.Times = 60; c.DoHide = false; c.Speed = 55;
            LocalManage.saveCfg();
            MainFrm main = Ui.ShowMain();
            try
            {
                Assert.False(Ui.Get(() => main.updateTimer.Enabled));
                bool returned = false;
                Exception error = null;
                Setting dlg = OpenDialog(main, e => { error = e; returned = true; });
                Ui.Do(() =>
                {
                    // The stored values are shown: F with Ctrl+Alt (1+2), 1 minute, minimise, speed 55.
                    Assert.False(F<CheckBox>(dlg, "cb_Enable").Checked);
                    Assert.Equal(70, F<ComboBox>(dlg, "cb_k").SelectedValue);
                    Assert.True(F<CheckBox>(dlg, "cb_ctrl").Checked && F<CheckBox>(dlg, "cb_alt").Checked);
                    Assert.False(F<CheckBox>(dlg, "cb_shift").Checked || F<CheckBox>(dlg, "cb_win").Checked);
                    Assert.Equal("Ctrl + Alt + F", F<Label>(dlg, "lb_show").Text);
                    Assert.False(F<CheckBox>(dlg, "cb_Auto").Checked);
                    Assert.Equal(60, F<ComboBox>(dlg, "cb_Times").SelectedValue);
                    Assert.True(F<RadioButton>(dlg, "rb_AutoMin").Checked);
                    Assert.False(F<RadioButton>(dlg, "rb_AutoHide").Checked);
                    Assert.Equal(55, F<TrackBar>(dlg, "tb_Speed").Value);

                    F<CheckBox>(dlg, "cb_Enable").Checked = true;
                    F<ComboBox>(dlg, "cb_k").SelectedValue = 112;
                    F<CheckBox>(dlg, "cb_alt").Checked = false;
                    F<CheckBox>(dlg, "cb_shift").Checked = true;
                    F<CheckBox>(dlg, "cb_Auto").Checked = true;
                    F<ComboBox>(dlg, "cb_Times").SelectedValue = 180;
                    F<RadioButton>(dlg, "rb_AutoHide").Checked = true;
                    F<TrackBar>(dlg, "tb_Speed").Value = 0;
                    dlg.btn_OK.PerformClick();
                });
                Ui.WaitFor(() => returned && dlg.IsDisposed);
                Assert.Null(error);

                // Saved to the file: Ctrl+Shift = 2+4, F1 = 112, 3 minutes, hide, speed 0 stored as 1.
                string text = File.ReadAllText(IniPath);
                foreach (string line in new[] { "Key=112", "Modifier=6", "Interval=180", "Hide=True", "Speed=1" })
                    Assert.Contains(line, text);
                IniCfg read = new IniCfg { FileName = IniPath };
                read.Open();
                Assert.True(read.EnableKeys && read.AutoUpdate && read.DoHide);

                // Applied at once; no user32 here, so the hotkey stays off and the program goes on.
                Ui.Do(() =>
                {
                    Assert.True(main.updateTimer.Enabled);
                    Assert.Equal(180000, main.updateTimer.Interval);
                    Assert.False(main.HotKeyRegistered);
                    Assert.True(main.Visible && !main.IsDisposed);
                });

                // Opened again it shows the stored values; 取消 changes nothing.
                returned = false;
                dlg = OpenDialog(main, e => { error = e; returned = true; });
                Ui.Do(() =>
                {
                    Assert.True(F<CheckBox>(dlg, "cb_Enable").Checked && F<CheckBox>(dlg, "cb_Auto").Checked);
                    Assert.Equal("Ctrl + Shift + F1", F<Label>(dlg, "lb_show").Text);
                    Assert.Equal(180, F<ComboBox>(dlg, "cb_Times").SelectedValue);
                    Assert.True(F<RadioButton>(dlg, "rb_AutoHide").Checked);
                    Assert.Equal(1, F<TrackBar>(dlg, "tb_Speed").Value);

                    F<CheckBox>(dlg, "cb_Auto").Checked = false;
                    F<ComboBox>(dlg, "cb_Times").SelectedValue = 30;
                    F<CheckBox>(dlg, "cb_win").Checked = true;
                    F<RadioButton>(dlg, "rb_AutoMin").Checked = true;
                    dlg.btn_cal.PerformClick();
                });
                Ui.WaitFor(() => returned && dlg.IsDisposed);
                Assert.Null(error);
                Assert.Equal(text, File.ReadAllText(IniPath));
                Assert.True(LocalManage.Cfg.AutoUpdate && LocalManage.Cfg.DoHide);
                Assert.Equal(180, LocalManage.Cfg.Times);
                Assert.Equal(6, LocalManage.Cfg.Modifier);
                Assert.True(Ui.Get(() => main.updateTimer.Enabled && main.updateTimer.Interval == 180000));
            }
            finally { CloseAll(main); }
        }

        [Fact]
        public void SettingsDialogFallsBackForStoredValuesItDoesNotOffer()
        {
            // Key 200 and interval 90 are not among the choices; modifier 16 is outside 0..15 (none shown, 0 written);
            // speed 250 is beyond the track bar (the setting clamps it to 100).
            File.WriteAllText(IniPath, "[HotKey]\r\nEnable=True\r\nKey=200\r\nModifier=16\r\n[AutoUpdate]\r\nEnable=True\r\nInterval=90\r\n[AutoScroll]\r\nSpeed=250\r\n");
            LocalManage.loadCfg();
            MainFrm main = Ui.ShowMain();
            try
            {
                bool returned = false;
                Setting dlg = OpenDialog(main, e => returned = true);
                Ui.Do(() =>
                {
                    Assert.Equal(65, F<ComboBox>(dlg, "cb_k").SelectedValue);
                    Assert.Equal(120, F<ComboBox>(dlg, "cb_Times").SelectedValue);
                    Assert.Equal("A", F<Label>(dlg, "lb_show").Text);
                    Assert.Equal(100, F<TrackBar>(dlg, "tb_Speed").Value);
                    dlg.btn_OK.PerformClick();
                });
                Ui.WaitFor(() => returned && dlg.IsDisposed);
                string text = File.ReadAllText(IniPath);
                foreach (string line in new[] { "Key=65", "Modifier=0", "Interval=120", "Speed=100" })
                    Assert.Contains(line, text);
                Assert.Equal(120000, Ui.Get(() => main.updateTimer.Interval));
            }
            finally { CloseAll(main); }
        }

        [Fact]
        public void CloseButtonHidesOrMinimisesAndTrayExitEnds()
        {
            MainFrm main = Ui.ShowMain();
            try
            {
                ToolStripItemCollection tray = Ui.Get(() => main.trayIcon.ContextMenuStrip.Items);
                // DoHide: the close button hides the window to the tray; 显示 brings it back.
                LocalManage.Cfg.DoHide = true;
                Ui.Do(() => main.Close());
                Ui.WaitFor(() => !main.Visible);
                Assert.False(Ui.Get(() => main.IsDisposed));
                Assert.True(Ui.Get(() => main.trayIcon.Visible));
                Ui.Do(() => tray.Cast<ToolStripItem>().First(i => i.Text == "显示").PerformClick());
                Ui.WaitFor(() => main.Visible && main.WindowState == FormWindowState.Normal);

                // Otherwise it is minimised, still alive. Xvfb has no window manager to iconify it,
                // so Mono's WindowState reads back Normal; the state the window set is Mono's
                // Form.window_state, read in the same step as the close.
                LocalManage.Cfg.DoHide = false;
                Assert.Equal(FormWindowState.Minimized, Ui.Get(() => { main.Close(); return Ui.Field<FormWindowState>(main, "window_state"); }));
                Assert.True(Ui.Get(() => main.Visible && !main.IsDisposed));

                // 退出 really ends it, and the tray icon goes away.
                Ui.Do(() => tray.Cast<ToolStripItem>().First(i => i.Text == "退出").PerformClick());
                Ui.WaitFor(() => main.IsDisposed);
                Assert.False(Ui.Get(() => main.trayIcon.Visible));
            }
            finally { CloseAll(main); }
        }
    }
}
