/*
 * Wraps XmlSerializer to write an object to a file and to read objects back from a file path or
 * from XML text. The string readers go through an XmlTextReader with XmlResolver set to null, so
 * external references in the text are not fetched. The single-object readers return object, and
 * callers cast the result to the type they expect.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

public class XMLOp
{
    public static void Serialize(object item, string path)
    {
        XmlSerializer serializer = new XmlSerializer(item.GetType());
        // A StreamWriter opened on a path creates or overwrites the file. The serializer then
        // writes straight to its underlying stream.
        StreamWriter writer = new StreamWriter(path);
        serializer.Serialize(writer.BaseStream, item);
        writer.Close();
    }

    public static List<T> DeserializeListFromString<T>(string fileContents)
    {
        var serializer = new XmlSerializer(typeof(List<T>));

        TextReader reader = new StringReader(fileContents);
        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
        xmlReader.XmlResolver = null;
        var result = (List<T>)serializer.Deserialize(xmlReader);
        reader.Close();

        return result;
    }

    public static System.Object DeserializeFromXML<T>(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        System.Object result;
        using (StreamReader reader = new StreamReader(path))
            result = serializer.Deserialize(reader.BaseStream);

        return result;
    }

    public static System.Object DeserializeFromString<T>(string fileContents)
    {
        var serializer = new XmlSerializer(typeof(T));

        TextReader reader = new StringReader(fileContents);
        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(reader);
        xmlReader.XmlResolver = null;
        var result = serializer.Deserialize(xmlReader);
        reader.Close();
        xmlReader.Close();

        return result;
    }
}
