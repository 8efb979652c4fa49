// Stand-in for the WinRT helper plug-in (not available) that saves GameState's data: serializes [Serializable]
// objects field by field, as the binary formatter did, with DataContractSerializer (UTF-8 XML bytes).
using System;
using System.IO;
using System.Runtime.Serialization;

namespace WinRT
{
    public static class WinRT_Helper
    {
        public static byte[] Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                new DataContractSerializer(obj.GetType()).WriteObject(stream, obj);
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] bytes, Type type)
        {
            using (var stream = new MemoryStream(bytes))
                return new DataContractSerializer(type).ReadObject(stream);
        }
    }
}
