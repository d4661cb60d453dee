/*
 * Holds the numeric codes shared by the server toolkit and its callbacks. These are HRESULT
 * results, with helpers that test their sign bit, and byte constants for client notifications,
 * access rights, I/O modes, OPC DA qualities, client kinds and transaction kinds.
 */
namespace Calrito.OPCToolbox.Server
{
    /// <summary>
    /// The HRESULT codes the toolkit and the callbacks answer with.
    /// </summary>
    public static class EnumResultCode
    {
        public const uint S_OK = 0x00000000;
        public const uint S_FALSE = 0x00000001;
        public const uint E_FAIL = 0x80004005;
        public const uint E_UNEXPECTED = 0x8000FFFF;

        public static bool SUCCEEDED(uint result)
        {
            // A result counts as success when bit 31 is clear, so S_FALSE (1) succeeds just like
            // S_OK, while E_FAIL (0x80004005) and E_UNEXPECTED (0x8000FFFF) fail.
            return (result & 0x80000000) == 0;
        }

        public static bool FAILED(uint result)
        {
            return !SUCCEEDED(result);
        }
    }

    public static class Constants
    {
        public const System.Int16 OTS_VERSION_100 = 100;
        public const System.Byte OTBN_CLIENT_CREATE = 1;
        public const System.Byte OTBN_CLIENT_DESTROY = 2;
        public const System.Byte OTBN_CLIENT_LOGON = 3;
        public const System.Byte OTBN_CLIENT_LOGOFF = 4;
    }

    public static class EnumApplicationType
    {
        public const System.Byte EXECUTABLE = 1;
    }

    public static class EnumAccessRights
    {
        public const System.Byte READABLE = 1;
        public const System.Byte WRITEABLE = 2;
        /// <summary>
        /// READWRITEABLE equals the bitwise OR of the two values above (1 | 2 = 3).
        /// </summary>
        public const System.Byte READWRITEABLE = 3;
    }

    public static class EnumIoMode
    {
        public const System.Byte NONE = 0;
        public const System.Byte REPORT = 2;
    }

    /// <summary>
    /// The OPC DA quality codes.
    /// </summary>
    public static class EnumQuality
    {
        /// <summary>
        /// In OPC DA the top two bits give the main quality (0xC0 good, 0x40 uncertain, 0x00 bad),
        /// and the failure codes here are bad sub-statuses with those bits clear.
        /// </summary>
        public const System.Byte BAD = 0x00;
        public const System.Byte DEVICE_FAILURE = 0x0C;
        public const System.Byte SENSOR_FAILURE = 0x10;
        public const System.Byte LAST_KNOWN = 0x14;
        public const System.Byte COMM_FAILURE = 0x18;
        public const System.Byte UNCERTAIN = 0x40;
        public const System.Byte GOOD = 0xC0;
    }

    public static class EnumClientType
    {
        public const System.Byte DA = 1;
        public const System.Byte XMLDA = 2;
    }

    public static class EnumTransactionType
    {
        public const System.Byte READ = 1;
        public const System.Byte WRITE = 2;
    }
}
