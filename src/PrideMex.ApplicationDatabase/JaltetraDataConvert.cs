/*
 * Extension helpers that convert between manifest column values and .NET types: nullable reads,
 * hex text, and a 16-byte version blob. EncodeVersion and DecodeVersion are the two halves of that
 * version format, shared by the ToBinary overloads and the GetVersion readers.
 */
using System;
using System.Data;
using System.Reflection;
using PrideMex.Util.AssemblyBinding;
using PrideMex.Util.Deployment;

namespace PrideMex.ApplicationDatabase
{
    internal static class JaltetraDataConvert
    {
        /// <summary>
        /// Null or DBNull gives an empty Nullable; any other value is unboxed straight to T, so the
        /// cell's runtime type must be exactly T.
        /// </summary>
        public static Nullable<T> GetNullable<T>(this IDataRecord data, int index) where T : struct
        {
            var obj = data[index];
            return (obj != null && !(obj is DBNull)) ? new Nullable<T>((T)obj) : default(Nullable<T>);
        }

        public static byte[] ToBinary(this JaltetraVersionNumber v) { return EncodeVersion(v.Major, v.Minor, v.Build, v.Private); }

        public static byte[] ToBinary(this Version v) { return EncodeVersion(v.Major, v.Minor, v.Build, v.Revision); }

        /// <summary>
        /// Emits two lowercase characters per byte, high nibble first: {0x0A, 0xFF} gives "0aff",
        /// and an empty array gives "".
        /// </summary>
        public static string ToHex(this byte[] bytes)
        {
            var c = new char[bytes.Length * 2];
            for (int bi = 0, ci = 0; bi < bytes.Length; )
            {
                var b = bytes[bi++];
                c[ci++] = "0123456789abcdef"[b >> 4];
                c[ci++] = "0123456789abcdef"[b & 0x0F];
            }
            return new String(c);
        }
        
        public static JaltetraVersionNumber GetJaltetraVersion(this IDataRecord data, int index)
        {
            int major;
            int minor;
            int build;
            int @private;
            DecodeVersion((byte[])data[index], out major, out minor, out build, out @private);

            return new JaltetraVersionNumber { Major = major, Minor = minor, Build = build, Private = @private };
        }

        public static Version GetVersion(this IDataRecord data, int index)
        {
            int major;
            int minor;
            int build;
            int @private;
            DecodeVersion((byte[])data[index], out major, out minor, out build, out @private);
            return new Version(major, minor, build, @private);
        }

        /// <summary>
        /// Callers pass "null", so a missing public key token prints as PublicKeyToken=null.
        /// </summary>
        public static string GetHexOrDefault(this IDataRecord data, int index, string @default) { return data.IsDBNull(index) ? @default : ToHex((byte[])data[index]); }

        /// <summary>
        /// Copies the field's first four bytes and reverses them, so on a little-endian machine
        /// {0,0,1,0} reads as 256.
        /// </summary>
        public static UInt32 GetBigEndianUInt32(this IDataRecord data, int index)
        {
            var bytes = new byte[sizeof(UInt32)];
            data.GetBytes(index, 0, bytes, 0, sizeof(UInt32));
            Array.Reverse(bytes);
            return BitConverter.ToUInt32(bytes, 0);
        }

        /// <summary>
        /// Length is halved, so an odd trailing character is ignored; either case is accepted, and
        /// "0aFF" gives {0x0A, 0xFF}.
        /// </summary>
        public static byte[] HexToBytes(this string s)
        {
            var bytes = new byte[s.Length / 2];
            for (int bi = 0, ci = 0; bi < bytes.Length; bi++)
            {
                bytes[bi] = (byte)(GetHexValue(s[ci++]) << 4);
                bytes[bi] |= (byte)GetHexValue(s[ci++]);
            }
            return bytes;
        }

        public static string GetCultureName(this AssemblyName assemblyName) { return AssemblyBindingUtil.GetCultureName(assemblyName); }

        /// <summary>
        /// Maps an empty token array to null.
        /// </summary>
        public static byte[] GetPublicKeyTokenOrNull(this AssemblyName assemblyName) { var bytes = assemblyName.GetPublicKeyToken(); return bytes.Length == 0 ? null : bytes; }

        private static byte[] EncodeVersion(int major, int minor, int build, int revision)
        {
            var bytes = new byte[16];
            BitConverter.GetBytes(revision).CopyTo(bytes, 0);
            BitConverter.GetBytes(build).CopyTo(bytes, 4);
            BitConverter.GetBytes(minor).CopyTo(bytes, 8);
            BitConverter.GetBytes(major).CopyTo(bytes, 12);
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Reverses the caller's array in place, undoing EncodeVersion's reversal, then reads each
        /// part from the offset EncodeVersion wrote it to; the array must hold at least 16 bytes.
        /// </summary>
        private static void DecodeVersion(byte[] bytes, out int major, out int minor, out int build, out int revision)
        {
            Array.Reverse(bytes);
            major = BitConverter.ToInt32(bytes, 12);
            minor = BitConverter.ToInt32(bytes, 8);
            build = BitConverter.ToInt32(bytes, 4);
            revision = BitConverter.ToInt32(bytes, 0);
        }

        private static int GetHexValue(char c)
        {
            if (c >= '0' && c <= '9') { return c - '0'; }
            // For example, 'c' gives 99 + 10 - 97 = 12.
            if (c >= 'a' && c <= 'f') { return (c + 10) - 'a'; }
            if (c >= 'A' && c <= 'F') { return (c + 10) - 'A'; }
            throw new ArgumentOutOfRangeException("c", c, "Not a HEX digit");
        }
    }
}
