/*
 * A Windows Forms front end for a bar code scanner reached through the Fenmezo Scanner class. It
 * lists serial and Bluetooth connections, opens the selected one, and pulls stored bar codes into
 * lstOutput, which can then be appended to a text file. Button, list and radio events all work on
 * one Scanner instance, and its IsConnected result, the list selection and the Manual/Automatic
 * choice decide which controls UpdateControls enables. GetBarCodes delivers each code to
 * MyBarCodeCallback, which formats it with the date and time layouts picked in cboDate and
 * cboTime. In automatic mode, scanner events reach MyEventCallback and queue a download that
 * deletes the codes it reads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using Fenmezo.BarCodeScanner;

namespace RalreVio
{
    public class frmMain : System.Windows.Forms.Form
    {
		private const int LEN_DEVICE_ID = 16;
		/// <summary>
		/// Used both as the window caption and as the caption of every message box.
		/// </summary>
		private const string MSG_TITLE = "BarCode.C#";

        enum DOWNLOAD
        {
            AUTOMATIC,
            MANUAL,
        }
        /// <summary>
        /// INITIAL is passed on form load and after a connection is closed, when the scanner info
        /// labels no longer describe a connected device.
        /// </summary>
        enum DISPLAY_STATE
        {
            INITIAL,
            READY,
        }

		/// <summary>
		/// The single scanner session for the form. Every SDK call goes through it, and its
		/// IsConnected result serves as the connection state; no separate flag is kept.
		/// </summary>
		private Scanner m_bcsApi = new Scanner();     
		/// <summary>
		/// The mode in force is read from radAuto and radManual. This field is only set in
		/// frmMain_Load, to choose which of them starts checked.
		/// </summary>
		private frmMain.DOWNLOAD mDownload; 

        private Fenmezo.BarCodeScanner.EventCallback eventCallback;

        /// GUI Controls ///
        internal System.Windows.Forms.GroupBox grpSave;
        internal System.Windows.Forms.Button btnSave;
        internal System.Windows.Forms.TextBox editFilename;
        internal System.Windows.Forms.GroupBox grpUserId;
          internal System.Windows.Forms.Button btnUserId;
          internal System.Windows.Forms.TextBox editUserId;
        internal System.Windows.Forms.Label lblSdk;
        internal System.Windows.Forms.Label lblSdkVer;
        internal System.Windows.Forms.Label lblMessage;
        /// <summary>
        /// lblDeviceIdVal, lblFw and lblHw are added to the form itself rather than to
        /// grpScannerInfo, at form coordinates that place them beside the group's captions, so
        /// disabling grpScannerInfo does not disable them.
        /// </summary>
        internal System.Windows.Forms.Label lblDeviceIdVal;
        internal System.Windows.Forms.Label lblDeviceId;
        internal System.Windows.Forms.Label lblFw;
        internal System.Windows.Forms.Label lblFwVer;
        internal System.Windows.Forms.Label lblHwVer;
        internal System.Windows.Forms.Label lblHw;
        internal System.Windows.Forms.Button btnFind;
        internal System.Windows.Forms.Button btnClearList;
        internal System.Windows.Forms.Button btnClear;
        internal System.Windows.Forms.Button btnGetCount;
        internal System.Windows.Forms.Button btnDownload;
        internal System.Windows.Forms.ListBox lstOutput;
        internal System.Windows.Forms.Button btnActivate;
          internal System.Windows.Forms.GroupBox grpScannerInfo;
            internal System.Windows.Forms.CheckBox CkDeviceId;
            internal System.Windows.Forms.Button btnGetInfo;
            internal System.Windows.Forms.Button btnRemove;
          /// Connection ///
            internal System.Windows.Forms.GroupBox grpConnection;
              internal System.Windows.Forms.ListBox lstConnection;
          /// Download ///
            internal System.Windows.Forms.GroupBox grpDownload;
              internal System.Windows.Forms.RadioButton radAuto;
              internal System.Windows.Forms.RadioButton radManual;
                /// <summary>
                /// The date and time labels and combo boxes are also children of the form, not of
                /// grpDownload, so they stay usable while disconnected.
                /// </summary>
                internal System.Windows.Forms.Label lblTime;
                internal System.Windows.Forms.ComboBox cboTime;
                internal System.Windows.Forms.Label lblDate;
                internal System.Windows.Forms.ComboBox cboDate;
        internal System.Windows.Forms.Button btnInitScanner;
		private System.ComponentModel.IContainer components;

        public frmMain()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			if (disposing && ( components != null) ) {
				components.Dispose();
			}
			base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.grpSave = new System.Windows.Forms.GroupBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.editFilename = new System.Windows.Forms.TextBox();
			this.grpUserId = new System.Windows.Forms.GroupBox();
			this.btnUserId = new System.Windows.Forms.Button();
			this.editUserId = new System.Windows.Forms.TextBox();
			this.lblSdk = new System.Windows.Forms.Label();
			this.lblSdkVer = new System.Windows.Forms.Label();
			this.lblMessage = new System.Windows.Forms.Label();
			this.lblDeviceIdVal = new System.Windows.Forms.Label();
			this.lblDeviceId = new System.Windows.Forms.Label();
			this.lblFw = new System.Windows.Forms.Label();
			this.lblFwVer = new System.Windows.Forms.Label();
			this.lblHwVer = new System.Windows.Forms.Label();
			this.lblHw = new System.Windows.Forms.Label();
			this.btnFind = new System.Windows.Forms.Button();
			this.btnClearList = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnGetCount = new System.Windows.Forms.Button();
			this.btnDownload = new System.Windows.Forms.Button();
			this.lstOutput = new System.Windows.Forms.ListBox();
			this.btnActivate = new System.Windows.Forms.Button();
			this.grpScannerInfo = new System.Windows.Forms.GroupBox();
			this.CkDeviceId = new System.Windows.Forms.CheckBox();
			this.btnGetInfo = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.grpConnection = new System.Windows.Forms.GroupBox();
			this.lstConnection = new System.Windows.Forms.ListBox();
			this.grpDownload = new System.Windows.Forms.GroupBox();
			this.radAuto = new System.Windows.Forms.RadioButton();
			this.radManual = new System.Windows.Forms.RadioButton();
			this.lblTime = new System.Windows.Forms.Label();
			this.cboTime = new System.Windows.Forms.ComboBox();
			this.lblDate = new System.Windows.Forms.Label();
			this.cboDate = new System.Windows.Forms.ComboBox();
			this.btnInitScanner = new System.Windows.Forms.Button();
			this.grpSave.SuspendLayout();
			this.grpUserId.SuspendLayout();
			this.grpScannerInfo.SuspendLayout();
			this.grpConnection.SuspendLayout();
			this.grpDownload.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpSave
			// 
			this.grpSave.Controls.Add(this.btnSave);
			this.grpSave.Controls.Add(this.editFilename);
			this.grpSave.Location = new System.Drawing.Point(512, 258);
			this.grpSave.Name = "grpSave";
			this.grpSave.Size = new System.Drawing.Size(160, 150);
			this.grpSave.TabIndex = 61;
			this.grpSave.TabStop = false;
			this.grpSave.Text = "Save Data";
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(28, 116);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(104, 24);
			this.btnSave.TabIndex = 23;
			this.btnSave.Text = "Save to File";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// editFilename
			// 
			this.editFilename.Location = new System.Drawing.Point(8, 24);
			this.editFilename.MaxLength = 50;
			this.editFilename.Name = "editFilename";
			this.editFilename.Size = new System.Drawing.Size(144, 20);
			this.editFilename.TabIndex = 22;
			this.editFilename.Text = "editFilename";
			this.editFilename.TextChanged += new System.EventHandler(this.editFilename_TextChanged);
			// 
			// grpUserId
			// 
			this.grpUserId.Controls.Add(this.btnUserId);
			this.grpUserId.Controls.Add(this.editUserId);
			this.grpUserId.Location = new System.Drawing.Point(356, 320);
			this.grpUserId.Name = "grpUserId";
			this.grpUserId.Size = new System.Drawing.Size(135, 88);
			this.grpUserId.TabIndex = 60;
			this.grpUserId.TabStop = false;
			this.grpUserId.Text = "User ID";
			// 
			// btnUserId
			// 
			this.btnUserId.Location = new System.Drawing.Point(20, 56);
			this.btnUserId.Name = "btnUserId";
			this.btnUserId.Size = new System.Drawing.Size(94, 24);
			this.btnUserId.TabIndex = 26;
			this.btnUserId.Text = "Set";
			this.btnUserId.Click += new System.EventHandler(this.btnUserId_Click);
			// 
			// editUserId
			// 
			this.editUserId.Location = new System.Drawing.Point(6, 24);
			this.editUserId.MaxLength = 8;
			this.editUserId.Name = "editUserId";
			this.editUserId.Size = new System.Drawing.Size(123, 20);
			this.editUserId.TabIndex = 22;
			this.editUserId.Text = "editUserId";
			this.editUserId.TextChanged += new System.EventHandler(this.editUserId_TextChanged);
			// 
			// lblSdk
			// 
			this.lblSdk.Location = new System.Drawing.Point(75, 101);
			this.lblSdk.Name = "lblSdk";
			this.lblSdk.Size = new System.Drawing.Size(48, 14);
			this.lblSdk.TabIndex = 59;
			this.lblSdk.Text = "lblSdk";
			// 
			// lblSdkVer
			// 
			this.lblSdkVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblSdkVer.Location = new System.Drawing.Point(8, 101);
			this.lblSdkVer.Name = "lblSdkVer";
			this.lblSdkVer.Size = new System.Drawing.Size(56, 16);
			this.lblSdkVer.TabIndex = 58;
			this.lblSdkVer.Text = "SDK Ver";
			this.lblSdkVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblMessage
			// 
			this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblMessage.Location = new System.Drawing.Point(20, 130);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(304, 24);
			this.lblMessage.TabIndex = 57;
			this.lblMessage.Text = "lblMessage";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblDeviceIdVal
			// 
			this.lblDeviceIdVal.Location = new System.Drawing.Point(587, 149);
			this.lblDeviceIdVal.Name = "lblDeviceIdVal";
			this.lblDeviceIdVal.Size = new System.Drawing.Size(77, 16);
			this.lblDeviceIdVal.TabIndex = 56;
			this.lblDeviceIdVal.Text = "lblDeviceIdVal";
			// 
			// lblDeviceId
			// 
			this.lblDeviceId.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblDeviceId.Location = new System.Drawing.Point(8, 76);
			this.lblDeviceId.Name = "lblDeviceId";
			this.lblDeviceId.Size = new System.Drawing.Size(56, 16);
			this.lblDeviceId.TabIndex = 55;
			this.lblDeviceId.Text = "Device ID";
			this.lblDeviceId.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblFw
			// 
			this.lblFw.Location = new System.Drawing.Point(587, 123);
			this.lblFw.Name = "lblFw";
			this.lblFw.Size = new System.Drawing.Size(67, 16);
			this.lblFw.TabIndex = 53;
			this.lblFw.Text = "lblFw";
			// 
			// lblFwVer
			// 
			this.lblFwVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblFwVer.Location = new System.Drawing.Point(6, 50);
			this.lblFwVer.Name = "lblFwVer";
			this.lblFwVer.Size = new System.Drawing.Size(56, 16);
			this.lblFwVer.TabIndex = 52;
			this.lblFwVer.Text = "F/W Ver";
			this.lblFwVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblHwVer
			// 
			this.lblHwVer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblHwVer.Location = new System.Drawing.Point(8, 23);
			this.lblHwVer.Name = "lblHwVer";
			this.lblHwVer.Size = new System.Drawing.Size(56, 16);
			this.lblHwVer.TabIndex = 51;
			this.lblHwVer.Text = "H/W Ver";
			this.lblHwVer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblHw
			// 
			this.lblHw.Location = new System.Drawing.Point(587, 96);
			this.lblHw.Name = "lblHw";
			this.lblHw.Size = new System.Drawing.Size(77, 16);
			this.lblHw.TabIndex = 50;
			this.lblHw.Text = "lblHw";
			// 
			// btnFind
			// 
			this.btnFind.Location = new System.Drawing.Point(360, 14);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(80, 24);
			this.btnFind.TabIndex = 38;
			this.btnFind.Text = "Add...";
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// btnClearList
			// 
			this.btnClearList.Location = new System.Drawing.Point(352, 243);
			this.btnClearList.Name = "btnClearList";
			this.btnClearList.Size = new System.Drawing.Size(139, 31);
			this.btnClearList.TabIndex = 49;
			this.btnClearList.Text = "Clear List";
			this.btnClearList.Click += new System.EventHandler(this.btnClearList_Click);
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(352, 159);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(139, 31);
			this.btnClear.TabIndex = 48;
			this.btnClear.Text = "Clear Bar Codes";
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnGetCount
			// 
			this.btnGetCount.Location = new System.Drawing.Point(352, 194);
			this.btnGetCount.Name = "btnGetCount";
			this.btnGetCount.Size = new System.Drawing.Size(139, 31);
			this.btnGetCount.TabIndex = 47;
			this.btnGetCount.Text = "Get Bar Code Count";
			this.btnGetCount.Click += new System.EventHandler(this.btnGetCount_Click);
			// 
			// btnDownload
			// 
			this.btnDownload.Location = new System.Drawing.Point(352, 125);
			this.btnDownload.Name = "btnDownload";
			this.btnDownload.Size = new System.Drawing.Size(139, 31);
			this.btnDownload.TabIndex = 46;
			this.btnDownload.Text = "Download";
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			// 
			// lstOutput
			// 
			this.lstOutput.Location = new System.Drawing.Point(20, 170);
			this.lstOutput.Name = "lstOutput";
			this.lstOutput.Size = new System.Drawing.Size(304, 238);
			this.lstOutput.TabIndex = 45;
			// 
			// btnActivate
			// 
			this.btnActivate.Location = new System.Drawing.Point(360, 74);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(80, 24);
			this.btnActivate.TabIndex = 40;
			this.btnActivate.Text = "Activate";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// grpScannerInfo
			// 
			this.grpScannerInfo.Controls.Add(this.CkDeviceId);
			this.grpScannerInfo.Controls.Add(this.btnGetInfo);
			this.grpScannerInfo.Controls.Add(this.lblSdk);
			this.grpScannerInfo.Controls.Add(this.lblSdkVer);
			this.grpScannerInfo.Controls.Add(this.lblDeviceId);
			this.grpScannerInfo.Controls.Add(this.lblFwVer);
			this.grpScannerInfo.Controls.Add(this.lblHwVer);
			this.grpScannerInfo.Location = new System.Drawing.Point(512, 73);
			this.grpScannerInfo.Name = "grpScannerInfo";
			this.grpScannerInfo.Size = new System.Drawing.Size(160, 179);
			this.grpScannerInfo.TabIndex = 54;
			this.grpScannerInfo.TabStop = false;
			this.grpScannerInfo.Text = "Scanner Info";
			// 
			// CkDeviceId
			// 
			this.CkDeviceId.Location = new System.Drawing.Point(11, 126);
			this.CkDeviceId.Name = "CkDeviceId";
			this.CkDeviceId.Size = new System.Drawing.Size(112, 16);
			this.CkDeviceId.TabIndex = 25;
			this.CkDeviceId.Text = "Device ID w/data";
			// 
			// btnGetInfo
			// 
			this.btnGetInfo.Location = new System.Drawing.Point(42, 149);
			this.btnGetInfo.Name = "btnGetInfo";
			this.btnGetInfo.Size = new System.Drawing.Size(72, 24);
			this.btnGetInfo.TabIndex = 24;
			this.btnGetInfo.Text = "Get Info";
			this.btnGetInfo.Click += new System.EventHandler(this.btnGetInfo_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(360, 44);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(80, 24);
			this.btnRemove.TabIndex = 39;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// grpConnection
			// 
			this.grpConnection.Controls.Add(this.lstConnection);
			this.grpConnection.Controls.Add(this.btnActivate);
			this.grpConnection.Controls.Add(this.btnFind);
			this.grpConnection.Controls.Add(this.btnRemove);
			this.grpConnection.Location = new System.Drawing.Point(20, 6);
			this.grpConnection.Name = "grpConnection";
			this.grpConnection.Size = new System.Drawing.Size(471, 106);
			this.grpConnection.TabIndex = 42;
			this.grpConnection.TabStop = false;
			this.grpConnection.Text = "Connection";
			// 
			// lstConnection
			// 
			this.lstConnection.Location = new System.Drawing.Point(16, 22);
			this.lstConnection.Name = "lstConnection";
			this.lstConnection.Size = new System.Drawing.Size(288, 69);
			this.lstConnection.TabIndex = 37;
			this.lstConnection.SelectedIndexChanged += new System.EventHandler(this.lstConnection_SelectedIndexChanged);
			// 
			// grpDownload
			// 
			this.grpDownload.Controls.Add(this.radAuto);
			this.grpDownload.Controls.Add(this.radManual);
			this.grpDownload.Location = new System.Drawing.Point(512, 10);
			this.grpDownload.Name = "grpDownload";
			this.grpDownload.Size = new System.Drawing.Size(160, 57);
			this.grpDownload.TabIndex = 43;
			this.grpDownload.TabStop = false;
			this.grpDownload.Text = "Download";
			// 
			// radAuto
			// 
			this.radAuto.Location = new System.Drawing.Point(78, 26);
			this.radAuto.Name = "radAuto";
			this.radAuto.Size = new System.Drawing.Size(76, 16);
			this.radAuto.TabIndex = 9;
			this.radAuto.TabStop = true;
			this.radAuto.Text = "Automatic";
			this.radAuto.CheckedChanged += new System.EventHandler(this.radAuto_CheckedChanged);
			// 
			// radManual
			// 
			this.radManual.Location = new System.Drawing.Point(6, 26);
			this.radManual.Name = "radManual";
			this.radManual.Size = new System.Drawing.Size(66, 16);
			this.radManual.TabIndex = 8;
			this.radManual.Text = "Manual";
			this.radManual.CheckedChanged += new System.EventHandler(this.radManual_CheckedChanged);
			// 
			// lblTime
			// 
			this.lblTime.Location = new System.Drawing.Point(518, 344);
			this.lblTime.Name = "lblTime";
			this.lblTime.Size = new System.Drawing.Size(32, 20);
			this.lblTime.TabIndex = 65;
			this.lblTime.Text = "Time";
			this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cboTime
			// 
			this.cboTime.Location = new System.Drawing.Point(556, 340);
			this.cboTime.Name = "cboTime";
			this.cboTime.Size = new System.Drawing.Size(108, 21);
			this.cboTime.TabIndex = 64;
			this.cboTime.Text = "cboTime";
			// 
			// lblDate
			// 
			this.lblDate.Location = new System.Drawing.Point(518, 316);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new System.Drawing.Size(32, 17);
			this.lblDate.TabIndex = 63;
			this.lblDate.Text = "Date";
			this.lblDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cboDate
			// 
			this.cboDate.Location = new System.Drawing.Point(556, 312);
			this.cboDate.Name = "cboDate";
			this.cboDate.Size = new System.Drawing.Size(108, 21);
			this.cboDate.TabIndex = 62;
			this.cboDate.Text = "cboDate";
			// 
			// btnInitScanner
			// 
			this.btnInitScanner.Location = new System.Drawing.Point(352, 278);
			this.btnInitScanner.Name = "btnInitScanner";
			this.btnInitScanner.Size = new System.Drawing.Size(139, 31);
			this.btnInitScanner.TabIndex = 66;
			this.btnInitScanner.Text = "Initialize Scanner";
			this.btnInitScanner.Click += new System.EventHandler(this.btnInitialize_Click);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(680, 423);
			this.Controls.Add(this.btnInitScanner);
			this.Controls.Add(this.lblTime);
			this.Controls.Add(this.cboTime);
			this.Controls.Add(this.lblDate);
			this.Controls.Add(this.cboDate);
			this.Controls.Add(this.grpUserId);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.lblDeviceIdVal);
			this.Controls.Add(this.lblFw);
			this.Controls.Add(this.lblHw);
			this.Controls.Add(this.btnClearList);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.btnGetCount);
			this.Controls.Add(this.btnDownload);
			this.Controls.Add(this.lstOutput);
			this.Controls.Add(this.grpScannerInfo);
			this.Controls.Add(this.grpConnection);
			this.Controls.Add(this.grpDownload);
			this.Controls.Add(this.grpSave);
			this.Name = "frmMain";
			this.Text = MSG_TITLE; 
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.grpSave.ResumeLayout(false);
			this.grpSave.PerformLayout();
			this.grpUserId.ResumeLayout(false);
			this.grpUserId.PerformLayout();
			this.grpScannerInfo.ResumeLayout(false);
			this.grpConnection.ResumeLayout(false);
			this.grpDownload.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs the message loop on this STA thread until the form closes. BeginInvoke in
            // MyEventCallback queues work onto this same loop.
            Application.Run(new frmMain());
        }
        /// ///////////////////////////

        //***************************
        //***************************
        #region SDK Code
        //***************************
        //***************************

		private bool ReadBarCodeData()
		{
			// Called from btnActivate_Click right after a connection opens in automatic mode, to
			// fetch the codes the scanner already holds. It returns true only when GetBarCodes
			// returned without throwing.
			bool readBarCodes = false;
			int remainingBarCodes;
			try
			{
				// As in DataEventReceived in auto mode: the stored bar codes are deleted as they
				// are read.
				m_bcsApi.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, new Scanner.BarCodeCallback(MyBarCodeCallback), out remainingBarCodes, Scanner.BC_AUTO_DELETE);
				readBarCodes = true;
			}
			catch (Exception ex)
			{
				lblMessage.Text = "GetBarCodes failed";
				// On failure the SDK's exception message is shown, and false is returned.
				MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			return readBarCodes;		
		} // ReadBarCodeData()

        /// <summary>
        /// Runs on whatever thread the SDK uses to report events, so it must not touch controls
        /// directly; BeginInvoke queues the download onto the UI thread. Only auto mode reacts, and
        /// the SDK is always told 0.
        /// </summary>
        private uint MyEventCallback(IntPtr pvParam, Scanner.EventType eventType, IntPtr pEvent)
        {
            if (radAuto.Checked)
            {
                // BeginInvoke returns at once, so the callback does not wait for the download to
                // finish.
                this.BeginInvoke(new EventHandler(DataEventReceived));
            }
            return 0;
        } // MyEventCallback

        /// <summary>
        /// Has the EventHandler signature only so that BeginInvoke can queue it; both arguments are
        /// ignored.
        /// </summary>
        private void DataEventReceived(object s, System.EventArgs e)
        {
            lblMessage.Text = "Getting Bar Codes";
            // GetBarCodes blocks the UI thread, so the label is repainted now; otherwise the new
            // text would not show until the download had ended.
            lblMessage.Refresh();
            int remainingBarCodes;
            // The delegate must stay alive while GetBarCodes runs, because the SDK calls back into
            // it once for each stored bar code.
            Scanner.BarCodeCallback barCodeCallback = new Scanner.BarCodeCallback(MyBarCodeCallback);
            try
            {
                // MyEventCallback queues this only in auto mode, so this branch runs only if the
                // user switched to manual after the call was queued.
                if (radManual.Checked)
                {
                    // The only difference between the two branches is that auto mode deletes the
                    // bar codes as they are read.
                    m_bcsApi.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, barCodeCallback, out remainingBarCodes, 0);
                }
                else if (radAuto.Checked)
                {
                    m_bcsApi.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, barCodeCallback, out remainingBarCodes, Scanner.BC_AUTO_DELETE);
                }
                lblMessage.Text = "GetBarCodes succeeded";
            }
            catch (Exception ex)
            {
                lblMessage.Text = "GetBarCodes failed";
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// With connectPrompt set, the user is prompted before connecting. Returns true only when
        /// the SDK's OpenConnection returned without throwing.
        /// </summary>
        private bool OpenConnection(bool connectPrompt)
        {

            // Kept in a field so the delegate given to the SDK is not garbage collected while the
            // connection is open.
            eventCallback = new EventCallback(MyEventCallback);
            // This cast is null when nothing is selected. Callers only get here through
            // btnActivate, which is enabled only when a connection is selected.
            Scanner.ConnectionInfo ci = (Scanner.ConnectionInfo) lstConnection.SelectedItem;
            if (connectPrompt)
            {
				// A serial port is not a Bluetooth link: the user is asked to connect the scanner
				// and cannot cancel. Any other class of device gets the discoverable prompt, and
				// Cancel aborts.
				if (ci.classofDevice == Scanner.COD_SERIAL_PORT) {
					MessageBox.Show("Connect scanner", MSG_TITLE,
						MessageBoxButtons.OK,
						MessageBoxIcon.Exclamation);
				} 
                else
                {
					DialogResult res = MessageBox.Show(
						"Put scanner in discoverable mode",
						"Discoverable",
						MessageBoxButtons.OKCancel,
						MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
					if (res != DialogResult.OK)
						return false;
				}
            }
            try
            {
                // Registers eventCallback so that scanner events reach MyEventCallback for as long
                // as the connection is open.
                m_bcsApi.OpenConnection(ci, 0, eventCallback, 0);
                lblMessage.Text = "Scanner connection established";
                return true;
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Scanner connection failed";
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            return false;
        }

        /// <summary>
        /// Recomputes every control's enabled state from the current selection, the connection
        /// state and the download mode. INITIAL also blanks the info labels; READY also refreshes
        /// btnUserId.
        /// </summary>
        private void UpdateControls(frmMain.DISPLAY_STATE displayState)
        {
            // SelectedIndex is -1 when no row is selected.
            bool connSelected = (lstConnection.SelectedIndex >= 0);
            bool connValid = m_bcsApi.IsConnected();

            // While connected, the list and Add are disabled, so the selection that was opened
            // cannot change.
            lstConnection.Enabled = !connValid;
            btnFind.Enabled = !connValid;
            // Remove is offered only for Bluetooth scanners, and only while disconnected.
            btnRemove.Enabled = (!connValid) && (connSelected) && (((Scanner.ConnectionInfo)lstConnection.SelectedItem).classofDevice == Scanner.COD_BLUETOOTH_DOOR);
            // This one button both opens and closes the connection, so it stays enabled while
            // connected as long as a row is selected.
            btnActivate.Enabled = connSelected;
			radAuto.Enabled = true;
			radManual.Enabled = true;
			// The same rule is applied in editFilename_TextChanged, so typing a name or adding
			// rows keeps Save in step.
			btnSave.Enabled = (editFilename.Text.Length > 0) && (lstOutput.Items.Count > 0);
            // Download, Clear and Count are manual-mode actions; in auto mode bar codes arrive
            // through MyEventCallback.
            btnDownload.Enabled = connValid && radManual.Checked;
			btnClear.Enabled = connValid && radManual.Checked;
            btnGetCount.Enabled = connValid && radManual.Checked;
            btnInitScanner.Enabled = connValid;
			grpScannerInfo.Enabled = connValid;
			grpDownload.Enabled = connValid;
			grpUserId.Enabled = connValid;

			switch(displayState) {
				case frmMain.DISPLAY_STATE.INITIAL:
					lblDeviceIdVal.Text = "";
					lblFw.Text = "";
					lblHw.Text = "";
					lblSdk.Text = "";
					break;
				case frmMain.DISPLAY_STATE.READY:
					// INITIAL leaves btnUserId alone; grpUserId is disabled whenever there is no
					// connection anyway.
					btnUserId.Enabled = (editUserId.Text.Length > 0);
					break;
			}			
			btnActivate.Text = connValid ? "Deactivate" : "Activate";
		} // UpdateControls

        /// <summary>
        /// Returns the bar code, then optional ",date" and ",time" fields in that order. For
        /// example "12345,03/07/24,14:05:09". With a null or empty time stamp only the bar code is
        /// returned.
        /// </summary>
        private StringBuilder FormatOutputLine(String aBarcode, String timeString)
        {
            // Returns the builder itself; every caller turns it into a string with ToString.
            StringBuilder sb = new StringBuilder();
			sb.Append(aBarcode);
 
			if (!String.IsNullOrEmpty(timeString))
			{
				// DateTime.Parse uses the current culture, so a time stamp that does not fit it
				// throws. That exception reaches the try block around GetBarCodes and shows up as
				// "GetBarCodes failed".
				DateTime time = DateTime.Parse(timeString);

				// The strings to match must equal the cboDate items added in frmMain_Load.
				// "--none--" or any text the user types matches no case, so no date field is
				// added.
				switch (cboDate.Text)
				{
					case "mm/dd/yy":
						sb.Append(",");
						// In .NET format strings "MM" is month and "mm" is minutes, which is why
						// the display text "mm/dd/yy" maps to MM here. For example, 2024-03-07
						// 14:05:09 gives ",03/07/24".
						sb.Append(String.Format("{0:MM/dd/yy}",time));
						break;
					case "mm/dd/yyyy":
						sb.Append(",");
						sb.Append(String.Format("{0:MM/dd/yyyy}", time));
						break;
					case "dd/mm/yy":
						sb.Append(",");
						sb.Append(String.Format("{0:dd/MM/yy}", time));
						break;
					case "dd/mm/yyyy":
						sb.Append(",");
						sb.Append(String.Format("{0:dd/MM/yyyy}", time));
						break;
				}

				// Again the cases mirror the cboTime items. The hours are written on the 24-hour
				// clock, so 14:05:09 is written as ",14:05:09".
				switch (cboTime.Text)
				{
					case "hh:mm":
						sb.Append(",");
						sb.Append(String.Format("{0:HH:mm}", time));
						break;
					case "hh:mm:ss":
						sb.Append(",");
						sb.Append(String.Format("{0:HH:mm:ss}", time));
						break;
				}
			}

            return sb;

        } // FormatOutputLine(....)
       
        /// <summary>
        /// displayState is only passed through to the UpdateControls call at the end.
        /// discoverDevicesDialog is true only from btnFind_Click.
        /// </summary>
        private void RefreshConnectionList(frmMain.DISPLAY_STATE displayState, bool discoverDevicesDialog)
		{
			try {
				// ENUM_SELECT is added only when btnFind asks for the device discovery dialog.
				uint flag = Scanner.ENUM_SERIAL | Scanner.ENUM_BLUETOOTH | Scanner.ENUM_APPEND_BDA | Scanner.ENUM_FRIENDLYNAME;
				if (discoverDevicesDialog)
					flag |= Scanner.ENUM_SELECT;

				// The list is cleared before enumerating because MyConnectionCallback appends one
				// entry per connection the SDK reports.
				lstConnection.Items.Clear();
				Scanner.ConnectionCallback callback = new Scanner.ConnectionCallback(
					MyConnectionCallback);
				// The Count check below expects the callback entries to be in the list by the time
				// this returns.
				m_bcsApi.EnumConnections(this.Handle, callback, flag);
				if (lstConnection.Items.Count > 0)
				{
					// Selecting the first entry raises SelectedIndexChanged, which calls
					// UpdateControls before the final call below.
					lstConnection.SetSelected(0, true);
					lblMessage.Text = "Select connection and press \"Activate\"";
				} 
				else 
				{
					lblMessage.Text = "No connections found";
				}
			} 
			catch (Exception ex) 
			{
				// Enumeration errors go to the status label only, with no message box.
				lblMessage.Text = ex.Message;
			}
			// Runs even after a failed enumeration, so the buttons always reflect the current list
			// and connection state.
			this.UpdateControls(displayState);
		}

		#endregion

		//***************************
		//***************************
		#region Event Handlers
		//***************************
		//***************************

        private void btnRemove_Click(object sender, System.EventArgs e)
        {
			try {
				// btnRemove is enabled only when a Bluetooth row is selected, so SelectedItem is a
				// ConnectionInfo here.
				m_bcsApi.RemoveConnection((Scanner.ConnectionInfo)lstConnection.SelectedItem);
				// The list is rebuilt so the removed entry disappears. READY keeps whatever the
				// info labels currently show.
				RefreshConnectionList(frmMain.DISPLAY_STATE.READY, false);
			}
			catch(Exception ex) 
			{
				lblMessage.Text = ex.Message;
			}
        } // btnRemove_Click

		private void frmMain_Load(object sender, System.EventArgs e)
        {
			// The item texts must match the case labels in FormatOutputLine character for
			// character; "--none--" leaves the field out.
			cboDate.Items.Clear();
			cboDate.Items.Add("mm/dd/yy");
			cboDate.Items.Add("mm/dd/yyyy");
			cboDate.Items.Add("dd/mm/yy");
			cboDate.Items.Add("dd/mm/yyyy");
			cboDate.Items.Add("--none--");
			// The defaults are mm/dd/yy and hh:mm:ss, so a line looks like
			// "12345,03/07/24,14:05:09".
			cboDate.SelectedIndex = 0;

			cboTime.Items.Clear();
			cboTime.Items.Add("hh:mm:ss");
			cboTime.Items.Add("hh:mm");
			cboTime.Items.Add("--none--");
			cboTime.SelectedIndex = 0;

			// Removes the designer placeholder text, so btnSave stays disabled until a file name
			// is typed.
			editFilename.Clear();
			// This overrides the designer MaxLength of 8.
			editUserId.MaxLength = 16;
			editUserId.Clear();
			mDownload = DOWNLOAD.MANUAL;
			// Setting Checked fires the CheckedChanged handlers, and so UpdateControls, before the
			// connection list is built.
			radAuto.Checked = (mDownload == DOWNLOAD.AUTOMATIC);
			radManual.Checked = (mDownload == DOWNLOAD.MANUAL);
			
			lblSdk.Text = "";
			// INITIAL blanks the info labels, which still hold their designer placeholder text.
			RefreshConnectionList(frmMain.DISPLAY_STATE.INITIAL, false);
		}// frmMain_Load

        private void btnActivate_Click(object sender, System.EventArgs e)
        {
			// The same button closes an open connection and opens a closed one, chosen by the live
			// connection state.
			if (m_bcsApi.IsConnected())
			{
				try 
				{
					m_bcsApi.CloseConnection();
					lblMessage.Text = "Scanner connection closed";
					// INITIAL blanks the info labels because they describe the scanner that was
					// just disconnected.
					UpdateControls(frmMain.DISPLAY_STATE.INITIAL);
				}
				catch(Exception ex) 
				{
					MessageBox.Show(ex.Message,
						MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			else 
			{
				lblMessage.Text = "Activating connection...";
				// The return value is not used; the result is judged by IsConnected below instead.
				this.OpenConnection(true);
				if (m_bcsApi.IsConnected()) 
				{
					UpdateControls(frmMain.DISPLAY_STATE.READY);
					if (radAuto.Checked)
						ReadBarCodeData();
				} 
				else 
				{
					lblMessage.Text = "Connection did not open!";
				}
			}
        } // btnActivate_Click


        /// <summary>
        /// Called by the SDK once per bar code during GetBarCodes. It appends one formatted line to
        /// lstOutput, enables btnSave if a file name is set, and returns 0; the other arguments
        /// are ignored.
        /// </summary>
        private uint MyBarCodeCallback(
            IntPtr pvParam,
            String symbology,
            String timeStamp,
            String timeType,
            String barCode,
            int cchBarCode,
            int downloadInfo)
        {
			// Every code read in a GetBarCodes call is appended. Nothing removes duplicates, so
			// codes fetched in manual mode appear again on the next download.
			lstOutput.Items.Add(FormatOutputLine(barCode, timeStamp).ToString());
			// Unlike UpdateControls, this does not check the list count, because a line has just
			// been added.
			btnSave.Enabled = (editFilename.Text.Length > 0);
            return 0;
        }

        /// <summary>
        /// The button is enabled only in manual mode, so in practice the first branch runs, and the
        /// codes stay on the scanner after reading.
        /// </summary>
        private void btnDownload_Click(object sender, System.EventArgs e)
        {
            int remainingBarCodes;
            Scanner.BarCodeCallback callback = new Scanner.BarCodeCallback(MyBarCodeCallback);
            try
            {
                if (radManual.Checked) 
				{
                    m_bcsApi.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, callback, out remainingBarCodes, 0);
                }
                else if (radAuto.Checked)
                {
					m_bcsApi.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, callback, out remainingBarCodes, Scanner.BC_AUTO_DELETE);
                }
                lblMessage.Text = "GetBarCodes succeeded";
            }
            catch (Exception ex)
            {
                lblMessage.Text = "GetBarCodes failed";
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        } // btnDownload_Click()

        private void btnClearList_Click(object sender, System.EventArgs e)
        {
			// Only the on-screen list is cleared; the codes in the scanner's memory are removed by
			// btnClear_Click.
			lstOutput.Items.Clear();
			btnSave.Enabled = false;
			lblMessage.Text = "List cleared";
		} // btnClearList_Click

		private void btnClear_Click(object sender, System.EventArgs e)
		{
			try
			{
				// After the memory is cleared, the scanner clock is set to the PC's current time.
				m_bcsApi.Command("ClearBarCodes", null, 0);
				// Runs only if ClearBarCodes did not throw, because an exception skips straight to
				// the catch block.
				m_bcsApi.SetProp("Time", System.DateTime.Now);
				lblMessage.Text = "Bar codes cleared!";
			}
			catch (Exception ex)
			{
				lblMessage.Text = "Error clearing bar codes!";
				MessageBox.Show(ex.Message,
					MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}// btnClear_Click

        private void btnGetInfo_Click(object sender, System.EventArgs e)
        {
            // Shows the wait cursor while the property reads block. The reset below runs after the
            // catch as well.
            Cursor.Current = Cursors.WaitCursor;
            lblDeviceIdVal.Text = "???";
            lblFw.Text = "???";
            lblHw.Text = "???";
            lblSdk.Text = "???";
            // Clearing the box raises editUserId_TextChanged, which disables btnUserId until a
            // user ID is read back.
            editUserId.Clear();
            try
            {
                // The labels show "???" until each read succeeds, so after a failure the labels
                // not yet filled keep "???".
                lblDeviceIdVal.Text = m_bcsApi.GetProp("SystemSN").ToString();
                lblFw.Text = m_bcsApi.GetProp("SwVersion").ToString();
				lblHw.Text = m_bcsApi.GetProp("HwVersion").ToString();
				// The SDK version comes from the library object, not from the device, so it cannot
				// fail the way the GetProp reads can.
				lblSdk.Text = m_bcsApi.BCS_SDK_VERSION;
                editUserId.Text = m_bcsApi.GetProp("UserId").ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            Cursor.Current = Cursors.Default;
        }

        private void btnGetCount_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The count reported by the scanner is joined to the text, for example "7 Barcodes
                // in the scanner".
                lblMessage.Text = m_bcsApi.GetBarCodeCount() + " Barcodes in the scanner";
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Get barcode count failed";
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void btnSave_Click(object sender, System.EventArgs e)
        {
            System.IO.StreamWriter ifsStream;
			try 
			{
				if (lstOutput.Items.Count > 0) 
				{
					// Opens in append mode, so each save adds to the file. The two blank lines
					// written after the list separate one save from the next.
					ifsStream = new System.IO.StreamWriter(editFilename.Text, true, System.Text.Encoding.ASCII);
					for(int idx=0; idx<lstOutput.Items.Count; ++idx)
					{
						// Each item is selected in turn before it is written, so the list scrolls
						// as it saves.
						lstOutput.SelectedIndex = idx;
						ifsStream.WriteLine(lstOutput.SelectedItem);
					}
				    ifsStream.WriteLine();
					ifsStream.WriteLine();
					// Close flushes the buffered lines to disk, so the file is complete only after
					// this call.
					ifsStream.Close();

					lblMessage.Text = "List data saved to file";
					// The list is cleared only after a successful write. If an exception occurs,
					// the items stay for a retry.
					lstOutput.Items.Clear();
				}
			} 
			catch(Exception ex) 
			{
				// ToString includes the exception type and stack trace, not just the message.
				MessageBox.Show("File Error: " + ex.ToString(),
					MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		} // btnSave_Click

        private void editFilename_TextChanged(object sender, System.EventArgs e)
        {
            btnSave.Enabled = (editFilename.Text.Length > 0) && (lstOutput.Items.Count > 0);
        }

        private uint MyConnectionCallback(IntPtr param, ref Scanner.ConnectionInfo connectionInfo)
        {
            // Rows are shown by the item's ToString. The same objects are later cast back to
            // Scanner.ConnectionInfo in OpenConnection, UpdateControls and btnRemove_Click.
            lstConnection.Items.Add(connectionInfo);
            return 0;
        }  // MyConnectionCallback

		private void btnFind_Click(object sender, System.EventArgs e)
		{
			lblMessage.Text = "Searching for Bluetooth scanners";
			// Passing true adds ENUM_SELECT to the enumeration flags. READY leaves the info labels
			// as they are.
			RefreshConnectionList(frmMain.DISPLAY_STATE.READY, true);
		} // btnFind_Click

		private void btnUserId_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Sends the text as typed, up to the 16 characters allowed since frmMain_Load.
                m_bcsApi.SetProp("UserId", editUserId.Text);
                lblMessage.Text = "User ID set";
            }
            catch (Exception ex)
            {
                lblMessage.Text = "User ID not set";
                MessageBox.Show(ex.Message,
                    MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void editUserId_TextChanged(object sender, System.EventArgs e)
        {
            // Keeps Set disabled while the box is empty, including right after btnGetInfo_Click
            // clears it.
            btnUserId.Enabled = (editUserId.Text.Length > 0);
        }

        private void btnInitialize_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The button is already disabled while disconnected; this check stops the call if
                // the state changes anyway.
                if (!m_bcsApi.IsConnected())
                {
                    MessageBox.Show("Must open a connection to the scanner!", 
                        MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
				// Factory restore runs first, so the two properties set after it are not reset by
				// it.
				m_bcsApi.Command("RestoreFactorySettings", null, 0);
				m_bcsApi.SetProp("BCDataAck", true);
                // Auto-download on the scanner follows the radio choice made at the time of
                // initialization.
                m_bcsApi.SetProp("Autodownload", radAuto.Checked);
                lblMessage.Text = "Scanner configured";
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Error configuring scanner!";
                MessageBox.Show(ex.Message, MSG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Selecting a row enables Activate, and Remove for Bluetooth rows.
        /// </summary>
        private void lstConnection_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.UpdateControls(frmMain.DISPLAY_STATE.READY);
        }

        /// <summary>
        /// Switching modes raises CheckedChanged on both radio buttons, so UpdateControls runs
        /// twice. Both calls give the same result.
        /// </summary>
        private void radManual_CheckedChanged(object sender, System.EventArgs e)
        {
            this.UpdateControls(frmMain.DISPLAY_STATE.READY);
        }

        private void radAuto_CheckedChanged(object sender, System.EventArgs e)
        {
            // This refreshes the manual-only buttons Download, Clear and Count for the new mode.
            this.UpdateControls(frmMain.DISPLAY_STATE.READY);
        }

		#endregion

    }
}
