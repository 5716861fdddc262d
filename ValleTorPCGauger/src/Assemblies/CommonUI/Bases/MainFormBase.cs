/*
 * Shows the gauge's connection state and firmware version in a bottom status strip. The
 * constructor builds the strip, subscribes to the static GaugerTools.PingResult event and hooks
 * Shown and FormClosed. Showing the form starts the ping, and each result is marshalled to the UI
 * thread and mapped to a coloured dot, a status text and a version string.
 */
using System;
using System.Windows.Forms;
using ValleTor.PCGauger.Source.Enums;

using ValleTor.PCGauger.Source.GaugerEventArgs;
using ValleTor.PCGauger.Source.Tools;

namespace ValleTor.PCGauger.Assemblies.CommonUI.Bases
{
    public class MainFormBase : FormBase
    {
        /// <summary>
        /// The dot, connection and software-version labels are rewritten on ping results; the
        /// hardware-version label is only ever cleared in this class.
        /// </summary>
        private ToolStripStatusLabel toolStripStatusDot;
        private ToolStripStatusLabel toolStripConnectionStatus;
        private ToolStripStatusLabel toolStripSoftwareVersion;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel toolStripHardwareVersion;

        public MainFormBase()
        {
            InitializeComponent();

            //Remove default text
            toolStripHardwareVersion.Text = string.Empty;
            toolStripSoftwareVersion.Text = string.Empty;

            if (DesignMode)
            {
                toolStripStatusDot.Image = Source.GUI.Properties.Resources.GreenDot;
                toolStripConnectionStatus.Text = "Connected";
                toolStripSoftwareVersion.Text = "S/W Ver: XX-XX-XX";
            }
            else
            {
                // The static event would keep this form alive and call into it after it is
                // closed, so the form unsubscribes when it closes.
                GaugerTools.PingResult += GaugerTools_PingResult;
                this.FormClosed += MainFormBase_FormClosed;
            }

            // Pinging is started from Shown, after the window handle exists, which the Invoke call
            // in the result handler needs.
            this.Shown += MainFormBase_Shown;
        }



        private void MainFormBase_Shown(object sender, EventArgs e)
        {
            if (!DesignMode)
            {
                GaugerTools.StartPing();
            }
        }

        private void MainFormBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            GaugerTools.PingResult -= GaugerTools_PingResult;
        }

        private void GaugerTools_PingResult(object sender, PingResultEventArgs e)
        {
            // Results may be raised on a non-UI thread; Invoke re-enters this same method on the
            // UI thread and blocks the raising thread until the labels are updated.
            if (InvokeRequired)
            {
                Invoke(new EventHandler<PingResultEventArgs>(GaugerTools_PingResult), sender, e);
            }
            else
                switch (e.State)
                {
                    case GaugerConnectionState.Disconnected:
                        toolStripStatusDot.Image = Source.GUI.Properties.Resources.RedDot;
                        toolStripConnectionStatus.Text = "Disconnected";
                        // Disconnecting clears the version, so an old version never stays beside
                        // the red dot.
                        toolStripSoftwareVersion.Text = string.Empty;
                        break;

                    case GaugerConnectionState.BootLoader:
                        toolStripStatusDot.Image = Source.GUI.Properties.Resources.YellowDot;
                        toolStripConnectionStatus.Text = "Connected BL";
                        // An empty FWVersion leaves the previous text in place; for example, going
                        // from Connected with a version to BootLoader with "" keeps the old S/W
                        // Ver text next to the yellow dot.
                        if (e.FWVersion != string.Empty)
                        {
                            toolStripSoftwareVersion.Text = "S/W Ver: " + e.FWVersion;
                        }
                        break;

                    case GaugerConnectionState.Connected:
                        toolStripStatusDot.Image = Source.GUI.Properties.Resources.GreenDot;
                        toolStripConnectionStatus.Text = "Connected";
                        if (e.FWVersion != string.Empty)
                        {
                            toolStripSoftwareVersion.Text = "S/W Ver: " + e.FWVersion;
                        }
                        break;
                }
        }

        private void InitializeComponent()
        {
            statusStrip = new StatusStrip();
            toolStripStatusDot = new ToolStripStatusLabel();
            toolStripConnectionStatus = new ToolStripStatusLabel();
            toolStripSoftwareVersion = new ToolStripStatusLabel();
            toolStripHardwareVersion = new ToolStripStatusLabel();
            statusStrip.SuspendLayout();
            SuspendLayout();
            // 
            // statusStrip
            // 
            statusStrip.Items.AddRange(new ToolStripItem[] {
            toolStripStatusDot,
            toolStripConnectionStatus,
            toolStripSoftwareVersion,
            toolStripHardwareVersion});
            statusStrip.Location = new System.Drawing.Point(0, 686);
            statusStrip.Name = "statusStrip";
            statusStrip.Size = new System.Drawing.Size(984, 22);
            statusStrip.TabIndex = 3;
            statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusDot
            // 
            toolStripStatusDot.Name = "toolStripStatusDot";
            toolStripStatusDot.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripConnectionStatus
            // 
            toolStripConnectionStatus.Name = "toolStripConnectionStatus";
            toolStripConnectionStatus.Size = new System.Drawing.Size(59, 17);
            toolStripConnectionStatus.Text = "Connected";
            // 
            // toolStripSoftwareVersion
            // 
            toolStripSoftwareVersion.Name = "toolStripSoftwareVersion";
            toolStripSoftwareVersion.Size = new System.Drawing.Size(86, 17);
            toolStripSoftwareVersion.Text = "SoftwareVersion";
            // 
            // toolStripHardwareVersion
            // 
            toolStripHardwareVersion.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            toolStripHardwareVersion.Name = "toolStripHardwareVersion";
            toolStripHardwareVersion.Size = new System.Drawing.Size(89, 17);
            toolStripHardwareVersion.Text = "HardwareVersion";
            // 
            // MainFormBase
            // 
            ClientSize = new System.Drawing.Size(984, 708);
            Controls.Add(statusStrip);
            MinimumSize = new System.Drawing.Size(880, 640);
            Name = "MainFormBase";
            SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
