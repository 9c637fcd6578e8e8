using System;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;

namespace TELVEVIO.LC.Base
{
    /// <summary>
    /// Conversions between value text, typed values and their bytes in the machine's byte order.
    /// </summary>
    public static class ConvertUtil
    {
        /// <summary>
        /// Parses decimal text in the invariant culture; text that is no such number gives false
        /// and 0.
        /// </summary>
        public static bool StringToNumber<T>(this string value, out T number) where T : struct, INumberBase<T>
        {
            return T.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }

        public static object ToObject(string value, Type type)
        {
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a value of the type from the front of the buffer; bytes past its size are ignored.
        /// </summary>
        public static object ToObject(byte[] buffer, Type type)
        {
            var size = Marshal.SizeOf(type);
            if (null == buffer || buffer.Length < size)
            {
                var msg = string.Format("A {0} needs {1} bytes but the buffer holds {2}.", type, size, null == buffer ? 0 : buffer.Length);
                throw new LcException(typeof(ConvertUtil).ToString(), msg);
            }
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// The value's bytes, cut or padded with zeros to exactly size bytes.
        /// </summary>
        public static byte[] ToBytes(object value, int size)
        {
            var bytes = new byte[Marshal.SizeOf(value)];
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            Array.Resize(ref bytes, size);
            return bytes;
        }
    }
}
