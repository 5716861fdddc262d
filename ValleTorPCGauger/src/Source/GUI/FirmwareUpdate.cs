/*
 * Lets the user pick a firmware file and writes it to the gauge on a BackgroundWorker, so the
 * window stays responsive. Browse fills the read-only path box, Update hands that path to the
 * worker, and WriteFirmware sends the bootloader commands block by block while reporting percent.
 * The completion handler then shows the returned text. The Update button follows the static
 * connection event, which is subscribed in the constructor and removed when the window closes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ValleTor.PCGauger.Assemblies.CommonUI.Bases;
using ValleTor.PCGauger.Source.Communication;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.GaugerEventArgs;
using ValleTor.PCGauger.Source.Tools;

namespace ValleTor.PCGauger.Source.GUI
{
    /// <summary>
    /// The program's main window: writes a firmware file into the gauge through its bootloader.
    /// </summary>
    public class FirmwareUpdate : MainFormBase
    {
        #region Fields

        /// <summary>
        /// Bytes written by one BL_PROGRAM_CMD; the last block of a file may be shorter.
        /// </summary>
        private const int blockSize = 64;
        /// <summary>
        /// The opcode name is appended through nameof, giving for example "Firmware update failed:
        /// no answer to BL_ERASE_FLASH_CMD".
        /// </summary>
        private const string failedText = "Firmware update failed: no answer to ";

        private Label labelFile;
        /// <summary>
        /// Read-only, so it only ever holds a path chosen through openFileDialog, or stays empty.
        /// </summary>
        private TextBox textBoxFile;
        private Button buttonBrowse;
        private Button buttonUpdate;
        private ProgressBar progressBar;
        private Label labelStatus;
        private OpenFileDialog openFileDialog;
        /// <summary>
        /// Runs WriteFirmware off the UI thread and carries its result string back to
        /// RunWorkerCompleted.
        /// </summary>
        private BackgroundWorker updateWorker;

        #endregion
        #region Constructors

        public FirmwareUpdate()
        {
            InitializeComponent();

            // Until the ping raises a change, buttonUpdate stays disabled as set in
            // InitializeComponent.
            GaugerTools.ConnectionStatusChanged += GaugerTools_ConnectionStatusChanged;
            FormClosed += FirmwareUpdate_FormClosed;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Writes the file as a raw image from address 0 and returns the text for the status label.
        /// Stops at the first command that gets no answer.
        /// </summary>
        internal string WriteFirmware(string fileName)
        {
            // The finally also runs when File.ReadAllBytes or a Send throws; the exception then
            // reaches RunWorkerCompleted as e.Error.
            try
            {
                byte[] firmware = File.ReadAllBytes(fileName);

                // The application jumps to the bootloader first; a gauge in its bootloader is
                // already there.
                if (GaugerTools.GaugerConnectionState == GaugerConnectionState.Connected &&
                    GaugerMessage.Send(OpCodes.GAUGER_US_APP_JUMP_TO_BL_APP_CMD) == null)
                    return failedText + nameof(OpCodes.GAUGER_US_APP_JUMP_TO_BL_APP_CMD);

                // A Disconnected gauge skips the jump and arrives here too, so the update stops at
                // the first command without an answer.
                if (GaugerMessage.Send(OpCodes.BL_ERASE_FLASH_CMD) == null)
                    return failedText + nameof(OpCodes.BL_ERASE_FLASH_CMD);

                // For a 200-byte file the addresses are 0, 64, 128 and 192. An empty file skips
                // the loop and goes straight from erase to switch.
                for (UInt32 address = 0; address < firmware.Length; address += blockSize)
                {
                    // Skip/Take yields 64 bytes except for the tail: at address 192 of 200 the
                    // block has 8 bytes.
                    byte[] block = firmware.Skip((int)address).Take(blockSize).ToArray();
                    // ObjectToBytes flattens the array: the UInt32 address, then the block's bytes.
                    if (GaugerMessage.Send(OpCodes.BL_PROGRAM_CMD, new object[] { address, block }) == null)
                        return failedText + nameof(OpCodes.BL_PROGRAM_CMD);

                    // Counts the bytes written so far. For 200 bytes this gives 64*100/200=32,
                    // then 64, 96 and finally 200*100/200=100, so the bar ends full.
                    updateWorker.ReportProgress((int)((address + block.Length) * 100 / firmware.Length));
                }

                if (GaugerMessage.Send(OpCodes.BL_SWITCH_TO_APP_CMD) == null)
                    return failedText + nameof(OpCodes.BL_SWITCH_TO_APP_CMD);

                return "Firmware update completed";
            }
            finally
            {
                // A missing reply leaves the ping paused.
                GaugerTools.ResumePing();
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                textBoxFile.Text = openFileDialog.FileName;
        }

        private void buttonUpdate_Click(object sender, EventArgs e)
        {
            // Empty means no file has been chosen yet, because the box is read-only.
            if (textBoxFile.Text == string.Empty)
            {
                MessageBox.Show(this, "Please choose a firmware file first.", Text);
                return;
            }

            // Disabled before starting, because calling RunWorkerAsync on a busy worker throws
            // InvalidOperationException.
            buttonUpdate.Enabled = false;
            progressBar.Value = 0;
            labelStatus.Text = "Updating firmware...";
            // The path travels as the worker argument, so DoWork never reads the control from the
            // worker thread.
            updateWorker.RunWorkerAsync(textBoxFile.Text);
        }

        private void updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = WriteFirmware((string)e.Argument);
        }

        private void updateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised on the UI thread with a value from 0 to 100, as computed in WriteFirmware.
            progressBar.Value = e.ProgressPercentage;
        }

        private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is checked first because reading Result after DoWork threw raises an exception
            // instead of returning a value.
            labelStatus.Text = e.Error != null ? e.Error.Message : (string)e.Result;
            buttonUpdate.Enabled = GaugerTools.GaugerConnectionState != GaugerConnectionState.Disconnected;
        }

        private void FirmwareUpdate_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The static event would otherwise keep the closed window and call into it.
            GaugerTools.ConnectionStatusChanged -= GaugerTools_ConnectionStatusChanged;
        }

        /// <summary>
        /// The IsBusy check keeps the button off when the state changes mid-update, for example
        /// from Connected to BootLoader after the jump command.
        /// </summary>
        private void GaugerTools_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // The ping reports off the UI thread.
                Invoke(new EventHandler<ConnectionStatusChangedEventArgs>(GaugerTools_ConnectionStatusChanged), sender, e);
            }
            else
                buttonUpdate.Enabled = e.NewStatus != GaugerConnectionState.Disconnected && !updateWorker.IsBusy;
        }

        #endregion

        /// <summary>
        /// WorkerReportsProgress must be true, otherwise ReportProgress in WriteFirmware throws
        /// InvalidOperationException.
        /// </summary>
        private void InitializeComponent()
        {
            labelFile = new Label();
            textBoxFile = new TextBox();
            buttonBrowse = new Button();
            buttonUpdate = new Button();
            progressBar = new ProgressBar();
            labelStatus = new Label();
            openFileDialog = new OpenFileDialog();
            updateWorker = new BackgroundWorker();
            SuspendLayout();
            // 
            // labelFile
            // 
            labelFile.AutoSize = true;
            labelFile.Location = new System.Drawing.Point(12, 15);
            labelFile.Name = "labelFile";
            labelFile.Size = new System.Drawing.Size(70, 13);
            labelFile.Text = "Firmware file:";
            // 
            // textBoxFile
            // 
            textBoxFile.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBoxFile.Location = new System.Drawing.Point(100, 12);
            textBoxFile.Name = "textBoxFile";
            textBoxFile.ReadOnly = true;
            textBoxFile.Size = new System.Drawing.Size(836, 20);
            textBoxFile.TabIndex = 0;
            // 
            // buttonBrowse
            // 
            buttonBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonBrowse.Location = new System.Drawing.Point(942, 10);
            buttonBrowse.Name = "buttonBrowse";
            buttonBrowse.Size = new System.Drawing.Size(30, 23);
            buttonBrowse.TabIndex = 1;
            buttonBrowse.Text = "...";
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            // 
            // buttonUpdate
            // 
            buttonUpdate.Enabled = false;
            buttonUpdate.Location = new System.Drawing.Point(100, 45);
            buttonUpdate.Name = "buttonUpdate";
            buttonUpdate.Size = new System.Drawing.Size(100, 23);
            buttonUpdate.TabIndex = 2;
            buttonUpdate.Text = "Update";
            buttonUpdate.Click += new EventHandler(buttonUpdate_Click);
            // 
            // progressBar
            // 
            progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Location = new System.Drawing.Point(100, 80);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(872, 23);
            progressBar.TabIndex = 3;
            // 
            // labelStatus
            // 
            labelStatus.AutoSize = true;
            labelStatus.Location = new System.Drawing.Point(97, 112);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(0, 13);
            // 
            // openFileDialog
            // 
            openFileDialog.Filter = "Firmware (*.bin)|*.bin|All files (*.*)|*.*";
            // 
            // updateWorker
            // 
            updateWorker.WorkerReportsProgress = true;
            updateWorker.DoWork += new DoWorkEventHandler(updateWorker_DoWork);
            updateWorker.ProgressChanged += new ProgressChangedEventHandler(updateWorker_ProgressChanged);
            updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateWorker_RunWorkerCompleted);
            // 
            // FirmwareUpdate
            // 
            Controls.Add(labelFile);
            Controls.Add(textBoxFile);
            Controls.Add(buttonBrowse);
            Controls.Add(buttonUpdate);
            Controls.Add(progressBar);
            Controls.Add(labelStatus);
            Name = "FirmwareUpdate";
            Text = "ValleTor PC Gauger - Firmware Update";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
