/*
 * Hands out sync IDs seeded from the clock, each call returning one more, atomically across
 * threads.
 */
using System;
using System.Threading;

namespace ixvatro.synclient.repository.model
{
    public static class SyncIdGen
    {
        private static long id = DateTime.Now.Ticks;

        public static long NextId()
        {
            return Interlocked.Increment(ref id);
        }
    }
}
