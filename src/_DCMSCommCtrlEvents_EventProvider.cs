/*
 * Forwards subscriptions to the explicitly implemented OnComm event onto add_OnComm and
 * remove_OnComm. The finalizer calls UnadviseAll, which holds a lock on the provider, unadvises
 * each sink helper's cookie on the connection point, and then releases that point.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MSCommLib
{
    internal sealed partial class _DCMSCommCtrlEvents_EventProvider
    {
        /// <summary>
        /// Because this is an explicit interface implementation, callers can subscribe only through
        /// a _DCMSCommCtrlEvents_Event reference.
        /// </summary>
        event _DCMSCommCtrlEvents_OnCommEventHandler _DCMSCommCtrlEvents_Event.OnComm
        {
            add
            {
                this.add_OnComm(value);
            }
            remove
            {
                this.remove_OnComm(value);
            }
        }

        /// <summary>
        /// Lets a provider that nobody holds stop its sinks from receiving OnComm, as
        /// CollectedProviderUnadvisesEverySink checks.
        /// </summary>
        ~_DCMSCommCtrlEvents_EventProvider()
        {
            this.UnadviseAll();
        }

        private void UnadviseAll()
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                    return;
                foreach (_DCMSCommCtrlEvents_SinkHelper ctrlEventsSinkHelper in this.m_aEventSinkHelpers)
                    this.m_ConnectionPoint.Unadvise(ctrlEventsSinkHelper.m_dwCookie);
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs in finally, so the early return at a null connection point still releases
                // the lock.
                Monitor.Exit(this);
            }
        }
    }
}
