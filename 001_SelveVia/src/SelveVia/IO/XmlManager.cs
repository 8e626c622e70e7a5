using System.IO;
using System.Xml.Serialization;
using SelveVia.Interfaces;

namespace SelveVia.IO
{
    /// <summary>
    /// XML through XmlSerializer: public read/write properties and fields, XmlIgnore honoured.
    /// </summary>
    public class XmlManager : IXmlManager
    {
        public T XmlDeserializeFromString<T>(string stringToDeserialize)
        {
            using (var reader = new StringReader(stringToDeserialize))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public void XmlSerialize(object objectToSerialize, out string stringToSerializeTo)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(objectToSerialize.GetType()).Serialize(writer, objectToSerialize);
                stringToSerializeTo = writer.ToString();
            }
        }

        /// <summary>
        /// A deep copy made by writing the object to XML and reading it back, so only what
        /// XmlSerializer writes is copied. Null gives null.
        /// </summary>
        public T Clone<T>(T objectToClone)
        {
            if (objectToClone == null)
            {
                return default(T);
            }

            string xml;
            XmlSerialize(objectToClone, out xml);
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(objectToClone.GetType()).Deserialize(reader);
            }
        }
    }
}
