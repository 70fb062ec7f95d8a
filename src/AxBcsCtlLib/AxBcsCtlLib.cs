/*
 * Hosts the ActiveX control with class id d3e8d009-b1af-425c-9b19-88fa334d8ce5 as a Windows Forms
 * control through AxHost. AxHost calls AttachInterfaces to store the control's IBcsConn interface
 * in ocx, then CreateSink to connect an event sink, and DetachSink to disconnect it. Every
 * property and method forwards to ocx. Ambient properties fall back to the base control's values
 * while the COM control is not ready, and the rest throw InvalidActiveXStateException when ocx is
 * null. COM events enter AxBcsConnEventMulticaster, which turns them into .NET events raised on
 * this control.
 */
namespace AxBcsCtlLib
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.ComponentModel;

	/// <summary>
	/// Makes ClickEvent the event the designer wires up on double-click.
	/// </summary>
	[DefaultEvent("ClickEvent")]
	[ClsidAttribute("{d3e8d009-b1af-425c-9b19-88fa334d8ce5}")]
	[DesignTimeVisible(true)]
	public class AxBcsConn : System.Windows.Forms.AxHost
	{
		/// <summary>
		/// Stays null until AttachInterfaces casts the hosted object successfully, and every member
		/// checks it before forwarding.
		/// </summary>
		private BcsCtlLib.IBcsConn ocx = null;

		/// <summary>
		/// Kept in a field so the sink object stays referenced for as long as the connection point
		/// holds it.
		/// </summary>
		private AxBcsConnEventMulticaster eventMulticaster;

		/// <summary>
		/// Set by CreateSink; DetachSink calls Disconnect on it to end event delivery.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie;
		/// <summary>
		/// AxHost creates the COM object from this class id string, so it must match the
		/// ClsidAttribute value above.
		/// </summary>
		public AxBcsConn() : base("d3e8d009-b1af-425c-9b19-88fa334d8ce5")
		{
		}
		
		
#region Properties
		[Bindable(true), 
		Browsable(true), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), 
		DispId(-501)]
		[ComAliasName("System.UInt32")]
		public override System.Drawing.Color BackColor 
		{
			get
			{
				// Reads go to the COM control only when ocx exists and PropsValid reports its
				// properties usable; otherwise the base value is returned.
				if (ocx != null && PropsValid())
				{
					// The control stores colours as OLE colour values (UInt32), which are
					// converted to a System.Drawing.Color here.
					return GetColorFromOleColor(ocx.BackColor);
				}
				return base.BackColor;
			}
			set
			{
				// The base value is set first, so the managed side keeps the value even when ocx
				// is null, and the getter returns it until the control is ready.
				base.BackColor = value;
				if (ocx != null)
				{
					ocx.BackColor = GetOleColorFromColor(value);
				}
			}
		}
		
		[Bindable(true), 
		Browsable(true), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), 
		DispId(-512)]
		[ComAliasName("stdole.IFontDisp")]
		public override System.Drawing.Font Font 
		{
			get
			{
				if (ocx != null && PropsValid())
				{
					return GetFontFromIFont(ocx.Font);
				}
				return base.Font;
			}
			set
			{
				base.Font = value;
				if (ocx != null)
				{
					// GetIFontFromFont returns object, so it is cast to the IFontDisp type the
					// control's Font property expects.
					ocx.Font = (stdole.IFontDisp)GetIFontFromFont(value);
				}
			}
		}
		
		[Bindable(true), 
		Browsable(true), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), 
		DispId(-513)]
		[ComAliasName("System.UInt32")]
		public override Color ForeColor 
		{
			get
			{
				if (ocx != null && PropsValid())
				{
					return GetColorFromOleColor(ocx.ForeColor);
				}
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				if (ocx != null)
				{
					ocx.ForeColor = GetOleColorFromColor(value);
				}
			}
		}
		
		[Bindable(true), 
		Browsable(true), 
		DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), 
		DispId(-514)]
		public override bool Enabled 
		{
			get
			{
				if (ocx != null && PropsValid())
				{
					return ocx.Enabled;
					
				}
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
				if (ocx != null)
				{
					ocx.Enabled = value;
				}
			}
		}
		
		[Bindable(true), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DispId(-520)]
		public virtual System.Int16 Appearance 
		{
			get
			{
				// Unlike BackColor, Font, ForeColor and Enabled, there is no fallback value here,
				// so reading or writing before the control is attached throws.
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Appearance", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.Appearance;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("Appearance", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.Appearance = value;
			}
		}
		
		[Bindable(true), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[DispId(-521)]
		public virtual System.Int32 MousePointer 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("MousePointer", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.MousePointer;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("MousePointer", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.MousePointer = value;
			}
		}
		
		[DispId(-522)]
		[ComAliasName("stdole.IPictureDisp")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public virtual System.Drawing.Image MouseIcon 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("MouseIcon", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				// Converts the control's IPictureDisp into a System.Drawing.Image; the setter
				// below converts the other way.
				return GetPictureFromIPicture(ocx.MouseIcon);
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("MouseIcon", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.MouseIcon = (stdole.IPictureDisp)GetIPictureFromPicture(value);
			}
		}
		
		/// <summary>
		/// Read-only: no setter is defined, so the count can only be read from the control.
		/// </summary>
		[DispId(6)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public virtual System.Int32 ListCount 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ListCount", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ListCount;
			}
		}
		
		[DispId(7)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public virtual System.Int32 ListIndex 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ListIndex", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ListIndex;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ListIndex", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ListIndex = value;
			}
		}
		
		[DispId(12)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public virtual bool IntegralHeight 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("IntegralHeight", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.IntegralHeight;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("IntegralHeight", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.IntegralHeight = value;
			}
		}
		
		[DispId(13)]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		public virtual string ToolTipText 
		{
			get
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ToolTipText", AxHost.ActiveXInvokeKind.PropertyGet);
				}
				return ocx.ToolTipText;
			}
			set
			{
				if (ocx == null)
				{
					throw new AxHost.InvalidActiveXStateException("ToolTipText", AxHost.ActiveXInvokeKind.PropertySet);
				}
				ocx.ToolTipText = value;
			}
		}
		
#endregion
#region Methods
		public virtual void Open(System.Int32 baudRate)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("Open", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.Open(baudRate);
		}
		
		public virtual void Close()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("Close", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.Close();
		}
		
		/// <summary>
		/// Passes a name and an untyped argument straight to the control and returns its untyped
		/// result unchanged.
		/// </summary>
		public virtual Object Command(string name, Object arg)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("Command", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.Command(name, arg);
		}
		
		public virtual void SetProp(string name, Object value)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("SetProp", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.SetProp(name, value);
		}
		
		public virtual Object GetProp(string name)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetProp", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.GetProp(name);
		}
		
		/// <summary>
		/// Exposes the control's indexed List value as a method that takes the index and returns
		/// the matching string.
		/// </summary>
		public virtual string get_List(System.Int32 index)
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("get_List", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.get_List(index);
		}
		
		public virtual void AddBluetoothDevice()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("AddBluetoothDevice", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.AddBluetoothDevice();
		}
		
		public virtual void RemoveBluetoothDevice()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("RemoveBluetoothDevice", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.RemoveBluetoothDevice();
		}
		
		public virtual void ShowDeviceProperties()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("ShowDeviceProperties", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.ShowDeviceProperties();
		}
		
		public virtual void GetBarCodes()
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("GetBarCodes", AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.GetBarCodes();
		}
#endregion
		
		/// <summary>
		/// AxHost calls this after AttachInterfaces, so ocx is already set when the connection
		/// point is requested.
		/// </summary>
		protected override void CreateSink()
		{
			try 
			{
				eventMulticaster = new AxBcsConnEventMulticaster(this);
				// Registers eventMulticaster with the control's connection point for
				// _IBcsConnEvents; if this throws, the exception is caught, cookie stays unset and
				// no events are raised.
				cookie = new AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(BcsCtlLib._IBcsConnEvents));
			}
			catch (Exception ) 
			{
			}
		}

		protected override void DetachSink()
		{
			try 
			{
				// If CreateSink did not set cookie, this call throws and the exception is caught
				// here.
				cookie.Disconnect();
			}
			catch (Exception ) 
			{
			}
		}

		protected override void AttachInterfaces()
		{
			try 
			{
				// GetOcx returns the hosted COM object; if the cast throws, ocx stays null and
				// members throw InvalidActiveXStateException.
				ocx = (BcsCtlLib.IBcsConn)GetOcx();
			}
			catch (Exception ) 
			{
			}
		}

#region eventHandlers
		public event System.EventHandler ClickEvent;
		internal void RaiseOnClickEvent(object sender, System.EventArgs e) 
		{
			// The delegate is null when no handler is subscribed, so it is checked before it is
			// invoked.
			if (ClickEvent!= null) 
			{
				ClickEvent(sender, e);
			}
		}
		
		public event _IBcsConnEvents_BarCodeEventHandler BarCode;
		internal void RaiseOnBarCode(object sender, _IBcsConnEvents_BarCodeEvent e) 
		{
			if (BarCode!= null) 
			{
				BarCode(sender, e);
			}
		}
		
#endregion
	}

	/// <summary>
	/// Carries the five values of the BarCode event as objects; the fields are public and writable
	/// so that handlers can replace them.
	/// </summary>
	public class _IBcsConnEvents_BarCodeEvent
	{
		public Object barCode;
		
		public Object symbology;
		
		public Object timeStamp;
		
		public Object timeType;
		
		public Object reserved;
		
		public _IBcsConnEvents_BarCodeEvent(Object barCode, Object symbology, Object timeStamp, Object timeType, Object reserved)
		{
			this.barCode = barCode;
			this.symbology = symbology;
			this.timeStamp = timeStamp;
			this.timeType = timeType;
			this.reserved = reserved;
		}
	}
	/// <summary>
	/// ClassInterfaceType.None exposes only the implemented event interface to COM, not a generated
	/// class interface.
	/// </summary>
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	public class AxBcsConnEventMulticaster : BcsCtlLib._IBcsConnEvents
	{
		/// <summary>
		/// The control that raises the .NET events; it is set once in the constructor.
		/// </summary>
		private AxBcsConn parent;
		
		public AxBcsConnEventMulticaster(AxBcsConn parent)
		{
			this.parent = parent;
		}
		
		public virtual void Click()
		{
			// The hosting control is passed as sender, not the multicaster, so handlers see the
			// control they subscribed to.
			parent.RaiseOnClickEvent(parent, new EventArgs());
		}
		
		/// <summary>
		/// Called by the COM control; the parameters are passed by reference, so changes made by
		/// handlers can flow back to it.
		/// </summary>
		public virtual void BarCode(ref Object barCode, ref Object symbology, ref Object timeStamp, ref Object timeType, ref Object reserved)
		{
			// Copies the incoming values into an event-args object so managed handlers can read
			// and overwrite them.
			_IBcsConnEvents_BarCodeEvent e = new _IBcsConnEvents_BarCodeEvent(barCode, symbology, timeStamp, timeType, reserved);
			parent.RaiseOnBarCode(parent, e);
			// Writes back whatever the handlers left in the args; for example, if a handler sets
			// e.barCode to a different value, the control receives that value through the ref
			// parameter.
			barCode = e.barCode;
			symbology = e.symbology;
			timeStamp = e.timeStamp;
			timeType = e.timeType;
			reserved = e.reserved;
		}
	}

	
	/// <summary>
	/// Handler signature for BarCode; it receives the hosting control as sender and the mutable
	/// event-args object.
	/// </summary>
	public delegate void _IBcsConnEvents_BarCodeEventHandler(object sender, _IBcsConnEvents_BarCodeEvent e);
}
