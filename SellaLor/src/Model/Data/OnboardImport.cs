/*
 * Import state and phase enums both number from 1, so default value 0 matches no member.
 */
using Newtonsoft.Json;

namespace SellaLor.Model.Data
{
    public enum OnboardImportState
    {
        IDLE = 1,
        ACTIVE,
        INVALID,
        SUCCESS,
        ERROR, 

        UNKNOWN,    // sellalor custom
    }

    public enum OnboardImportPhase
    {
        INIT = 1,
        QUEUE,
        IMPORT,
        DATASTORE,
        INDEX,
        FINAL
    }
}
