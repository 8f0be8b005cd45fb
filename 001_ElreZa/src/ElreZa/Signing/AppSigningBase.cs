/*
 * Checks a file's digital signature through the Windows WinVerifyTrust function. VerifyFile builds
 * a file-info struct and a trust-data struct on the stack and points the second at the first. It
 * calls WinVerifyTrust once to verify and again to close the verification state, then frees the
 * unmanaged copy of the path. VerifyFileWithDefaults supplies a fixed set of TrustFlags. The
 * native result comes back as a TrustResult.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A wrapper to <code>WinTrust.dll</code>'s functions.
/// </summary>
internal static class WinTrustNative
{
    #region Constants

    /// <summary>
    /// These constants are written into WinTrustData to request no UI and a file-based subject, and
    /// to select the verify step or the close step.
    /// </summary>
    private const int UI_CHOICE_NONE = 2;
    private const int UNION_CHOICE_FILE = 1;
    private const int STATE_ACTION_VERIFY = 1;
    private const int STATE_ACTION_CLOSE = 2;

    private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

    private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

    #endregion

    #region Structs

    /// <summary>
    /// Sequential layout keeps fields in declaration order, which must match the native structure;
    /// reordering or inserting fields would corrupt the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WinTrustFileInfo
    {
        public int structSize;
        public IntPtr filePathPointer;
        public IntPtr fileHandle;
        public IntPtr knownSubject;
    }

    [StructLayout(LayoutKind.Sequential)]
    private unsafe struct WinTrustData
    {
        public int structSize;
        public IntPtr policyCallbackData;
        public IntPtr sipCallbackData;
        public int uiChoice;
        public int revocationChecks;
        public int unionChoice;
        /// <summary>
        /// Raw pointer to a stack local in VerifyFile, valid only while that call runs.
        /// </summary>
        public WinTrustFileInfo* fileInfo;
        public int stateAction;
        public IntPtr stateData;
        public IntPtr urlReference;
        public TrustFlags providerFlags;
        public int uiContext;
        public IntPtr signatureSettings;
    }

    /// <summary>
    /// Flags to configure <see cref="WinTrustData"/>.
    /// </summary>
    [Flags]
    public enum TrustFlags : int
    {
        Option1 = 1,
        Option2 = 2,
        Option3 = 4,
        Option4 = 16,
        Option5 = 32,
        Option6 = 64,
        Option7 = 128,
        [Obsolete("Not supported.")]
        Option8 = 256,
        Option9 = 512,
        Option10 = 1024,
        Option11 = 2048,
        Option12 = 4096,
        Option13 = 8192,
        Option14 = 16384,
    }

    #endregion

    #region Import P/Invokes

    /// <summary>
    /// Takes raw pointers, so callers must pass addresses that stay valid for the whole call; in
    /// VerifyFile both are stack locals.
    /// </summary>
    [DllImport("wintrust.dll", EntryPoint = "WinVerifyTrust")]
    private static extern unsafe TrustResult WinVerifyTrust(IntPtr hWnd, Guid* actionId, WinTrustData* winTrustData);

    #endregion

    #region Methods

    /// <summary>
    /// Verifies an application's signature. 
    /// </summary>
    /// <param name="flags">A flag to change the trust checking procedure. <see cref="TrustFlags"/>.</param>
    /// <param name="filePath">The file path to be checked.</param>
    public static unsafe TrustResult VerifyFile(TrustFlags flags, string filePath)
    {
        // Default-initialising both structs zeroes every field not set below. It also leaves
        // filePathPointer as IntPtr.Zero if the allocation fails.
        WinTrustFileInfo fileInfo = default;
        WinTrustData data = default;
        try
        {
            // Set the file path.
            fileInfo.structSize = Marshal.SizeOf(typeof(WinTrustFileInfo));
            // The path is copied to unmanaged memory, which the outer finally frees.
            fileInfo.filePathPointer = Marshal.StringToHGlobalAuto(filePath);

            // Initialize the object.
            data.structSize = Marshal.SizeOf(typeof(WinTrustData));
            data.uiChoice = UI_CHOICE_NONE;
            data.unionChoice = UNION_CHOICE_FILE;
            data.revocationChecks = 1;
            data.fileInfo = &fileInfo;
            data.stateAction = STATE_ACTION_VERIFY;
            data.providerFlags = flags;
            data.uiContext = 1;

            // The static readonly GUID is copied to a local because its address is taken below,
            // and a local needs no pinning.
            Guid action = WINTRUST_ACTION_GENERIC_VERIFY_V2;
            try
            {
                // Invoke the WinVerifyTrust function.
                return WinVerifyTrust(IntPtr.Zero, &action, &data);
            }
            finally
            {
                // Clean up the unmanaged stuff.
                data.stateAction = STATE_ACTION_CLOSE;
                // The close call reuses the same data with STATE_ACTION_CLOSE so the state from
                // the verify call is released. Its result is discarded, and the verify result is
                // still what is returned.
                WinVerifyTrust(IntPtr.Zero, &action, &data);
            }
        }
        finally
        {
            // Runs even if a WinVerifyTrust call throws, so the path copy is released on every
            // path out of the method.
            Marshal.FreeHGlobal(fileInfo.filePathPointer);
        }
    }

    /// <summary>
    /// Verifies an application's signature.
    /// </summary>
    /// <param name="filePath">The file path to be checked.</param>
    public static TrustResult VerifyFileWithDefaults(string filePath)
    {
        // The flag values are ORed into one bit mask, and this combination is fixed here.
        return VerifyFile(TrustFlags.Option6 | TrustFlags.Option12 | TrustFlags.Option13 | TrustFlags.Option14, filePath);
    }

    #endregion

    #region Enum

    /// <summary>
    /// Because the enum is int-backed, a returned code that is not listed here still comes back as
    /// its raw numeric value.
    /// </summary>
    public enum TrustResult : int
    {
        ErrorCode01 = unchecked((int)0x80096001),
        ErrorCode02 = unchecked((int)0x80096002),
        ErrorCode03 = unchecked((int)0x80096003),
        ErrorCode04 = unchecked((int)0x80096004),
        ErrorCode05 = unchecked((int)0x80096005),
        ErrorCode06 = unchecked((int)0x80096010),
        ErrorCode07 = unchecked((int)0x80096019),
        ErrorCode08 = unchecked((int)0x800B0001),
        ErrorCode09 = unchecked((int)0x800B0002),
        ErrorCode10 = unchecked((int)0x800B0003),
        ErrorCode11 = unchecked((int)0x800B0004),
        ErrorCode12 = unchecked((int)0x800B0100),
        ErrorCode13 = unchecked((int)0x800B0101),
        ErrorCode14 = unchecked((int)0x800B0102),
        ErrorCode15 = unchecked((int)0x800B0103),
        ErrorCode16 = unchecked((int)0x800B0104),
        ErrorCode17 = unchecked((int)0x800B0105),
        ErrorCode18 = unchecked((int)0x800B0106),
        ErrorCode19 = unchecked((int)0x800B0107),
        ErrorCode20 = unchecked((int)0x800B0108),
        ErrorCode21 = unchecked((int)0x800B0109),
        ErrorCode22 = unchecked((int)0x800B010A),
        ErrorCode23 = unchecked((int)0x800B010B),
        ErrorCode24 = unchecked((int)0x800B010C),
        ErrorCode25 = unchecked((int)0x800B010D),
        ErrorCode26 = unchecked((int)0x800B010E),
        ErrorCode27 = unchecked((int)0x800B0110),
        ErrorCode28 = unchecked((int)0x800B0111),
        ErrorCode29 = unchecked((int)0x800B0112),
        ErrorCode30 = unchecked((int)0x800B0113),
        ErrorCode31 = unchecked((int)0x800B0114),
        ResultCode0 = 0,
        ResultCode1 = 1,
        ResultCode2 = 2,
        ResultCode3 = 3,
        ResultCode4 = 4,
    }

    #endregion
}
