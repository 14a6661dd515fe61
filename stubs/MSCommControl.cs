// Stand-in for the MSComm ActiveX control (MSCOMM32.OCX), which only runs on Windows' COM runtime.
// It offers the control's connection point for _DCMSCommCtrlEvents and raises OnComm on the sinks advised there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using MSCommLib;

public class MSCommControl : IConnectionPointContainer, IConnectionPoint
{
    private readonly Dictionary<int, object> sinks = new Dictionary<int, object>();
    private int lastCookie;

    public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
    {
        // An unknown interface gives null in this stub, whereas COM's FindConnectionPoint fails
        // with CONNECT_E_NOCONNECTION.
        ppCP = riid == typeof(_DCMSCommCtrlEvents).GUID ? this : null;
    }

    public void Advise(object pUnkSink, out int pdwCookie)
    {
        pdwCookie = ++this.lastCookie;
        this.sinks.Add(pdwCookie, pUnkSink);
    }

    public void Unadvise(int dwCookie)
    {
        this.sinks.Remove(dwCookie);
    }

    public void RaiseOnComm()
    {
        foreach (object sink in this.sinks.Values.ToArray())
        {
            ((_DCMSCommCtrlEvents) sink).OnComm();
        }
    }

    public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
    {
        throw new NotImplementedException();
    }

    public void GetConnectionInterface(out Guid pIID)
    {
        throw new NotImplementedException();
    }

    public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
    {
        throw new NotImplementedException();
    }

    public void EnumConnections(out IEnumConnections ppEnum)
    {
        throw new NotImplementedException();
    }
}
