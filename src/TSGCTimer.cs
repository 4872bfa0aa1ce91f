/*
 * Runs garbage collections through TSAppDomainManager.DoSynchronousGCForCOMObjectDestruction on
 * thread-pool timers: TSGCTimer repeats at a set interval, and TSDoAsyncGCTimer fires once after a
 * delay.
 */
using System.Threading;

namespace DotNetAdapterManagedSupport
{
    // Collects garbage every Interval milliseconds while Interval is greater than zero.
    internal class TSGCTimer
    {
        private Timer mTimer;
        private int mInterval;

        public TSGCTimer()
        {
            // The timer is created without a schedule, so nothing runs until Interval is set above
            // zero.
            mTimer = new Timer(OnTimerExpired);
            mInterval = 0;
        }

        public int Interval
        {
            get { return mInterval; }
            set
            {
                lock (this)
                {
                    mInterval = value;
                    // Due time and period are equal, so Interval = 100 runs a collection after 100
                    // ms and every 100 ms after that; 0 or less stops the timer.
                    int dueTime = (value > 0) ? value : Timeout.Infinite;
                    mTimer.Change(dueTime, dueTime);
                }
            }
        }

        private static void OnTimerExpired(object state)
        {
            TSAppDomainManager.DoSynchronousGCForCOMObjectDestruction();
        }
    }

    // Collects garbage once, when a delay has passed. A request while one is pending adds no second one.
    internal class TSDoAsyncGCTimer
    {
        private Timer mTimer;
        private bool mGCPending;

        public TSDoAsyncGCTimer()
        {
            mTimer = new Timer(OnTimerExpired);
            mGCPending = false;
        }

        public void DoOneTimeGCAfterTimeExpires(int delayInMS)
        {
            lock (this)
            {
                if (mGCPending)
                {
                    return;
                }

                mGCPending = true;
                mTimer.Change(delayInMS, Timeout.Infinite);
            }
        }

        private void OnTimerExpired(object state)
        {
            lock (this)
            {
                // The flag is cleared before collecting, so a request made during the collection
                // schedules another one. Example: requests at 0 and 50 ms with a 100 ms delay give
                // a single collection at about 100 ms.
                mGCPending = false;
            }

            TSAppDomainManager.DoSynchronousGCForCOMObjectDestruction();
        }
    }
}
