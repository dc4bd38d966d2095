/*
 * A splash window that runs the program's startup work while showing a wait cursor and a status
 * label. Its Load handler forces the window to paint, reads two version values, passes them to
 * MelneVik.LocalManage.Init, and then closes itself. All of this runs synchronously on the UI
 * thread, so the repaint calls must come before the blocking initialization.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
namespace YouBook
{
    public class SplashForm:Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label progress_label;
        private PictureBox pictureBox1;
        public SplashForm()
        {
            this.initComponents();
            // Initialization is hooked to Load rather than the constructor, so it runs only once
            // the form is being displayed.
            this.Load += SplashForm_Load;
        }
        private void SplashForm_Load(object sender, System.EventArgs e)
        {
            // Load fires before the form first appears, so Show followed by DoEvents paints the
            // window before InitFile blocks the message loop.
            this.Show();
            Application.DoEvents();
            Cursor.Current = Cursors.WaitCursor;
            this.progress_label.Text = "加载中...";
            // Refresh repaints the label immediately, because no paint messages are processed
            // until InitFile returns.
            this.progress_label.Refresh();
            InitFile();
            // The splash closes as soon as Init returns. If Init throws, this line is skipped and
            // the form stays open.
            this.Close();
        }
        private void InitFile()
        {
            // There are two separate version sources: the assembly version comes from metadata,
            // and the file version info is read from the executable on disk. Both are passed on
            // unchanged.
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Application.ExecutablePath);
            MelneVik.LocalManage.Init(ver, version);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void initComponents()
        {
            // BeginInit and SuspendLayout are paired with EndInit and ResumeLayout at the end, so
            // the settings below are applied as one batch.
            this.progress_label = new System.Windows.Forms.Label();
            this.pictureBox1 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            
            // 
            // progress_label
            // 
            this.progress_label.AutoSize = true;
            this.progress_label.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.progress_label.ForeColor = System.Drawing.Color.White;
            this.progress_label.Location = new System.Drawing.Point(84, 203);
            this.progress_label.Name = "progress_label";
            this.progress_label.Size = new System.Drawing.Size(67, 25);
            this.progress_label.TabIndex = 0;
            this.progress_label.Text = "加载中";
            this.pictureBox1.Image = global::YouBook.Properties.Resources.Book_Open;
            this.pictureBox1.Location = new System.Drawing.Point(68, 45);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(128, 128);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // SplashForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // A fixed blue background is used, and the label text is drawn in white on top of it.
            this.BackColor = System.Drawing.Color.FromArgb(0, 162, 232);
            this.ClientSize = new System.Drawing.Size(268, 252);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.progress_label);
            this.Name = "SplashForm";
            this.Text = "SplashForm";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
