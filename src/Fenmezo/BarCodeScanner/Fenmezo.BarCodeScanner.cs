/*
 * Defines a callback type taking a context pointer, an event kind and an event-data pointer,
 * returning uint.
 */
using System;
using System.Windows.Forms;
using FW = System.Windows.Forms;

namespace Fenmezo.BarCodeScanner
{
  public delegate uint EventCallback (IntPtr pvParam, Scanner.EventType eventType, IntPtr pEvent);
  
}
