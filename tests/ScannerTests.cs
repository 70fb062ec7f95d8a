/*
 * Calls the Scanner API directly for what the window never uses. Signal and
 * DisplayConnectionProperties print to native standard output. NativeOutput captures that output
 * by pointing file descriptor 1 at a temporary file while the action runs. The tests also cover
 * OpenPort's returned baud rate, matching of property names without regard to case, ignored
 * unknown names and wrong types, and how GetBarCodes hands out codes by packet and deletes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Fenmezo.BarCodeScanner;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The Scanner calls that RalreVio does not make, and the rules of the SDK that its jobs rest on.
	/// </summary>
	public class ScannerTests
	{
		/// <summary>
		/// Raw libc descriptor calls, so the native side's writes to descriptor 1 can be
		/// redirected; managed Console redirection would not reach them.
		/// </summary>
		[DllImport("libc")] private static extern int dup(int fd);
		[DllImport("libc")] private static extern int dup2(int fd, int fd2);
		[DllImport("libc")] private static extern int close(int fd);
		[DllImport("libc")] private static extern int open(string path, int flags, int mode);

		/// <summary>What the native side writes to standard output while the action runs.</summary>
		private static string NativeOutput(Action action)
		{
			string path = Path.GetTempFileName();
			// Flag 1 is O_WRONLY; the file already exists because GetTempFileName created it.
			int saved = dup(1), file = open(path, 1, 0);
			// dup2 makes descriptor 1 the temp file; the extra descriptor is closed because
			// descriptor 1 now keeps the file open.
			dup2(file, 1);
			close(file);
			try { action(); }
			finally
			{
				// The finally block restores the saved standard output even when the action
				// throws.
				dup2(saved, 1);
				close(saved);
			}
			string text = File.ReadAllText(path);
			File.Delete(path);
			return text;
		}

		private static Scanner Open(out uint baudRate)
		{
			var scanner = new Scanner();
			// OpenPort returns the baud rate, which the SDK takes from the BaudRate line of the
			// matching file: 9600 for COM3.
			baudRate = scanner.OpenPort("COM3", Scanner.COD_SERIAL_PORT, 0, null, 0);
			return scanner;
		}

		[Fact]
		public void OpenPortOpensTheScannerOnThatPortAndSignalAndPropertiesReachIt()
		{
			using (var scanners = new Scanners("Counter Scanner", Scanners.Serial))
			{
				uint baudRate;
				var scanner = Open(out baudRate);
				Assert.True(scanner.IsConnected());
				Assert.Equal(9600u, baudRate);
				Assert.Equal("Counter Scanner: beep 2000 Hz for 150 ms, LED 0 on, LED 1 off\n",
					NativeOutput(() => scanner.Signal(2000, 150, true, false)));

				var connections = new List<Scanner.ConnectionInfo>();
				// The callback collects each ConnectionInfo and returns 0; ENUM_SERIAL with the
				// friendly-name flag lists the COM3 scanner under its file name.
				scanner.EnumConnections(IntPtr.Zero, (IntPtr p, ref Scanner.ConnectionInfo ci) => { connections.Add(ci); return 0; }, Scanner.ENUM_SERIAL | Scanner.ENUM_FRIENDLYNAME);
				string shown = NativeOutput(() => scanner.DisplayConnectionProperties(IntPtr.Zero, connections[0]));
				Assert.Contains("Name: Counter Scanner\n", shown);
				Assert.Contains("Port: COM3\n", shown);
				Assert.Contains("Connected: yes\n", shown);
				scanner.CloseConnection();

				var elsewhere = new Scanner();
				// No file has Port=COM9, so this scanner opens nothing.
				elsewhere.OpenPort("COM9", Scanner.COD_SERIAL_PORT, 0, null, 0);
				Assert.False(elsewhere.IsConnected());
			}
		}

		[Fact]
		public void PropertiesMatchWhateverTheirCaseAndRefuseUnknownNamesAndOtherTypes()
		{
			using (var scanners = new Scanners("Counter Scanner", Scanners.Serial))
			{
				uint baudRate;
				var scanner = Open(out baudRate);
				scanner.SetProp("USERID", "DOCK-2");
				scanner.SetProp("autodownload", true);
				scanner.SetProp("BaudRate", 19200);
				Assert.Equal(new object[] { "DOCK-2", true, 19200 }, new[] {
					scanner.GetProp("UserId"), scanner.GetProp("AutoDownload"), scanner.GetProp("baudrate") });

				// An unknown name is ignored on set and gives null on get; a value of the wrong
				// type, such as a DateTime for UserId, leaves the old value in place.
				scanner.SetProp("Volume", 3);
				Assert.Null(scanner.GetProp("Volume"));
				scanner.SetProp("UserId", DateTime.Now);
				Assert.Equal("DOCK-2", scanner.GetProp("UserId"));
				scanner.CloseConnection();
			}
		}

		[Fact]
		public void APacketIsDeletedByTheNextCallAndAutoDeleteDeletesWhatWasHanded()
		{
			using (var scanners = new Scanners("Counter Scanner", Scanners.Serial))
			{
				scanners.Scan("Counter Scanner", "UPCA\t2024-03-08 16:20:00\tL\t036000291452");
				uint baudRate;
				var scanner = Open(out baudRate);
				var handed = new List<string>();
				Scanner.BarCodeCallback callback = (IntPtr p, string sy, string ts, string tt, string code, int length, int packet) =>
				{
					handed.Add(packet + ":" + code + ":" + length);
					return 0;
				};
				int remaining;

				// Three codes are stored. Asking for 2 with no packet hands the first two under
				// packet 1 with their lengths (13 and 9), and all 3 still count as remaining.
				Assert.Equal(Scanner.BC_NO_PACKET_ID, scanner.GetBarCodes(Scanner.BC_NO_PACKET_ID, 2, callback, out remaining, 0));
				Assert.Equal(new[] { "1:4006381333931:13", "1:PART-0042:9" }, handed);
				Assert.Equal(3, remaining);

				// Passing packet 1 deletes its two codes, and the third is handed out as packet 2,
				// leaving 1. Asking again for packet 1 with a count of 0 finds that packet gone,
				// so nothing changes.
				Assert.Equal(1, scanner.GetBarCodes(1, Scanner.BC_GET_ALL, callback, out remaining, 0));
				Assert.Equal("2:036000291452:12", handed[2]);
				Assert.Equal(1, remaining);
				Assert.Equal(Scanner.BC_NO_PACKET_ID, scanner.GetBarCodes(1, 0, callback, out remaining, 0));
				Assert.Equal(1, remaining);

				// With BC_AUTO_DELETE, everything handed out in this call is deleted at once, so
				// both remaining and the stored count reach 0.
				scanner.GetBarCodes(Scanner.BC_NO_PACKET_ID, Scanner.BC_GET_ALL, callback, out remaining, Scanner.BC_AUTO_DELETE);
				Assert.Equal(0, remaining);
				Assert.Equal(0, scanner.GetBarCodeCount());
				scanner.CloseConnection();
			}
		}
	}
}
