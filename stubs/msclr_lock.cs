// Stand-in for msclr::lock of the C++/CLI support library (<msclr/lock.h>): a scoped lock on an
// object's monitor that can be released and acquired again inside its scope.
using System;
using System.Threading;

namespace msclr
{
    internal sealed class @lock : IDisposable
    {
        private readonly object mTarget;
        private bool mHeld;

        public @lock(object target)
        {
            mTarget = target;
            acquire();
        }

        public void acquire()
        {
            Monitor.Enter(mTarget);
            mHeld = true;
        }

        public void release()
        {
            mHeld = false;
            Monitor.Exit(mTarget);
        }

        public void Dispose()
        {
            if (mHeld)
            {
                release();
            }
        }
    }
}
