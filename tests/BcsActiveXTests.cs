/*
 * Drives the demo form's bar-code control without a live ActiveX control, by raising its BarCode
 * event through AxBcsConnEventMulticaster. A raised scan must reach the form's handlers and come
 * out as one tab-separated line in OutputWindow. A handler's change to a by-ref argument must come
 * back to the caller. Methods that need the control, such as Open and GetProp, must throw AxHost's
 * invalid-state exception.
 */
using System.Windows.Forms;
using AxBcsCtlLib;
using Xunit;


namespace Tests
{
	/// <summary>
	/// The demo form cannot be shown under Mono (its AxHost has no ActiveX support), so these
	/// tests build the form and drive what runs without the control.
	/// </summary>
	public class BcsActiveXTests
	{
		private static object Scan(AxBcsConn conn, object barCode)
		{
			object symbology = "EAN13", timeStamp = "2024-03-07 14:05:09", timeType = "L", reserved = null;
			// The multicaster runs every handler attached to conn with these by-ref values, so
			// whatever a handler assigns to e.barCode is what Scan returns.
			new AxBcsConnEventMulticaster(conn).BarCode(ref barCode, ref symbology, ref timeStamp, ref timeType, ref reserved);
			return barCode;
		}

		[Fact]
		public void EachScanTheControlReportsIsAppendedAsOneLine()
		{
			using (var form = new BcsActiveX.CS_NET.BcsActiveX())
			{
				var conn = (AxBcsConn)form.Controls["BcsConn1"];
				Scan(conn, "4006381333931");
				Scan(conn, "0012345");
				// Each scan becomes the code, a tab, then "(si: symbology, ts: time stamp, tt:
				// time type)" and CRLF, and the second scan is appended after the first.
				Assert.Equal("4006381333931\t(si: EAN13, ts: 2024-03-07 14:05:09, tt: L)\r\n"
					+ "0012345\t(si: EAN13, ts: 2024-03-07 14:05:09, tt: L)\r\n", form.OutputWindow.Text);
			}
		}

		[Fact]
		public void AHandlersChangeComesBackThroughTheRefs()
		{
			using (var form = new BcsActiveX.CS_NET.BcsActiveX())
			{
				var conn = (AxBcsConn)form.Controls["BcsConn1"];
				conn.BarCode += (sender, e) => e.barCode = "rewritten";
				Assert.Equal("rewritten", Scan(conn, "4006381333931"));
			}
		}

		[Fact]
		public void CallsWithNoControlAttachedThrowTheErrorTheButtonsReport()
		{
			using (var form = new BcsActiveX.CS_NET.BcsActiveX())
			{
				var conn = (AxBcsConn)form.Controls["BcsConn1"];
				// Both calls go to the control itself, so with nothing attached they throw before
				// doing any work.
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => conn.Open(0));
				Assert.Throws<AxHost.InvalidActiveXStateException>(() => conn.GetProp("TimeStamp"));
			}
		}
	}
}
