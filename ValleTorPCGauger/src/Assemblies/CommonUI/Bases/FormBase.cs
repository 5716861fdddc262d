/*
 * A base form whose constructor sets the application's main icon from resources, and whose
 * DesignMode is true only when the running process is named "devenv".
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace ValleTor.PCGauger.Assemblies.CommonUI.Bases
{
    public class FormBase : Form
    {
        public FormBase()
        {
            Icon = ValleTor.PCGauger.Source.GUI.Properties.Resources.MainIcon;
        }
        #region Overrides

        protected bool DesignMode { get { return Process.GetCurrentProcess().ProcessName == "devenv"; } }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormBase
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "FormBase";
            this.ResumeLayout(false);


        }
        #endregion
    }
}
