/*
 * Hosts an AxBcsConn ActiveX control in a Windows Forms window so a user can add, remove or
 * inspect a Bluetooth device, open or close the connection, and read or write named device
 * properties. The Activate/Deactivate button's caption is the only record of connection state:
 * opening enables Configure, Get and Set, and closing turns them off again. Scanned barcodes
 * arrive through the control's BarCode event and are written into OutputWindow. Each button
 * handler catches any exception and shows its message in a box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DrareNia.CS_NET.Properties;

namespace BcsActiveX.CS_NET
{
	public class BcsActiveX : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.Button ButtonAdd;
		public System.Windows.Forms.Button ButtonStart;
		public System.Windows.Forms.Button ButtonRemove;
		public System.Windows.Forms.Button ButtonProperties;
		public System.Windows.Forms.TextBox OutputWindow;
		public System.Windows.Forms.Label lblProperty;
		public System.Windows.Forms.ComboBox cbPropName;
		public System.Windows.Forms.Button CommandGetProp;
		public System.Windows.Forms.TextBox edPropValue;
		public System.Windows.Forms.Button CommandSetProp;
		/// <summary>
		/// The ActiveX connection that every handler calls; its saved OcxState is loaded from the
		/// form's resources in InitializeComponent.
		/// </summary>
		private AxBcsCtlLib.AxBcsConn BcsConn1;
		public System.Windows.Forms.Button ButtonConfigure;

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, not on finalization, and
		/// then lets the base form release itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// BeginInit and EndInit bracket the ActiveX setup so that its properties, including
		/// OcxState, are in place before it initialises. Get, Set and Configure start disabled
		/// until a connection opens. cbPropName only suggests names, so any typed text reaches
		/// GetProp or SetProp as it is.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BcsActiveX));
			this.ButtonAdd = new System.Windows.Forms.Button();
			this.ButtonStart = new System.Windows.Forms.Button();
			this.ButtonRemove = new System.Windows.Forms.Button();
			this.ButtonProperties = new System.Windows.Forms.Button();
			this.OutputWindow = new System.Windows.Forms.TextBox();
			this.lblProperty = new System.Windows.Forms.Label();
			this.cbPropName = new System.Windows.Forms.ComboBox();
			this.CommandGetProp = new System.Windows.Forms.Button();
			this.edPropValue = new System.Windows.Forms.TextBox();
			this.CommandSetProp = new System.Windows.Forms.Button();
			this.BcsConn1 = new AxBcsCtlLib.AxBcsConn();
			this.ButtonConfigure = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.BcsConn1)).BeginInit();
			this.SuspendLayout();
			// 
			// ButtonAdd
			// 
			this.ButtonAdd.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonAdd.Cursor = System.Windows.Forms.Cursors.Default;
			this.ButtonAdd.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ButtonAdd.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonAdd.Location = new System.Drawing.Point(336, 24);
			this.ButtonAdd.Name = "ButtonAdd";
			this.ButtonAdd.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ButtonAdd.Size = new System.Drawing.Size(153, 33);
			this.ButtonAdd.TabIndex = 1;
			this.ButtonAdd.Text = "Add Bluetooth Device";
			this.ButtonAdd.UseVisualStyleBackColor = false;
			this.ButtonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
			// 
			// ButtonStart
			// 
			this.ButtonStart.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonStart.Cursor = System.Windows.Forms.Cursors.Default;
			this.ButtonStart.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ButtonStart.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonStart.Location = new System.Drawing.Point(336, 63);
			this.ButtonStart.Name = "ButtonStart";
			this.ButtonStart.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ButtonStart.Size = new System.Drawing.Size(153, 33);
			this.ButtonStart.TabIndex = 3;
			this.ButtonStart.Text = "Activate";
			this.ButtonStart.UseVisualStyleBackColor = false;
			this.ButtonStart.Click += new System.EventHandler(this.ButtonStart_Click);
			// 
			// ButtonRemove
			// 
			this.ButtonRemove.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonRemove.Cursor = System.Windows.Forms.Cursors.Default;
			this.ButtonRemove.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ButtonRemove.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonRemove.Location = new System.Drawing.Point(336, 102);
			this.ButtonRemove.Name = "ButtonRemove";
			this.ButtonRemove.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ButtonRemove.Size = new System.Drawing.Size(153, 33);
			this.ButtonRemove.TabIndex = 4;
			this.ButtonRemove.Text = "Remove Bluetooth Device";
			this.ButtonRemove.UseVisualStyleBackColor = false;
			this.ButtonRemove.Click += new System.EventHandler(this.ButtonRemove_Click);
			// 
			// ButtonProperties
			// 
			this.ButtonProperties.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonProperties.Cursor = System.Windows.Forms.Cursors.Default;
			this.ButtonProperties.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ButtonProperties.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonProperties.Location = new System.Drawing.Point(336, 141);
			this.ButtonProperties.Name = "ButtonProperties";
			this.ButtonProperties.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ButtonProperties.Size = new System.Drawing.Size(153, 33);
			this.ButtonProperties.TabIndex = 5;
			this.ButtonProperties.Text = "Show Properties";
			this.ButtonProperties.UseVisualStyleBackColor = false;
			this.ButtonProperties.Click += new System.EventHandler(this.ButtonProperties_Click);
			// 
			// OutputWindow
			// 
			this.OutputWindow.AcceptsReturn = true;
			this.OutputWindow.BackColor = System.Drawing.SystemColors.Window;
			this.OutputWindow.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.OutputWindow.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.OutputWindow.ForeColor = System.Drawing.SystemColors.WindowText;
			this.OutputWindow.Location = new System.Drawing.Point(24, 224);
			this.OutputWindow.MaxLength = 0;
			this.OutputWindow.Multiline = true;
			this.OutputWindow.Name = "OutputWindow";
			this.OutputWindow.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.OutputWindow.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.OutputWindow.Size = new System.Drawing.Size(465, 345);
			this.OutputWindow.TabIndex = 6;
			this.OutputWindow.WordWrap = false;
			// 
			// lblProperty
			// 
			this.lblProperty.BackColor = System.Drawing.Color.White;
			this.lblProperty.Cursor = System.Windows.Forms.Cursors.Default;
			this.lblProperty.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProperty.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblProperty.Location = new System.Drawing.Point(24, 594);
			this.lblProperty.Name = "lblProperty";
			this.lblProperty.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblProperty.Size = new System.Drawing.Size(49, 19);
			this.lblProperty.TabIndex = 7;
			this.lblProperty.Text = "Property:";
			// 
			// cbPropName
			// 
			this.cbPropName.BackColor = System.Drawing.SystemColors.Window;
			this.cbPropName.Cursor = System.Windows.Forms.Cursors.Default;
			this.cbPropName.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.cbPropName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cbPropName.Items.AddRange(new object[] {
				"AutoDownload",
            "BattAdcEndOfLife",
            "BattAdcFull",
            "BattAdcLow",
            "BattAdcMeasurement",
            "BaudRate",
            "BcCount",
            "BcDataAck",
            "BcLimit",
            "BtConnectTimer",
            "BtDiscoverTimer",
            "BtModule",
            "BtName",
            "BtPartner",
            "BtPIN",
            "BtRetryTimer",
            "CalibrationControl",
            "CodabarMaxLen",
            "CodabarMinLen",
            "CombineSupps",
            "ConfigTestIniRev",
            "ConfigTestSWRev",
            "DecodeC128",
            "DecodeC39",
            "DecodeCodabar",
            "DecodeEAN8",
            "DecodeGS1_128",
            "DecodeITF",
            "DecodeRSS14",
            "DecodeRSSL",
            "DecodeRSSS",
            "DecodeSupps",
            "DecodeUPCA_EAN128",
            "DecodeUPCA_EAN13",
            "DecodeUPCE",
            "DownloadDelay",
            "ExpandUPCAToEAN13",
            "ExpandUPCEANTo14",
            "ExpandUPCEToUPCA",
            "ForceSerializationOverBT",
            "FuncTestIniRev",
            "FuncTestSWRev",
            "HwVersion",
            "I2of5MaxLen",
            "I2of5MinLen",
            "LaserPower",
            "LaserPwmFilterDelay",
            "LED",
            "LifetimeBatteryEvents",
            "LifetimeBluetoothConnects",
            "LifetimeBluetoothDetects",
            "LifetimeButtonCount",
            "LifetiMememsCycles",
            "LifetimePowerOns",
            "LifetimeScanCount",
            "LifetimeTetherRequests",
            "MemsDacInitZeroRef",
            "MemsDacZeroRef",
            "MemsDriveAmpDelay",
            "MemsDriveAmpl",
            "MemsDriveFreq",
            "MemsResonantFreq",
            "MemsScanAngle",
            "PcaSN",
            "PcaTestIniRev",
            "PcaTestSWRev",
            "PerfData",
            "Prefix",
            "PrefixStr",
            "RequireSupps",
            "ScanEngSN",
            "SeqNum",
            "StripC39CheckSum",
            "StripITFChecksum",
            "StripUPCCheckSum",
            "Suffix",
            "SuffixStr",
            "SwVersion",
            "SymIdC128",
            "SymIdC39",
            "SymIdCodabar",
            "SymIdDig2Supp",
            "SymIdDig5Supp",
            "SymIdEAN13",
            "SymIdEAN8",
            "SymIdGS1_128",
            "SymIdITF",
            "SymIdRSS14",
            "SymIdRSSL",
            "SymIdRSSS",
            "SymIdType",
            "SymIdUPCA",
            "SymIdUPCE",
            "SystemSN",
            "SysTestIniRev",
            "SysTestSWRev",
            "Time",
            "TimeStamp",
            "UserID",
            "VendorID",
            "VerifyC39CheckSum",
            "VerifyITFCheckSum"
			});
			this.cbPropName.Location = new System.Drawing.Point(72, 592);
			this.cbPropName.Name = "cbPropName";
			this.cbPropName.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.cbPropName.Size = new System.Drawing.Size(145, 22);
			this.cbPropName.TabIndex = 8;
			this.cbPropName.Text = "TimeStamp";
			// 
			// CommandGetProp
			// 
			this.CommandGetProp.BackColor = System.Drawing.SystemColors.Control;
			this.CommandGetProp.Cursor = System.Windows.Forms.Cursors.Default;
			this.CommandGetProp.Enabled = false;
			this.CommandGetProp.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CommandGetProp.ForeColor = System.Drawing.SystemColors.ControlText;
			this.CommandGetProp.Location = new System.Drawing.Point(224, 592);
			this.CommandGetProp.Name = "CommandGetProp";
			this.CommandGetProp.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.CommandGetProp.Size = new System.Drawing.Size(49, 19);
			this.CommandGetProp.TabIndex = 9;
			this.CommandGetProp.Text = "Get";
			this.CommandGetProp.UseVisualStyleBackColor = false;
			this.CommandGetProp.Click += new System.EventHandler(this.CommandGetProp_Click);
			// 
			// edPropValue
			// 
			this.edPropValue.AcceptsReturn = true;
			this.edPropValue.BackColor = System.Drawing.SystemColors.Window;
			this.edPropValue.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.edPropValue.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.edPropValue.ForeColor = System.Drawing.SystemColors.WindowText;
			this.edPropValue.Location = new System.Drawing.Point(280, 592);
			this.edPropValue.MaxLength = 0;
			this.edPropValue.Name = "edPropValue";
			this.edPropValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.edPropValue.Size = new System.Drawing.Size(153, 20);
			this.edPropValue.TabIndex = 10;
			// 
			// CommandSetProp
			// 
			this.CommandSetProp.BackColor = System.Drawing.SystemColors.Control;
			this.CommandSetProp.Cursor = System.Windows.Forms.Cursors.Default;
			this.CommandSetProp.Enabled = false;
			this.CommandSetProp.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.CommandSetProp.ForeColor = System.Drawing.SystemColors.ControlText;
			this.CommandSetProp.Location = new System.Drawing.Point(440, 592);
			this.CommandSetProp.Name = "CommandSetProp";
			this.CommandSetProp.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.CommandSetProp.Size = new System.Drawing.Size(49, 19);
			this.CommandSetProp.TabIndex = 11;
			this.CommandSetProp.Text = "Set";
			this.CommandSetProp.UseVisualStyleBackColor = false;
			this.CommandSetProp.Click += new System.EventHandler(this.CommandSetProp_Click);
			// 
			// BcsConn1
			// 
			this.BcsConn1.Location = new System.Drawing.Point(24, 24);
			this.BcsConn1.Name = "BcsConn1";
			this.BcsConn1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("BcsConn1.OcxState")));
			this.BcsConn1.Size = new System.Drawing.Size(289, 177);
			this.BcsConn1.TabIndex = 12;
			this.BcsConn1.BarCode += new AxBcsCtlLib._IBcsConnEvents_BarCodeEventHandler(this.BcsConn1_BarCode);
			// 
			// ButtonConfigure
			// 
			this.ButtonConfigure.BackColor = System.Drawing.SystemColors.Control;
			this.ButtonConfigure.Cursor = System.Windows.Forms.Cursors.Default;
			this.ButtonConfigure.Enabled = false;
			this.ButtonConfigure.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ButtonConfigure.ForeColor = System.Drawing.SystemColors.ControlText;
			this.ButtonConfigure.Location = new System.Drawing.Point(336, 180);
			this.ButtonConfigure.Name = "ButtonConfigure";
			this.ButtonConfigure.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ButtonConfigure.Size = new System.Drawing.Size(153, 33);
			this.ButtonConfigure.TabIndex = 13;
			this.ButtonConfigure.Text = "Configure Scanner";
			this.ButtonConfigure.UseVisualStyleBackColor = false;
			this.ButtonConfigure.Click += new System.EventHandler(this.ButtonConfigure_Click);
			// 
			// BcsActiveX
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size(516, 629);
			this.Controls.Add(this.ButtonConfigure);
			this.Controls.Add(this.BcsConn1);
			this.Controls.Add(this.CommandSetProp);
			this.Controls.Add(this.edPropValue);
			this.Controls.Add(this.CommandGetProp);
			this.Controls.Add(this.cbPropName);
			this.Controls.Add(this.lblProperty);
			this.Controls.Add(this.OutputWindow);
			this.Controls.Add(this.ButtonProperties);
			this.Controls.Add(this.ButtonRemove);
			this.Controls.Add(this.ButtonStart);
			this.Controls.Add(this.ButtonAdd);
			this.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(4, 30);
			this.Name = "BcsActiveX";
			this.Text = "BcsActiveX Demo (C#.NET)";
			((System.ComponentModel.ISupportInitialize)(this.BcsConn1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		
		public BcsActiveX()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

		}
		private void ButtonAdd_Click(object sender, System.EventArgs e)
		{
			// Bluetooth Device "Add" user interface:

            try
            {
                // Show the Add Bluetooth Device dialog:
                BcsConn1.AddBluetoothDevice();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
		}

		private void BcsConn1_BarCode(object sender, AxBcsCtlLib._IBcsConnEvents_BarCodeEvent eventArgs)
		{
            // SelectedText inserts at the caret and replaces any selection, so lines append only
            // while the caret stays at the end. For example, barCode "12345" with symbology 3
            // gives "12345\t(si: 3, ts: …, tt: …)" followed by a line break.
            OutputWindow.SelectedText = eventArgs.barCode + "\t(si: " + eventArgs.symbology + ", ts: " + eventArgs.timeStamp + ", tt: " + eventArgs.timeType + ")\r\n";
		}
		private void ButtonRemove_Click(object sender, System.EventArgs e)
		{
			// Bluetooth Device "Remove" user interface:

            try
            {
                // Show the Remove Bluetooth Device dialog:
                BcsConn1.RemoveBluetoothDevice();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
		}
		private void ButtonStart_Click(object sender, System.EventArgs e)
		{
			// Connect / disconnect to/from the Bluetooth Device:
            try
            {
                // The caption decides between opening and closing, so any change to the caption
                // text must also change this test.
                if (ButtonStart.Text == "Activate")
                {
                    // If Open throws, the remaining steps are skipped and the form stays in its
                    // closed state with the caption "Activate".
                    BcsConn1.Open(0);
                    BcsConn1.Enabled = false;
                    ButtonStart.Text = "Deactivate";
                    ButtonConfigure.Enabled = true;
                    CommandGetProp.Enabled = true;
                    CommandSetProp.Enabled = true;

                    // Call the GetBarCodes method to get barcodes from the Bluetooth Device:
                    BcsConn1.GetBarCodes();
                }
                else
                {
                    // If Close throws, the caption and button states keep showing the connection
                    // as open.
                    BcsConn1.Close();
                    BcsConn1.Enabled = true;
                    ButtonStart.Text = "Activate";
                    ButtonConfigure.Enabled = false;
                    CommandGetProp.Enabled = false;
                    CommandSetProp.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
		}
		private void ButtonProperties_Click(object sender, System.EventArgs e)
		{
			// Bluetooth Device "Properties" user interface:

            try
            {
                // Show the Bluetooth Device Properties dialog:
                BcsConn1.ShowDeviceProperties();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
		}

		private void CommandGetProp_Click(object sender, System.EventArgs e)
		{
			// Get a Property from the Bluetooth Device:
			try
			{
				// GetProp returns an object that is shown through ToString. Any failure clears the
				// value box so an older value does not remain on screen.
				edPropValue.Text = BcsConn1.GetProp(cbPropName.Text).ToString();
			}
			catch (Exception ex)
			{
				edPropValue.Text = "";
				MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		private void CommandSetProp_Click(object sender, System.EventArgs e)
		{
			// Set a Property on the Bluetooth Device:
			try
			{
				// The value always goes to the device as the raw text from the box, whatever type
				// the property has.
				BcsConn1.SetProp(cbPropName.Text, edPropValue.Text);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Bcs Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}


        private void ButtonConfigure_Click(object sender, EventArgs e)
        {
            // The factory reset runs first so that the three SetProp calls are not undone by it. A
            // throw part-way leaves the earlier steps applied and skips the later ones.
            try
            {
                // Reset the device features to the factory default settings:
                BcsConn1.Command("RestoreFactorySettings", null);
                // configure the device to Auto download bar codes to the computer after scanning
                BcsConn1.SetProp("AutoDownload", true);
                // configure the device to send and require an "ACK" on each bar code sent:
                BcsConn1.SetProp("BcDataAck", true);
               
                // configure the device to use the computer's clock when scanning
                BcsConn1.SetProp("Time", DateTime.Now);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Configure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            // This line is reached only when all four device calls succeed.
            MessageBox.Show("Scanner Configured!", "Configure", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            
        }

	}
}
