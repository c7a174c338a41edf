/*
 * Round-trips an object through BinaryFormatter bytes. Every type in the object graph must be
 * marked serializable or Serialize throws. ByteArrayToObject copies the bytes into a memory stream
 * and rewinds it before deserializing.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class SerializationUtils
{
    public static byte[] ObjectToByteArray(object obj)
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (MemoryStream ms = new MemoryStream())
        {
            bf.Serialize(ms, obj);
            return ms.ToArray();
        }
    }

    public static object ByteArrayToObject(byte[] arrBytes)
    {
        using (MemoryStream memStream = new MemoryStream())
        {
            BinaryFormatter binForm = new BinaryFormatter();
            memStream.Write(arrBytes, 0, arrBytes.Length);
            memStream.Seek(0, SeekOrigin.Begin);
            object obj = binForm.Deserialize(memStream);
            return obj;
        }
    }
}
