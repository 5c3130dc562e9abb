/*
 * Provides one shared Random, created on the first GetInstance call under a lock with a double
 * null check; the subclass adds nothing else to Random.
 */
using System;

namespace BleAgent.Test
{
    public class MyRandom:Random
    {
        #region mInstance
        private static readonly object locker = new object();
        private static MyRandom mInstance;
        public static MyRandom GetInstance()
        {
            if (mInstance == null)
            {
                lock (locker)
                {
                    if (mInstance == null)
                    {
                        mInstance = new MyRandom();
                    }
                }
            }
            return mInstance;
        }
        #endregion
    }
}
