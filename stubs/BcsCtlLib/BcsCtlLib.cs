// STAND-IN: the interop types of the scanner maker's ActiveX control (BcsCtlLib), which are not
// available here. Only the members that AxBcsCtlLib.cs calls are declared; nothing implements them,
// since Mono's AxHost cannot host the control (GetOcx() returns null off Windows).
namespace BcsCtlLib
{
	public interface IBcsConn
	{
		uint BackColor { get; set; }
		stdole.IFontDisp Font { get; set; }
		uint ForeColor { get; set; }
		bool Enabled { get; set; }
		short Appearance { get; set; }
		int MousePointer { get; set; }
		stdole.IPictureDisp MouseIcon { get; set; }
		int ListCount { get; }
		int ListIndex { get; set; }
		bool IntegralHeight { get; set; }
		string ToolTipText { get; set; }

		void Open(int baudRate);
		void Close();
		object Command(string name, object arg);
		void SetProp(string name, object value);
		object GetProp(string name);
		string get_List(int index);
		void AddBluetoothDevice();
		void RemoveBluetoothDevice();
		void ShowDeviceProperties();
		void GetBarCodes();
	}

	public interface _IBcsConnEvents
	{
		void Click();
		void BarCode(ref object barCode, ref object symbology, ref object timeStamp, ref object timeType, ref object reserved);
	}
}
