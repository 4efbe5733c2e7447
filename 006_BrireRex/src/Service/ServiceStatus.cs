/*
 * Declares service state codes 1 to 4 and a struct of seven int-sized fields, with the current
 * state typed as that enum, for describing a service's status.
 */
namespace BrireRex.Service
{
    public enum ServiceState
    {
        SERVICE_STOPPED = 0x00000001,
        SERVICE_START_PENDING = 0x00000002,
        SERVICE_STOPT_PENDING = 0x00000003,
        SERVICE_RUNNING = 0x00000004,
    }

    public struct ServiceStatus
    {
        public int dwServiceType;
        public ServiceState dwCurrentState;
        public int dwControlsAccepted;
        public int dwWin32ExitCode;
        public int dwServiceSpecificExitCode;
        public int dwCheckPoint;
        public int dwWaitHint;
    };
}
