/*
 * Creates the control, looks up its event provider type through the ComEventInterfaceAttribute on
 * the event interface, and builds that provider around the control. It then subscribes two
 * counting handlers and raises OnComm three times: with both handlers, after removing the first,
 * and after disposing the provider. Finally it prints how often each handler ran.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using MSCommLib;

public static class Program
{
    public static void Main()
    {
        MSCommControl control = new MSCommControl();
        Type providerType = typeof(_DCMSCommCtrlEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
        _DCMSCommCtrlEvents_Event comm = (_DCMSCommCtrlEvents_Event) Activator.CreateInstance(providerType, control);
        int first = 0;
        int second = 0;
        // Kept in a variable so that the same delegate can be removed later, which the inline
        // lambda below cannot be.
        _DCMSCommCtrlEvents_OnCommEventHandler firstHandler = () => Console.WriteLine("first handler: OnComm #" + ++first);
        comm.OnComm += firstHandler;
        comm.OnComm += () => Console.WriteLine("second handler: OnComm #" + ++second);
        control.RaiseOnComm();
        comm.OnComm -= firstHandler;
        Console.WriteLine("removed the first handler");
        control.RaiseOnComm();
        ((IDisposable) comm).Dispose();
        Console.WriteLine("disposed the provider");
        // The tests expect Dispose to unadvise every sink, so this raise should reach neither
        // handler.
        control.RaiseOnComm();
        Console.WriteLine("OnComm reached the first handler " + first + " times, the second " + second + " times");
    }
}
