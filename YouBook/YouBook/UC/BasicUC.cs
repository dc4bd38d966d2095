/*
 * A base user control that records its hosting form as a BasicFrm when it loads. It also offers a
 * virtual refresh hook with an empty default.
 */
using System;
using System.Windows.Forms;


namespace YouBook.UC
{
    /// <summary>
    /// 基础用户控件
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class BasicUC : UserControl
    {
        /// <summary>
        /// 主窗体
        /// </summary>
        public BasicFrm main = null;
        private System.ComponentModel.IContainer components = null;

        public BasicUC()
        {
            this.InitializeComponent();
            this.Load += new System.EventHandler(this.BasicUC_Load);
        }

        /// <summary>
        /// By default nothing happens; subclasses override this to react to a key with optional
        /// arguments.
        /// </summary>
        public virtual void refresh(string key, params object[] data) 
        {
        }

        private void BasicUC_Load(object sender, EventArgs e)
        {
            if (this.ParentForm != null)
            {
                // The cast throws if the parent form is not a BasicFrm. If there is no parent form
                // at load time, main stays null.
                main = (BasicFrm)this.ParentForm;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BasicUC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "BasicUC";
            this.Size = new System.Drawing.Size(577, 412);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
