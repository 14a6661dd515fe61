/*
 * Declares COM interop types for a communications control and routes its OnComm event from COM to
 * .NET delegates. Adding a handler through the event provider finds the connection point for the
 * event dispinterface once and then advises one new sink helper per handler, keeping each sink
 * with its cookie in a list. When the COM source fires OnComm on a sink, the sink calls its stored
 * delegate. Removing a handler unadvises the first matching sink, and removing the last one
 * releases the connection point so the next add starts over. Adding and removing lock on the
 * provider instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace MSCommLib
{
    [TypeLibType((short)16)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DCMSCommCtrlEvents_SinkHelper :
      _DCMSCommCtrlEvents
    {
        /// <summary>
        /// Stays null until add_OnComm sets it after Advise returns, so a callback arriving in
        /// between does nothing.
        /// </summary>
        public _DCMSCommCtrlEvents_OnCommEventHandler m_OnCommDelegate;
        /// <summary>
        /// Cookie from Advise; remove_OnComm passes it to Unadvise to detach exactly this sink.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Copying the field to a local first means the delegate cannot become null between the
        /// check and the call.
        /// </summary>
        public void OnComm()
        {
            _DCMSCommCtrlEvents_OnCommEventHandler commDelegate = this.m_OnCommDelegate;
            if (commDelegate == null)
              return;
            commDelegate();
        }

        internal _DCMSCommCtrlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnCommDelegate = (_DCMSCommCtrlEvents_OnCommEventHandler) null;
        }
    }

    /// <summary>
    /// This is a dispinterface, so the COM source calls OnComm by DispId 1; its GUID is the IID
    /// that Init looks up with FindConnectionPoint.
    /// </summary>
    [ComImport]
    [Guid("648A5602-2C6E-101B-82B6-000000000014")]
    [InterfaceType((short)2)]
    public interface _DCMSCommCtrlEvents
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnComm();
    }

    internal sealed partial class _DCMSCommCtrlEvents_EventProvider :
      _DCMSCommCtrlEvents_Event,
      IDisposable
    {
        /// <summary>
        /// Set from the constructor argument; the cast throws InvalidCastException if that object
        /// is not a connection point container.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// One sink helper per added handler, in the order the handlers were added; null until Init
        /// runs or after the last handler is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Runs only when no connection point is held, so it also starts a fresh, empty sink list.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint cp = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
            Guid riid = typeof(_DCMSCommCtrlEvents).GUID;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out cp);
            this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) cp;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_OnComm(_DCMSCommCtrlEvents_OnCommEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _DCMSCommCtrlEvents_SinkHelper ctrlEventsSinkHelper = new _DCMSCommCtrlEvents_SinkHelper();
                int pdwCookie = 0;
                // Advise comes before the delegate and cookie are stored on the sink.
                this.m_ConnectionPoint.Advise((object) ctrlEventsSinkHelper, out pdwCookie);
                ctrlEventsSinkHelper.m_dwCookie = pdwCookie;
                ctrlEventsSinkHelper.m_OnCommDelegate = handler;
                this.m_aEventSinkHelpers.Add((object) ctrlEventsSinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Delegate equality compares target and method, and only the first match is removed, so a
        /// handler added twice must be removed twice.
        /// </summary>
        public void remove_OnComm(_DCMSCommCtrlEvents_OnCommEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // If nothing was ever added, or everything has been removed, the list is null and
                // there is nothing to detach.
                if (this.m_aEventSinkHelpers == null)
                    return;
                int count = this.m_aEventSinkHelpers.Count;
                int index = 0;
                if (0 >= count)
                    return;
                do
                {
                    _DCMSCommCtrlEvents_SinkHelper ctrlEventsSinkHelper = (_DCMSCommCtrlEvents_SinkHelper) this.m_aEventSinkHelpers[index];
                    if (ctrlEventsSinkHelper.m_OnCommDelegate != null && ((Delegate) ctrlEventsSinkHelper.m_OnCommDelegate).Equals((object) handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(ctrlEventsSinkHelper.m_dwCookie);
                        // count was read before RemoveAt, so a value of 1 means the list is now
                        // empty; clearing both fields makes the next add_OnComm call Init again.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject((object) this.m_ConnectionPoint);
                            this.m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint) null;
                            this.m_aEventSinkHelpers = (System.Collections.ArrayList) null;
                        }
                        break;
                    }
                    ++index;
                }
                while (index < count);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the object; the connection point is not looked up until the first handler is
        /// added.
        /// </summary>
        public _DCMSCommCtrlEvents_EventProvider(object objectWithEvents) => this.m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) objectWithEvents;

        /// <summary>
        /// After the sinks are unadvised, SuppressFinalize tells the runtime not to finalize this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            this.UnadviseAll();
            GC.SuppressFinalize((object) this);
        }
    }

    /// <summary>
    /// The members are extern and are supplied by the runtime's COM wrapper; ComSourceInterfaces
    /// names the dispinterface whose events this class raises.
    /// </summary>
    [ComImport]
    [TypeLibType((short)34)]
    [ComSourceInterfaces("MSCommLib._DCMSCommCtrlEvents\0\0")]
    [Guid("648A5600-2C6E-101B-82B6-000000000014")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MSCommClass : _DCMSCommCtrl, MSComm, _DCMSCommCtrlEvents_Event
    {
        [TypeLibFunc((short)64)]
        [DispId(-552)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        public virtual extern void AboutBox();

        public virtual extern event _DCMSCommCtrlEvents_OnCommEventHandler OnComm;
    }

    /// <summary>
    /// Takes no arguments, so a handler learns nothing from the call itself about which event
    /// occurred.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DCMSCommCtrlEvents_OnCommEventHandler();

    /// <summary>
    /// ComEventInterface makes the runtime implement this interface's event add and remove through
    /// _DCMSCommCtrlEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_DCMSCommCtrlEvents), typeof(_DCMSCommCtrlEvents_EventProvider))]
    [TypeLibType((short)16)]
    [ComVisible(false)]
    public interface _DCMSCommCtrlEvents_Event
    {
        event _DCMSCommCtrlEvents_OnCommEventHandler OnComm;
    }

    /// <summary>
    /// CoClass lets C# code write new MSComm() and get an MSCommClass instance.
    /// </summary>
    [ComImport]
    [Guid("648A5601-2C6E-101B-82B6-000000000014")]
    [CoClass(typeof(MSCommClass))]
    public interface MSComm : _DCMSCommCtrl, _DCMSCommCtrlEvents_Event
    {
    }

    [Guid("648A5601-2C6E-101B-82B6-000000000014")]
    [TypeLibType((short)16)]
    [ComImport]
    [InterfaceType((short)2)]
    public interface _DCMSCommCtrl
    {
        [DispId(-552)]
        [TypeLibFunc((short)64)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
    }

    /// <summary>
    /// These values match the HiddenHSConstants members one for one, from 0 to 3.
    /// </summary>
    [Guid("72F05B40-B530-101B-82B6-000000000014")]
    public abstract class HandshakeConstants
    {
        public const short comNone = 0;
        public const short comXOnXoff = 1;
        public const short comRTS = 2;
        public const short comRTSXOnXOff = 3;
    }

    [TypeLibType((short)16)]
    public enum HiddenHSConstants
    {
        NoHandshaking = 0,
        XonXoff = 1,
        RtsCts = 2,
        XonXoffAndRtsCts = 3,
    }

    public enum OnCommConstants
    {
        comEvSend = 1,
        comEvReceive = 2,
        comEvCTS = 3,
        comEvDSR = 4,
        comEvCD = 5,
        comEvRing = 6,
        comEvEOF = 7,
    }

    /// <summary>
    /// The codes are not contiguous: 1005 has no member.
    /// </summary>
    public enum ErrorConstants
    {
        comBreak = 1001, // 0x000003E9
        comCTSTO = 1002, // 0x000003EA
        comDSRTO = 1003, // 0x000003EB
        comFrame = 1004, // 0x000003EC
        comOverrun = 1006, // 0x000003EE
        comCDTO = 1007, // 0x000003EF
        comRxOver = 1008, // 0x000003F0
        comRxParity = 1009, // 0x000003F1
        comTxFull = 1010, // 0x000003F2
    }
}
