/*
 * A fixed-size dialog base built on FormBase. The constructor runs InitializeComponent, which sets
 * a single fixed border, removes the minimize and maximize boxes, hides the icon and the taskbar
 * entry, and centers the dialog over its parent. Dispose frees the designer container before the
 * base form is disposed.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleTor.PCGauger.Assemblies.CommonUI.Bases
{
    public class DialogBase : FormBase
    {
        private System.ComponentModel.IContainer components = null;

        public DialogBase()
        {
            InitializeComponent();
        }

        private void DialogBase_Closing(object sender, CancelEventArgs e)
        {
            
        }

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit Dispose, not from the finalizer, and
            // only if the designer created one.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DialogBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DialogBase";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
