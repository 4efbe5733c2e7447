/*
 * Declares the Windows SetServiceStatus call, so a service can report its state to the service
 * control manager.
 */
using System;
using System.Runtime.InteropServices;

namespace BrireRex.Service {
    public class ZionServiceStatus {

        [DllImport("advapi32.dll", SetLastError = true), ]
        public static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);
	}
}
