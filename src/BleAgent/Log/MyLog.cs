using System.Diagnostics;

namespace BleAgent.Log
{
    public static class MyLog
    {
        /// <summary>
        /// Write one line to the debug log; isSentData marks the data a write gave back.
        /// </summary>
        public static void ShowLine(string message, bool isSentData = false)
        {
            // The second argument is the category that Debug.WriteLine puts before the message.
            // Output exists only in builds with DEBUG defined.
            Debug.WriteLine(message, isSentData ? "BleAgent sent" : "BleAgent");
        }
    }
}
