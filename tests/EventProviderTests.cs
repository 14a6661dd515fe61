/*
 * Tests the provider around a control by counting how often two handlers run. Each test subscribes
 * handlers, then removes them, disposes the provider, or lets it be collected, and raises OnComm
 * on the control. The tests check that each handler runs once per raise only while it stays
 * subscribed.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MSCommLib;
using Xunit;

public class EventProviderTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own control, provider and
    /// zeroed counters.
    /// </summary>
    private readonly MSCommControl control = new MSCommControl();
    private readonly _DCMSCommCtrlEvents_Event comm;
    private int first;
    private int second;

    public EventProviderTests()
    {
        this.comm = this.CreateProvider();
    }

    private _DCMSCommCtrlEvents_Event CreateProvider()
    {
        Type providerType = typeof(_DCMSCommCtrlEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
        return (_DCMSCommCtrlEvents_Event) Activator.CreateInstance(providerType, this.control);
    }

    private void First()
    {
        ++this.first;
    }

    private void Second()
    {
        ++this.second;
    }

    [Fact]
    public void SubscribedHandlersEachRunOncePerOnComm()
    {
        this.comm.OnComm += this.First;
        this.comm.OnComm += this.Second;
        this.control.RaiseOnComm();
        this.control.RaiseOnComm();
        Assert.Equal(2, this.first);
        Assert.Equal(2, this.second);
    }

    [Fact]
    public void UnsubscribeUnadvisesOnlyThatHandler()
    {
        this.comm.OnComm += this.First;
        this.comm.OnComm += this.Second;
        this.comm.OnComm -= this.First;
        // Removes a lambda that was never added, which must not throw or disturb Second's
        // subscription.
        this.comm.OnComm -= () => { };
        this.control.RaiseOnComm();
        Assert.Equal(0, this.first);
        // The single raise reaches only Second: first stays 0 and second becomes 1.
        Assert.Equal(1, this.second);
    }

    [Fact]
    public void DisposeUnadvisesEverySink()
    {
        this.comm.OnComm += this.First;
        this.comm.OnComm += this.Second;
        ((IDisposable) this.comm).Dispose();
        this.control.RaiseOnComm();
        Assert.Equal(0, this.first);
        Assert.Equal(0, this.second);
    }

    [Fact]
    public void CollectedProviderUnadvisesEverySink()
    {
        this.SubscribeThroughDroppedProvider();
        GC.Collect();
        // Waits until the provider's finalizer, and so UnadviseAll, has finished before OnComm is
        // raised.
        GC.WaitForPendingFinalizers();
        this.control.RaiseOnComm();
        Assert.Equal(0, this.first);
    }

    /// <summary>
    /// Prevents inlining so the provider created here lives only in this call's frame and is
    /// unreachable once it returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SubscribeThroughDroppedProvider()
    {
        this.CreateProvider().OnComm += this.First;
    }
}
