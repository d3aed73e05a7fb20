/*
 * Makes task IDs from the first eight bytes of a new GUID.
 */
using System;

namespace ixvatro.synclient.repository.model
{
    public static class TaskIdGen
    {
        public static long NextId()
        {
            return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
        }
    }
}
