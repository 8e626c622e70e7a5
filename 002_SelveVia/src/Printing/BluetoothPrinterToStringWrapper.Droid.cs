/*
 * Wraps a Bluetooth device, or a bare label when there is no device, so that a list can show it
 * through ToString as "name (address)" or as the given text.
 */
using Android.Bluetooth;

namespace SelveVia.Printing
{
    public class BluetoothPrinterToStringWrapper
    {
        public BluetoothDevice BackingObject { get; private set; }
        public string Description { get; private set; }

        public BluetoothPrinterToStringWrapper(BluetoothDevice backingObject)
        {
            BackingObject = backingObject;
            // The null-conditional access keeps a null device from throwing; with a null device
            // the text becomes " ()".
            Description = $"{BackingObject?.Name} ({BackingObject?.Address})";
        }

        public BluetoothPrinterToStringWrapper(string description)
        {
            BackingObject = null;
            Description = description;
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
