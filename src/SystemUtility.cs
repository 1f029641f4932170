using System.Threading;

namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// System helpers of the sub agent process
    /// </summary>
    public static class SystemUtility
    {
        /// <summary>
        /// Named mutex that this process holds while it is the running instance
        /// </summary>
        private static Mutex _singleInstanceMutex;

        /// <summary>
        /// Method to take the machine-wide named mutex of the application
        /// </summary>
        /// <param name="mutexName">Name of the mutex</param>
        /// <returns>true when this process now holds it, false when another instance does</returns>
        public static bool IsFirstInstance(string mutexName)
        {
            Mutex mutex = new Mutex(true, @"Global\" + mutexName, out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return false;
            }
            _singleInstanceMutex = mutex;
            return true;
        }

        /// <summary>
        /// Method to release the named mutex; does nothing when this process doesn't hold it
        /// </summary>
        public static void ReleaseMutex()
        {
            if (_singleInstanceMutex != null)
            {
                _singleInstanceMutex.ReleaseMutex();
                _singleInstanceMutex.Dispose();
                _singleInstanceMutex = null;
            }
        }
    }
}
