using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

public class EMSUtil
{
    public static void checkForEMSWrapperType(Type EMSWrapperType)
    {
        string type_upper = EMSWrapperType.Name.ToUpper();
        // The check uses the type name only, case-insensitive, so any type whose name contains
        // "DICTIONARY" passes regardless of its generic arguments.
        if((type_upper.IndexOf("DICTIONARY") <= -1) && (!type_upper.Equals("STRING")) && (!type_upper.Equals("DATASET")) && (!type_upper.Equals("XMLDOCUMENT")))
        {
            throw new System.Exception("Invalid type for Class EMSWrapper. Valid Types are Dictionary<string,object>, DataSet, String, XMLDocument.");
        }
    }

    /// <summary>
    /// This function joins all the elements in Integer Array and generates a String
    /// </summary>
    /// <param name="intArray">The Integer Array which needs to be "Joined"</param>
    /// <param name="seperator">The Seperator string. This can be "empty string"</param>
    /// <returns></returns>
    public static string joinIntegerArray(int[] intArray, string seperator)
    {
        if(intArray.Length == 0)
        {
            return ""; // Return empty String;
        }
        else
        {
            String[] str = Array.ConvertAll<int, string>(intArray, new Converter<int, string>(convertIntegerToString));
            return string.Join(seperator, str);
        }
    }

    private static string convertIntegerToString(int integer)
    {
        return integer.ToString();
    }

    /// <summary>
    /// This functions converts an Object to XML String
    /// </summary>
    /// <param name="inputObject">Input object of any type</param>
    public static string ObjectToXML(object inputObject)
    {
        // UTF-8 without a byte order mark, so the returned string starts with the XML itself.
        XmlTextWriter myXMLTextWriter = new XmlTextWriter(new MemoryStream(), new UTF8Encoding(false));
        myXMLTextWriter.Formatting = Formatting.Indented;
        XmlSerializer myXmlSerializer = new XmlSerializer(inputObject.GetType());

        myXmlSerializer.Serialize(myXMLTextWriter, inputObject);

        MemoryStream stm = (System.IO.MemoryStream)myXMLTextWriter.BaseStream;
        return UTF8ByteArrayToString(stm.ToArray());
    }

    private static string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return (constructedString);
    }

    /// <summary>
    /// This function converts an XML document into a specific object as specified in the parameter.
    /// </summary>
    /// <param name="inputXML"></param>
    /// <param name="T"></param>
    /// <returns></returns>
    public static object XMLToObject(XmlDocument inputXML, System.Type T)
    {
        XmlSerializer ser = new XmlSerializer(T);

        // Deserializes from the document element; throws if the XML root does not match the root
        // expected for T.
        XmlNodeReader reader = new XmlNodeReader(inputXML.DocumentElement);

        return ser.Deserialize(reader);
    }

    /// <summary>
    /// This function converts an ASCII string to HEX String
    /// </summary>
    public static string StringToHex(String asciiString)
    {
        string hex = "";
        foreach(char c in asciiString)
        {
            // Each UTF-16 char becomes at least two hex digits; chars above 0xFF produce more, so
            // output length is not always twice the input.
            hex += String.Format("{0:x2}", (uint)c);
        }
        return hex;
    }

}
