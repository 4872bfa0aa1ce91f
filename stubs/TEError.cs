// Stand-in for the TestStand engine's error codes (TEError), which the engine's headers define.
// Only the codes that this module raises are declared.

namespace DotNetAdapterManagedSupport
{
    public enum TEError
    {
        kTEErrorOperationFailed = -17500,
        ErrInvalidArg = -17501,
        TE_MP_ENGINE_FAILED_TO_LOAD_ASM = -17502
    }
}
