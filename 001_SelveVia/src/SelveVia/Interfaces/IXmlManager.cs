/*
 * Declares XML string serialization through an out parameter, deserialization, and a generic Clone
 * returning the same type.
 */
namespace SelveVia.Interfaces
{
    public interface IXmlManager
    {
        T XmlDeserializeFromString<T>(string stringToDeserialize);
        void XmlSerialize(object objectToSerialize, out string stringToSerializeTo);
        T Clone<T>(T objectToClone);
    }
}
