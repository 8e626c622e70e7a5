/*
 * Result of a printer connection attempt. The two static properties each return a new instance
 * with Succeeded set, and ConnectionIdentifier holds an error code whose values are bit values, so
 * several causes can be combined in one field.
 */
namespace IxleRia.ErrorHandling
{
    public class PrinterConnectionResponse : SelveVia.ErrorHandling.GeneralResponse
    {
        public static PrinterConnectionResponse SuccessfulResponse
        {
            get
            {
                return new PrinterConnectionResponse()
                {
                    Succeeded = true
                };
            }
        }

        public static PrinterConnectionResponse UnsuccessfulResponse
        {
            get
            {
                return new PrinterConnectionResponse()
                {
                    Succeeded = false
                };
            }
        }
        public enum ConnectionErrorType
        {
            None = 0,
            // Error types
            NoBluetooth = 1 << 0, // 1
            NoWifi = 1 << 1, // 2
            /// <summary>
            /// Value 3 is NoBluetooth (1) OR NoWifi (2), so one value reports both radios missing.
            /// </summary>
            NoBluetoothOrWifi = 1 << 0 | 1 << 1, // 3
            NoData = 1 << 2, // 4
            NoPrinterDetected = 1 << 3 // 8
        }

        public ConnectionErrorType ConnectionIdentifier;
    }
}
