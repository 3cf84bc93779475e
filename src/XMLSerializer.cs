/*
 * Converts objects to and from XML bytes with XmlSerializer. Exceptions thrown while writing or
 * reading are logged and swallowed, so callers receive null or default(T) instead.
 * SerializableVector3 carries a Unity Vector3 as three public float fields that XmlSerializer can
 * write.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// XmlSerializer needs a parameterless constructor to rebuild instances.
    /// </summary>
    public SerializableVector3()
    {
    }

    public SerializableVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public SerializableVector3(Vector3 v)
    {
        x = v.x;
        y = v.y;
        z = v.z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(x, y, z);
    }
}

public class XMLSerializer
{
    public static byte[] Serialize<T>(T obj)
    {
        byte[] data = null;
        // Created outside the try, so a type XmlSerializer cannot handle throws to the caller.
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        try
        {
            using(MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, obj);
                data = stream.ToArray();                
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return data;
    }

    public static T Deserialize<T>(byte[] obj)
    {
        T deserialized = default(T);        
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        try
        {
            // A null byte array throws inside the try, so it is logged and default(T) is returned.
            using(MemoryStream stream = new MemoryStream(obj))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // With no resolver, the reader does not fetch DTDs or external entities named in
                // the XML.
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, settings))
                    deserialized = (T)serializer.Deserialize(reader);
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return deserialized;
    }
}
