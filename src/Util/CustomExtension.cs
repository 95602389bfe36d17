/*
 * Byte and text helpers for the device protocol and its display. They parse hex text and cut
 * strings to fixed-length byte arrays, compute the one-byte sum checksum, convert integers with a
 * chosen byte order, trim padding, check one-decimal numbers, pick the language part of an enum
 * description and list a record's eight channel values in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FlashLink.config;
using FlashLink.Model;

namespace FlashLink.Util
{
    public static class CustomExtension
    {
        /// <summary>
        /// 十六进制文本转字节数组，如"3C 00 01"
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            // Each space-separated token is parsed as hex; for example, "3C 00 01" gives 0x3C,
            // 0x00, 0x01. A token that is not hex or is above FF makes byte.Parse throw.
            return hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => byte.Parse(e, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>
        /// 文本转字节数组，截断到length，isPadding为true时不足部分补0x00
        /// </summary>
        public static byte[] StringToByteArray(string text, int length, bool isPadding)
        {
            // The cut is made on bytes, so a multi-byte character can be split at the limit. For
            // example, "abc" with length 5 and padding gives 61 62 63 00 00.
            var bytes = Encoding.Default.GetBytes(text ?? "").Take(length).ToList();
            while (isPadding && bytes.Count < length)
            {
                bytes.Add(0x00);
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// 和校验：所有字节之和的低字节
        /// </summary>
        public static byte CalculateSumOfBytes(List<byte> list)
        {
            byte sum = 0;
            foreach (var item in list)
            {
                // Byte addition wraps modulo 256, so 0xF0 + 0x20 leaves 0x10.
                sum += item;
            }
            return sum;
        }

        public static byte[] IntToBytes(int value, bool isBigEndian)
        {
            return OrderBytes(BitConverter.GetBytes(value), isBigEndian);
        }

        public static byte[] ShortToBytes(short value, bool isBigEndian)
        {
            return OrderBytes(BitConverter.GetBytes(value), isBigEndian);
        }

        private static byte[] OrderBytes(byte[] bytes, bool isBigEndian)
        {
            // The bytes are reversed only when the requested order differs from the machine's. For
            // example, IntToBytes(1, true) on a little-endian machine gives 00 00 00 01.
            if (isBigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        /// <summary>
        /// 大端字节转有符号整数：2字节按Int16，4字节按Int32
        /// </summary>
        public static int BytesToInt(this List<byte> list)
        {
            var bytes = list.ToArray();
            // The input is big-endian, so it is turned into machine order before BitConverter
            // reads it.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            // Two bytes are read as a sign-extended Int16, so FF FE gives -2. Any other length is
            // read as Int32 from the first four bytes, and fewer than four bytes makes ToInt32
            // throw.
            switch (bytes.Length)
            {
                case 2:
                    return BitConverter.ToInt16(bytes, 0);
                default:
                    return BitConverter.ToInt32(bytes, 0);
            }
        }

        /// <summary>
        /// 去掉0x00或0xFF填充后的有效字节
        /// </summary>
        public static byte[] GetValidByteArray(this List<byte> list)
        {
            // The result stops at the first 0x00 or 0xFF, so a byte of either value in the middle
            // also ends it.
            return list.TakeWhile(e => e != 0x00 && e != 0xFF).ToArray();
        }

        /// <summary>
        /// 是否为最多一位小数的数字（下发设备时乘以10）
        /// </summary>
        public static bool IsValidNumber(this string value)
        {
            // "-12.5" and "3" match; "1.25", ".5" and "+1" do not.
            return Regex.IsMatch(value, @"^-?\d+(\.\d)?$");
        }

        /// <summary>
        /// 枚举的描述"中文|English"，按当前语言取对应部分
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // A value that is not a declared member gives no field, and its ToString text is
            // returned.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            if (attribute == null)
            {
                return value.ToString();
            }
            var parts = attribute.Description.Split('|');
            if (parts.Length == 1)
            {
                return attribute.Description;
            }
            // English takes the part after the first '|'; any other language takes the part before
            // it.
            return LanguageResourceHelper.CurrentLanguage == GlobalConstants.LanguageEnglish ? parts[1] : parts[0];
        }

        /// <summary>
        /// 记录的8个通道值，按通道顺序
        /// </summary>
        public static double[] GetChainValues(this DataModel data)
        {
            // The order is relied on elsewhere: index i is channel i + 1.
            return new[] { data.Chain1Value, data.Chain2Value, data.Chain3Value, data.Chain4Value, data.Chain5Value, data.Chain6Value, data.Chain7Value, data.Chain8Value };
        }
    }
}
