/*
 * Status values for a patching flow: maintenance state, download progress, the version-check
 * outcome, and the step reached, from ready through package and patch to finish.
 */
namespace RalviLia
{
    public enum eMAINTENANCE_STATUS
    {
        NOT_LOADING = 0,
        STATUS_ON,
        STATUS_OFF,
    }

    public enum ePATCHDOWNLOAD_STATUS
    {
        DOWN_INIT = 0,
        DOWN_PROCESS,
        DOWN_SUCCESS,
        DOWN_FAILED,
        DOWN_RETRY,
        DOWN_RECONNECT,
    }

    public enum ePATCHINFO_STATUS
    {
        COMPLETED = 0,
        NOTMATCH_PACKAGE,
        NOTMATCH_APPVER,
        NOTMATCH_PATCHVER,
    }

    public enum ePATCHINFO_STEP
    {
        READY = 0,
        PACKAGE,
        PATCH,
        FINISH,
    }
}
