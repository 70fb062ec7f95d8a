/*
 * Gives the BarCode.C# window (frmMain) a temporary folder of scanner files and clicks it as a
 * user would. The scanner SDK finds this folder through the BCS_SCANNERS environment variable.
 * Scanners owns the folder: each file holds key=value properties followed by tab-separated stored
 * codes. Scan appends to a file, and Codes reads the stored codes back out. Window adds the form,
 * looks up its controls by name and answers the message boxes it shows. RalreVioTests then checks
 * each button's effect on the list, the status label and the files.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Fenmezo.BarCodeScanner;
using RalreVio;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A folder of stand-in scanners (see stubs/Bcs), which the SDK's stand-in finds through
	/// BCS_SCANNERS.
	/// </summary>
	public class Scanners : IDisposable
	{
		/// <summary>
		/// Property lines use key=value; each stored code is one line of symbology, time stamp,
		/// time type and code, separated by tabs.
		/// </summary>
		public const string Serial = "Port=COM3\nSystemSN=CS0703001\nSwVersion=2.1.4\nHwVersion=B2\nUserId=COUNTER1\n"
			+ "AutoDownload=false\nBcDataAck=false\nBaudRate=9600\n"
			+ "EAN13\t2024-03-07 14:05:09\tL\t4006381333931\nC39\t2024-03-08 09:12:45\tL\tPART-0042\n";
		/// <summary>
		/// This scanner has an Address and no Port, and the tests show such scanners are listed
		/// only after btnFind, with the address in parentheses.
		/// </summary>
		public const string Bluetooth = "Address=00A0961F2B3C\nSystemSN=PS0915007\nSwVersion=3.0.1\nHwVersion=C1\n"
			+ "UserId=POCKET7\nAutoDownload=false\nBcDataAck=false\nBaudRate=115200\n"
			+ "EAN8\t2024-09-15 17:45:02\tL\t96385074\n";

		/// <summary>
		/// A new GUID per instance gives each test its own folder, so files written by one test
		/// never show up in another.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "scanners-" + Guid.NewGuid().ToString("N"));

		public Scanners(params string[] nameThenText)
		{
			Directory.CreateDirectory(Folder);
			// Arguments come in name/text pairs, so each even index names a file and the odd index
			// after it holds that file's text.
			for (int i = 0; i < nameThenText.Length; i += 2)
				File.WriteAllText(Path.Combine(Folder, nameThenText[i]), nameThenText[i + 1]);
			// The variable is process-wide, so it always names the folder of the most recently
			// constructed Scanners.
			Environment.SetEnvironmentVariable("BCS_SCANNERS", Folder);
		}

		public void Scan(string name, string line)
		{
			File.AppendAllText(Path.Combine(Folder, name), line + "\n");
		}

		public string[] Codes(string name)
		{
			// Only stored-code lines contain a tab; property lines never do, so this returns just
			// the codes still held in the scanner.
			return File.ReadAllLines(Path.Combine(Folder, name)).Where(l => l.Contains("\t")).ToArray();
		}

		public virtual void Dispose()
		{
			// The delete is recursive, so it removes every scanner file together with the folder.
			Directory.Delete(Folder, true);
		}
	}

	/// <summary>
	/// The "BarCode.C#" window on a folder of stand-in scanners, clicked as a person would.
	/// </summary>
	public class Window : Scanners
	{
		/// <summary>
		/// Field initializers run before the base constructor, so the form is built before the
		/// folder and BCS_SCANNERS exist; Show in the constructor body runs afterwards and raises
		/// Load.
		/// </summary>
		public readonly frmMain Form = new frmMain();

		public Window(params string[] nameThenText) : base(nameThenText)
		{
			Form.Show();
			// DoEvents lets the messages queued by Show, including Load's work, finish before the
			// caller inspects any control.
			Application.DoEvents();
		}

		public T Get<T>(string name) where T : Control
		{
			// The recursive Find also searches nested containers; indexing the first match throws
			// when no control has that name.
			return (T)Form.Controls.Find(name, true)[0];
		}

		public string Message { get { return Get<Label>("lblMessage").Text; } }

		public string[] Output { get { return Get<ListBox>("lstOutput").Items.Cast<object>().Select(o => o.ToString()).ToArray(); } }

		public string[] Connections { get { return Get<ListBox>("lstConnection").Items.Cast<object>().Select(o => o.ToString()).ToArray(); } }

		public void Click(string button)
		{
			Get<Button>(button).PerformClick();
			Application.DoEvents();
		}

		/// <summary>
		/// Clicks a button and answers the message box it shows with the named button; returns the
		/// box's caption, its text and its buttons, or null when none was shown.
		/// </summary>
		public string Click(string button, string answer)
		{
			// MessageBox.Show is modal, so Click(button) does not return until the box closes. The
			// timer's Tick keeps firing inside the box's own message loop, and that is where the
			// box gets answered.
			string shown = null;
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				// Checks every open form against Mono's message-box type name; a tick that finds
				// none returns and waits for the next tick.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
				if (box == null)
					return;
				// Stops the timer first, so one box is read and answered exactly once.
				timer.Stop();
				var buttons = box.Controls.OfType<Button>().ToList();
				// The box's text lives in a private Mono field read by reflection. The result
				// looks like "caption: text [OK|Cancel]".
				shown = box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box)
					+ " [" + string.Join("|", buttons.Select(b => b.Text)) + "]";
				// First throws when the box has no button labelled with the answer.
				buttons.First(b => b.Text == answer).PerformClick();
			};
			timer.Start();
			Click(button);
			// If no box appeared, the timer is simply disposed and shown stays null.
			timer.Dispose();
			return shown;
		}

		public void Select(string connection)
		{
			// FindIndex returns -1 when no item starts with the prefix, and setting SelectedIndex
			// to -1 clears the selection.
			Get<ListBox>("lstConnection").SelectedIndex = Array.FindIndex(Connections, c => c.StartsWith(connection));
		}

		public void Activate(string connection)
		{
			Select(connection);
			// Activating always shows a prompt (connect or discoverable), so this answers it with
			// OK.
			Click("btnActivate", "OK");
		}

		/// <summary>Pumps the window's messages until the condition holds, for at most five seconds.</summary>
		public bool Wait(Func<bool> condition)
		{
			// Five seconds from now. The final check after the loop means a condition that became
			// true right at the deadline still counts.
			DateTime end = DateTime.Now.AddSeconds(5);
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return condition();
		}

		public override void Dispose()
		{
			// Deactivates first, so the connection closes before the form is disposed and before
			// the base deletes the scanner files.
			if (Get<Button>("btnActivate").Text == "Deactivate")
				Click("btnActivate");
			Form.Dispose();
			base.Dispose();
		}
	}

	public class RalreVioTests
	{
		[Fact]
		public void StartListsSerialScannersAndRememberedBluetoothOnes()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial, "Pocket Scanner", Scanners.Bluetooth))
			{
				// Only the serial scanner is listed at start; the Bluetooth one needs btnFind.
				Assert.Equal(new[] { "Counter Scanner" }, w.Connections);
				Assert.Equal("Select connection and press \"Activate\"", w.Message);
			}
			using (var w = new Window())
			{
				Assert.Empty(w.Connections);
				Assert.Equal("No connections found", w.Message);
			}
		}

		[Fact]
		public void AddFindsTheBluetoothScannersInRangeAndRemoveForgetsOne()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial, "Pocket Scanner", Scanners.Bluetooth))
			{
				w.Click("btnFind");
				Assert.Equal(new[] { "Counter Scanner", "Pocket Scanner (00A0961F2B3C)" }, w.Connections);

				w.Select("Counter Scanner");
				// Remove stays disabled for a serial connection and works only on a Bluetooth one.
				Assert.False(w.Get<Button>("btnRemove").Enabled);
				w.Select("Pocket Scanner");
				w.Click("btnRemove");
				Assert.Equal(new[] { "Counter Scanner" }, w.Connections);
			}
		}

		[Fact]
		public void ActivatePromptsOpensAndSwitchesTheControlsAndDeactivateCloses()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial, "Pocket Scanner", Scanners.Bluetooth))
			{
				w.Click("btnFind");
				w.Select("Pocket Scanner");
				// A Bluetooth scanner asks for discoverable mode; answering Cancel leaves the
				// button reading Activate.
				Assert.Equal("Discoverable: Put scanner in discoverable mode [OK|Cancel]", w.Click("btnActivate", "Cancel"));
				Assert.Equal("Activate", w.Get<Button>("btnActivate").Text);

				Assert.Equal("Discoverable: Put scanner in discoverable mode [OK|Cancel]", w.Click("btnActivate", "OK"));
				Assert.Equal("Deactivate", w.Get<Button>("btnActivate").Text);
				Assert.True(w.Get<Button>("btnDownload").Enabled);
				// While a connection is active, the connection list is locked and the scanner
				// buttons are enabled.
				Assert.False(w.Get<ListBox>("lstConnection").Enabled);

				w.Click("btnActivate");
				Assert.Equal("Scanner connection closed", w.Message);
				Assert.False(w.Get<Button>("btnDownload").Enabled);

				w.Select("Counter Scanner");
				// A serial scanner instead asks to connect, under the window's caption, with only
				// OK.
				Assert.Equal("BarCode.C#: Connect scanner [OK]", w.Click("btnActivate", "OK"));
				Assert.Equal("Scanner connection established", w.Message);
			}
		}

		[Fact]
		public void AScannerThatLeftTheRangeDoesNotOpen()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				// With its file gone, the listed scanner is out of reach, so opening fails and the
				// button stays Activate.
				File.Delete(Path.Combine(w.Folder, "Counter Scanner"));
				w.Activate("Counter Scanner");
				Assert.Equal("Connection did not open!", w.Message);
				Assert.Equal("Activate", w.Get<Button>("btnActivate").Text);
			}
		}

		[Fact]
		public void DownloadListsTheStoredCodesInThePickedFormatsAndKeepsThem()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				w.Activate("Counter Scanner");
				w.Click("btnDownload");
				// The first download uses the default formats, giving month/day/two-digit year and
				// full time; the second uses these picks, and "--none--" leaves just the code.
				w.Get<ComboBox>("cboDate").Text = "dd/mm/yyyy";
				w.Get<ComboBox>("cboTime").Text = "hh:mm";
				w.Click("btnDownload");
				w.Get<ComboBox>("cboDate").Text = "--none--";
				w.Get<ComboBox>("cboTime").Text = "--none--";
				w.Click("btnDownload");
				Assert.Equal(new[] {
					"4006381333931,03/07/24,14:05:09", "PART-0042,03/08/24,09:12:45",
					"4006381333931,07/03/2024,14:05", "PART-0042,08/03/2024,09:12",
					"4006381333931", "PART-0042" }, w.Output);
				Assert.Equal("GetBarCodes succeeded", w.Message);
				// Downloading only reads the codes, so both stay stored in the scanner.
				Assert.Equal(2, w.Codes("Counter Scanner").Length);
			}
		}

		[Fact]
		public void ATimeStampThatDoesNotParseFailsTheDownloadAndLeavesTheScannerUsable()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				// The time stamp "yesterday" cannot be parsed, so the download shows an error box,
				// yet GetCount still counts that line, giving 3.
				w.Scan("Counter Scanner", "EAN13\tyesterday\tL\t5901234123457");
				w.Activate("Counter Scanner");
				Assert.StartsWith("BarCode.C#: ", w.Click("btnDownload", "OK"));
				Assert.Equal("GetBarCodes failed", w.Message);
				w.Click("btnGetCount");
				Assert.Equal("3 Barcodes in the scanner", w.Message);
			}
		}

		[Fact]
		public void AutomaticModeReadsTheStoredCodesAtActivateThenEachScanByItself()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				w.Activate("Counter Scanner");
				// Initialize writes the automatic mode to the scanner; only the next activation
				// applies it, which reads and removes the stored codes.
				w.Get<RadioButton>("radAuto").Checked = true;
				w.Click("btnInitScanner");
				w.Click("btnActivate");
				w.Activate("Counter Scanner");
				Assert.Equal(new[] { "4006381333931,03/07/24,14:05:09", "PART-0042,03/08/24,09:12:45" }, w.Output);
				Assert.Empty(w.Codes("Counter Scanner"));

				w.Scan("Counter Scanner", "UPCA\t2024-03-08 16:20:00\tL\t036000291452");
				// A new scan arrives asynchronously, so the check pumps messages until it shows up
				// and until the scanner's copy is gone.
				Assert.True(w.Wait(() => w.Output.Length == 3));
				Assert.Equal("036000291452,03/08/24,16:20:00", w.Output[2]);
				Assert.True(w.Wait(() => w.Codes("Counter Scanner").Length == 0));
			}
		}

		[Fact]
		public void ClearBarCodesEmptiesTheScannerAndGetCountTellsHowManyAreStored()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				w.Activate("Counter Scanner");
				w.Click("btnGetCount");
				Assert.Equal("2 Barcodes in the scanner", w.Message);
				w.Click("btnClear");
				Assert.Equal("Bar codes cleared!", w.Message);
				Assert.Empty(w.Codes("Counter Scanner"));
				w.Click("btnGetCount");
				Assert.Equal("0 Barcodes in the scanner", w.Message);
			}
		}

		[Fact]
		public void SaveAppendsTheListAndTwoBlankLinesToTheFileThenClearListEmptiesIt()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				// The output file sits beside the scanner folder, not inside it, so it is deleted
				// explicitly after the check.
				string file = Path.Combine(w.Folder, "..", Path.GetFileName(w.Folder) + ".txt");
				w.Activate("Counter Scanner");
				w.Get<TextBox>("editFilename").Text = file;
				w.Click("btnDownload");
				Assert.True(w.Get<Button>("btnSave").Enabled);
				w.Click("btnSave");
				// Save also empties the list, so the second download holds only the same two codes
				// again.
				Assert.Empty(w.Output);
				w.Click("btnDownload");
				w.Click("btnSave");
				string saved = "4006381333931,03/07/24,14:05:09\nPART-0042,03/08/24,09:12:45\n\n\n";
				// Each save appends the list followed by two blank lines, so the file holds that
				// block twice; Replace folds CRLF to LF before comparing.
				Assert.Equal(saved + saved, File.ReadAllText(file).Replace("\r\n", "\n"));
				File.Delete(file);

				w.Click("btnDownload");
				w.Click("btnClearList");
				Assert.Empty(w.Output);
				Assert.Equal("List cleared", w.Message);
			}
		}

		[Fact]
		public void GetInfoShowsTheScannersIdsAndSetWritesItsUserId()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				w.Activate("Counter Scanner");
				w.Click("btnGetInfo");
				Assert.Equal(new[] { "CS0703001", "2.1.4", "B2", "0.7.0.7", "COUNTER1" }, new[] {
					w.Get<Label>("lblDeviceIdVal").Text, w.Get<Label>("lblFw").Text, w.Get<Label>("lblHw").Text,
					w.Get<Label>("lblSdk").Text, w.Get<TextBox>("editUserId").Text });

				w.Get<TextBox>("editUserId").Text = "DOCK-2";
				w.Click("btnUserId");
				Assert.Equal("User ID set", w.Message);
				w.Click("btnGetInfo");
				Assert.Equal("DOCK-2", w.Get<TextBox>("editUserId").Text);
			}
		}

		[Fact]
		public void GetInfoReportsAPropertyTheScannerDoesNotHave()
		{
			// The HwVersion line is dropped from this scanner's file, so that property is missing.
			using (var w = new Window("Old Scanner", Scanners.Serial.Replace("HwVersion=B2\n", "")))
			{
				w.Activate("Old Scanner");
				Assert.NotNull(w.Click("btnGetInfo", "OK"));
				Assert.Equal("2.1.4", w.Get<Label>("lblFw").Text);
				// The missing property is reported in a message box and its label shows "???",
				// while the other labels are still filled.
				Assert.Equal("???", w.Get<Label>("lblHw").Text);
			}
		}

		[Fact]
		public void InitializeRestoresTheFactorySettingsThenSetsAckAndAutodownload()
		{
			using (var w = new Window("Counter Scanner", Scanners.Serial))
			{
				w.Activate("Counter Scanner");
				w.Get<TextBox>("editUserId").Text = "DOCK-2";
				w.Click("btnUserId");
				w.Click("btnInitScanner");
				Assert.Equal("Scanner configured", w.Message);
				// Reads the form's private m_bcsApi by reflection, to check the scanner's
				// properties directly rather than through the labels.
				var scanner = (Scanner)typeof(frmMain).GetField("m_bcsApi", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(w.Form);
				// The user id set just before comes back as the file's original COUNTER1;
				// acknowledgement is switched on and automatic download off.
				Assert.Equal(new object[] { "COUNTER1", true, false }, new[] {
					scanner.GetProp("UserId"), scanner.GetProp("BcDataAck"), scanner.GetProp("AutoDownload") });

				// In manual mode a scan stays in the scanner until it is downloaded.
				w.Scan("Counter Scanner", "UPCA\t2024-03-08 16:20:00\tL\t036000291452");
				// Wait is expected to run out here: after the full five seconds the list is still
				// empty and all three codes are still stored.
				Assert.False(w.Wait(() => w.Output.Length > 0 || w.Codes("Counter Scanner").Length < 3));
			}
		}
	}
}
