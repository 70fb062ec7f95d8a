/*
 * Wraps a native scanner library through P/Invoke so that one instance manages one scanner
 * connection. OpenConnection or OpenPort stores the native handle in m_hBcs, and every barcode,
 * command, property and signal call reads it, so a connection must be opened first.
 * CloseConnection releases the handle and resets it to zero. EnumConnections,
 * DisplayConnectionProperties and RemoveConnection take no handle, so they can run before any
 * connection is open. Most imports set PreserveSig = false, so a failing native result reaches the
 * caller as an exception rather than a return code.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace Fenmezo.BarCodeScanner
{
    public class Scanner : Exception
    {
        #region Defines

        private const int BCS_VER_MAJOR = 0;
        private const int BCS_VER_MINOR = 7;
        private const int BCS_VER_BUILD = 7;

        private const string BCS_COMPANY_NAME = "Fenmezo, Inc.";
        private const string BCS_FILE_DESCRIPTION = "Scanner API";
        private const string BCS_FILE_VERSION = "0.7.0.7";
        private const string BCS_INTERNAL_NAME = "Bcs";
        private const string BCS_LEGAL_COPYRIGHT = "Copyright © 2007 Fenmezo, Inc.";
        private const string BCS_ORIGINAL_FILENAME = "Bcs.dll";
        private const string BCS_PRODUCT_NAME = "Scanner SDK";
        private const string BCS_PRODUCT_VERSION = "0.7.0.7";

        /// <summary>
        /// Returns a fixed string constant. It is the same for every instance and reads no
        /// connection state.
        /// </summary>
        public string BCS_SDK_VERSION
        {
            get { return BCS_PRODUCT_VERSION; }
        }

        // Contains the filename of the Scanner Dll.
        const string DLL_FILENAME = "Bcs.dll";

        public const UInt32 COD_SERIAL_PORT = 0xffffffff;
        public const UInt32 COD_BLUETOOTH_DOOR = 0x00000500;

        // Bcs flags used by BcsEnumConnections():
        public const Int32 ENUM_SERIAL = 0x00000001;
        public const Int32 ENUM_BLUETOOTH = 0x00000002;
        public const Int32 ENUM_DISCOVER = 0x00000004;
        public const Int32 ENUM_SELECT = 0x00000008;
        public const Int32 ENUM_APPEND_BDA = 0x00000010;
        public const Int32 ENUM_FRIENDLYNAME = 0x00000020;
        /// <summary>
        /// The six ENUM flags are separate bits meant to be combined with |. ENUM_MASK is their
        /// union: 1+2+4+8+16+32 = 0x3f.
        /// </summary>
        public const Int32 ENUM_MASK = 0x0000003f;

        // Bcs flags used by BcsOpenport():
        public const Int32 UNKNOWN_BAUDRATE = 0;
        public const Int32 OPEN_DETECT_SCANNER = 0x00000001;
        public const Int32 OPEN_DETECT_BAUDRATE = 0x00000002;
        public const Int32 OPEN_FAIL_NO_DETECT = 0x00000004;
        public const Int32 OPEN_GET_BANNER = 0x00000008;
        public const Int32 OPEN_PACKET_EVENTS = 0x00000010;
        /// <summary>
        /// The union of the five open flags, 0x1f. These constants are Int32 while OpenConnection
        /// and OpenPort take uint flags, so callers must cast.
        /// </summary>
        public const int OPEN_MASK = ((OPEN_DETECT_SCANNER) | (OPEN_DETECT_BAUDRATE) | (OPEN_FAIL_NO_DETECT) | (OPEN_GET_BANNER) | (OPEN_PACKET_EVENTS));

        // Bcs flags used by BcsGetBarCodes():
        public const Int32 MAX_BARCODE_SIZE = 96;
        public const Int32 BC_NO_PACKET_ID = -1;
        public const Int32 BC_GET_ALL = -1;
        public const Int32 BC_AUTO_DELETE = 0x00000001;
        public const Int32 BC_ADJUST_TIMESTAMPS = 0x00000002;
        /// <summary>
        /// The union of both flags, 0x3: auto-delete together with timestamp adjustment.
        /// </summary>
        public const Int32 BC_MASK = (BC_AUTO_DELETE | BC_ADJUST_TIMESTAMPS);

        // Bcs flags used by BcsCommand():
        public const Int32 MAX_XSP_COMMAND = (224);
        public const Int32 XSP_XML = 0x00000001;
        public const Int32 XSP_BSTR = 0x00000002;
        /// <summary>
        /// The union of both command flags, 0x3.
        /// </summary>
        public const Int32 XSP_MASK = (XSP_XML | XSP_BSTR);

        #endregion

        /// <summary>
        /// The members take implicit values 0, 1 and 2 by position, so reordering them changes the
        /// numbers any consumer sees.
        /// </summary>
        public enum EventDataResponses
        {
            DiscardData,
            NeedMoreData,
            ReplyToScanner,
        }

        /// <summary>
        /// Values run from 0 to 7 in declaration order, so inserting or reordering members
        /// renumbers every member that follows.
        /// </summary>
        public enum EventType
        {
            FlicBanner,
            DataReceived,
            BarCodeDataReceived,
            CommandPacket,
            ResponsePacket,
            BluetoothAttemptingToConnect,
            BluetoothConnectionLost,
            BluetoothDeviceConnected,
        }

        #region Marshalling-specific definitions

        /// <summary>
        /// These are character counts for the ByValTStr fields below. Under the Unicode charset,
        /// name occupies 256 bytes, and the terminator counts toward SizeConst, so at most 127
        /// characters survive.
        /// </summary>
        const int BCS_MAX_NAME_SIZE = 128;
        const int BCS_MAX_PORTNAME_SIZE = 8;
        const int BCS_MAX_INSTANCEID_SIZE = 112;
        /// <summary>
        /// Gives the fixed byte length of EventData.rgResponse.
        /// </summary>
        const int BCS_MAX_DATA_RESPONSE_SIZE = 16;

        /// <summary>
        /// Sequential layout means field order and sizes must match the native structure exactly.
        /// Moving or resizing a field shifts every offset after it.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct ConnectionInfo
        {
            /// <summary>
            /// Makes string formatting of a ConnectionInfo, for example in a list, yield its name.
            /// </summary>
            public override string ToString()
            {
                return this.name;
            }

            uint dwSize;
            public ConnectionAddress address;
            public uint classofDevice;
            public Int32 connected;
            public Int32 remembered;
            public Int32 authenticated;
            public SystemTime lastSeen;
            public SystemTime lastUsed;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BCS_MAX_NAME_SIZE)]
            public string name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BCS_MAX_PORTNAME_SIZE)]
            public string portName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BCS_MAX_INSTANCEID_SIZE)]
            public string instanceId;
        };

        /// <summary>
        /// A single 64-bit field at offset 0, so the address marshals as a plain 8-byte value.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Explicit)]
        public struct ConnectionAddress
        {
            [FieldOffset(0)]
            public UInt64 value;
        };

        /// <summary>
        /// Eight UInt16 fields in the Windows SYSTEMTIME order, 16 bytes in all. The order must
        /// stay as it is.
        /// </summary>
        public struct SystemTime
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        };

        /// <summary>
        /// Pack = 1 removes padding between fields, so each offset is the sum of the preceding
        /// field sizes.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        public struct EventData
        {
            int dwSize;
            [MarshalAsAttribute(UnmanagedType.I4)]
            [ComConversionLoss()]
            public IntPtr pDataReceived;
            int cbDataReceived;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = BCS_MAX_DATA_RESPONSE_SIZE)]
            public Byte[] rgResponse;
            public int cbResponse;
        };

        #endregion

        #region Delegates - Defines delegates for unmanaged code calls.

        /// <summary>
        /// The native library calls this delegate from inside GetBarCodes. A delegate passed to
        /// native code is kept alive only for the duration of that call, so if native code calls it
        /// later, the caller must hold a reference.
        /// </summary>
        public delegate uint BarCodeCallback(IntPtr pvParam, string symbology, string timeStamp, string timeType, string barCode, int cchBarCode, int downloadInfo);

        /// <summary>
        /// Native code calls this during EnumConnections, passing each ConnectionInfo by reference.
        /// </summary>
        public delegate uint ConnectionCallback(IntPtr pvParam, ref ConnectionInfo connectionInfo);

        #endregion

        #region Enumeration, connection, and disconnection methods - (unmanaged, interfaces with scanner dll)

        /// <summary>
        /// With PreserveSig = false, a failing HRESULT is thrown as an exception instead of being
        /// returned; these functions return nothing else, so their imports return void.
        /// BcsIsConnected keeps its HRESULT, which answers the question.
        /// </summary>
        [DllImport("Bcs.dll", PreserveSig = false)]
        public static extern void BcsEnumConnections(int guid, IntPtr hwndParent, ConnectionCallback pfnConnectionCallback, IntPtr pvParam, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsDisplayConnectionProperties(IntPtr hwndParent, ref ConnectionInfo pConnectionInfo, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsRemoveConnection(ref ConnectionInfo pConnectionInfo, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsOpenConnection(out IntPtr hBcs, ref ConnectionInfo pConnectionInfo, uint dwBaudRate, out uint pdwBaudRate, EventCallback pfnEventCallback, IntPtr pvParam, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsOpenPort(out IntPtr phBcs, string pszPort, uint ulClassofDevice, uint dwBaudRate, out uint pdwBaudRate, EventCallback pfnEventCallback, IntPtr pvParam, uint dwFlags);

        /// <summary>
        /// Without PreserveSig = false, the raw HRESULT comes back unchanged instead of being
        /// thrown.
        /// </summary>
        [DllImport("Bcs.dll")]
        private static extern uint BcsIsConnected(IntPtr hBcs, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsCloseConnection(IntPtr a_hBcs);

        #endregion

        #region Enumeration, connection, and disconnection methods

        /// <summary>
        /// Passes 0 for guid and IntPtr.Zero for pvParam, and takes no connection handle.
        /// </summary>
        public void EnumConnections(IntPtr hwndParent, ConnectionCallback connectionCallback, uint flags)
        {
            BcsEnumConnections(0, hwndParent, connectionCallback, IntPtr.Zero, flags);
        }

        /// <summary>
        /// connectionInfo is a struct copy, so changes the native side makes through the ref do not
        /// reach the caller.
        /// </summary>
        public void DisplayConnectionProperties(IntPtr hwndParent, ConnectionInfo connectionInfo)
        {
            BcsDisplayConnectionProperties(hwndParent, ref connectionInfo, 0);
        }

        public void RemoveConnection(ConnectionInfo connectionInfo)
        {
            BcsRemoveConnection(ref connectionInfo, 0);
        }

        /// <summary>
        /// Stores the new handle in m_hBcs, the only handle the instance keeps. Returns the baud
        /// rate the native side reports through its out parameter.
        /// </summary>
        public uint OpenConnection(ConnectionInfo connectionInfo, uint baudRate, EventCallback eventCallback, uint flags)
        {
            uint foundBaudRate;

            BcsOpenConnection(out m_hBcs, ref connectionInfo, baudRate, out foundBaudRate, eventCallback, IntPtr.Zero, flags);
            return foundBaudRate;
        }

        /// <summary>
        /// Works like OpenConnection, but identifies the target by port name and class of device
        /// instead of a ConnectionInfo.
        /// </summary>
        public uint OpenPort(string port, uint classofDevice, uint baudRate, EventCallback eventCallback, uint flags)
        {
            uint foundBaudRate;

            BcsOpenPort(out m_hBcs, port, classofDevice, baudRate, out foundBaudRate, eventCallback, IntPtr.Zero, flags);
            return foundBaudRate;
        }

        /// <summary>
        /// Returns false without a native call while no handle is held, which covers both before
        /// opening and after closing.
        /// </summary>
        public bool IsConnected()
        {
            if (m_hBcs == IntPtr.Zero)
                return false;

            // Only HRESULT 0 (S_OK) counts as connected. S_FALSE (1), or any other value, yields
            // false.
            return (BcsIsConnected(m_hBcs, 0) == 0);
        }

        public void CloseConnection()
        {
            // If the native close throws, the next line does not run, and m_hBcs keeps the old
            // handle.
            BcsCloseConnection(m_hBcs);
            m_hBcs = IntPtr.Zero;
        }

        #endregion

        #region Methods that interface with the scanner dll (unmanaged)

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsGetBarCodeCount(IntPtr a_hBcs, out int nCount);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsGetBarCodes(IntPtr hBcs, int nDelPacketId, int nMaxBarCodes, BarCodeCallback pfnBarCodeCallback, IntPtr pvParam, out int pDelPacketId, out int pRemainingBarCodes, uint dwFlags);

        /// <summary>
        /// UnmanagedType.Struct marshals each object as a COM VARIANT.
        /// </summary>
        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsCommand(IntPtr hBcs, string pszCommand, int lcid, [MarshalAs(UnmanagedType.Struct)] ref Object pVarArg, [MarshalAs(UnmanagedType.Struct)] out Object pVarResult, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsSetProp(IntPtr hBcs, string pszPropName, int lcid, [MarshalAs(UnmanagedType.Struct)] ref object pVarValue, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsGetProp(IntPtr hBcs, string pszPropName, int lcid, [MarshalAs(UnmanagedType.Struct)] out object pVarResult, uint dwFlags);

        [DllImport("Bcs.dll", PreserveSig = false)]
        private static extern void BcsSignal(IntPtr hBcs, int nParamSets, int nFrequency, int nDuration, bool bLed0, bool bLed1);

        #endregion

        #region Methods that interface with the scanner dll

        /// <summary>
        /// Reads the count through the stored handle, so a connection must be open.
        /// </summary>
        public int GetBarCodeCount()
        {
            int count;
            BcsGetBarCodeCount(m_hBcs, out count);
            return count;
        }

        /// <summary>
        /// Returns the packet id the native side reports through pDelPacketId, and passes
        /// remainingBarCodes straight through. pvParam is always IntPtr.Zero.
        /// </summary>
        public int GetBarCodes(int deletePacketId, int maxBarCodes, BarCodeCallback barCodeCallback, out int remainingBarCodes, uint flags)
        {
            int packetDeleted;
            BcsGetBarCodes(m_hBcs, deletePacketId, maxBarCodes, barCodeCallback, IntPtr.Zero, out packetDeleted, out remainingBarCodes, flags);
            return packetDeleted;
        }

        /// <summary>
        /// argument goes by ref into a local copy, so any change the native side makes to it is not
        /// returned. Only result comes back.
        /// </summary>
        public Object Command(string command, Object argument, uint flags)
        {
            Object result;
            BcsCommand(m_hBcs, command, m_lcid, ref argument, out result, flags);
            return result;
        }

        public void SetProp(string name, Object value)
        {
            // Uses the LCID captured at construction and always passes 0 for the flags.
            BcsSetProp(m_hBcs, name, m_lcid, ref value, 0);
        }

        public Object GetProp(string name)
        {
            object value;
            BcsGetProp(m_hBcs, name, m_lcid, out value, 0);
            return value;
        }

        public void Signal(int frequency, int duration, bool led0, bool led1)
        {
            // Always passes 1 for nParamSets, so each call sends a single frequency, duration and
            // LED setting.
            BcsSignal(m_hBcs, 1, frequency, duration, led0, led1);
        }

        #endregion

        #region Local private variables

        /// <summary>
        /// Zero means no open connection. It is set by OpenConnection and OpenPort and reset by
        /// CloseConnection.
        /// </summary>
        private IntPtr m_hBcs;
        /// <summary>
        /// Captured once from the constructing thread's UI culture. Later culture changes on any
        /// thread are not picked up.
        /// </summary>
        private int m_lcid;

        #endregion

        #region Constructor

        public Scanner()
        {
            m_hBcs = IntPtr.Zero;
            m_lcid = Thread.CurrentThread.CurrentUICulture.LCID;
        }

        #endregion
    }
}
