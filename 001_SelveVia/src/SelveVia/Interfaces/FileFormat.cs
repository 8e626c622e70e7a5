/*
 * Lists two file formats, XML and JSON, with the fixed integer values zero and one.
 */
namespace SelveVia.Interfaces
{
    public enum FileFormat
    {
        Xml = 0,
        Json = 1
    }
}
