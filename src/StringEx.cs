using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal class StringEx
{
    /// <summary>
    /// 输入一个文件大小的长整型，输出一个带文件单位的文件大小
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    internal static string SizeToString(long size)
    {
        string result = "";

        // Each unit rounds up: 1023 gives 1023Byte, 1024 gives 1KB, 1025 and 1536 give 2KB.
        if (size >= (1024 * 1024 * 1024)) // 如果文件大小大于G
        {
            // Adding one unit minus one before the integer division rounds up: 1073741825 bytes
            // gives (1073741825 + 1073741823) / 1073741824 = 2GB.
            result = ((size + 1024 * 1024 * 1024 - 1) / (1024 * 1024 * 1024)).ToString() + "GB";
        }
        else if (size >= (1024 * 1024)) //如果当前Byte的值大于MB
        {
            result = ((size + 1024 * 1024 - 1) / (1024 * 1024)).ToString() + "MB";
        }
        else if (size >= 1024) //如果当前Byte的值大于KB
        {
            result = ((size + 1024 - 1) / 1024).ToString() + "KB";
        }
        else
        {
            // Everything under 1024 is printed unscaled, so 0 gives 0Byte and a negative size such
            // as -5 gives -5Byte.
            result = size.ToString() + "Byte";
        }

        return result;
    }
    /// <summary>
    /// 是否可以转换为decimal数值
    /// </summary>
    /// <param name="s"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    internal static bool IsDecimal(string s, out decimal num)
    {
        // decimal.TryParse reads separators by the current culture; on failure num is set to 0 and
        // false is returned.
        return decimal.TryParse(s, out num);
    }
    /// <summary>
    /// 正则表达式匹配字符串是整数
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    internal static bool IsInteger(string s)
    {
        // The star allows zero digits, so an empty string counts as an integer; signs, points and
        // spaces never match.
        string pattern = @"^\d*$";
        return Regex.IsMatch(s, pattern);
    }
    /// <summary>
    /// 正则表达式匹配，字符串是数字
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    internal static bool IsNumber(string s)
    {
        // With precision 32 and scale 0 the pattern is (^\d{1,32}$), so only one to 32 digits and
        // no decimal point are accepted.
        return IsNumber(s, 32, 0);
    }

    /// <summary>
    /// 通过正则表达式确认是数值数据
    /// </summary>
    /// <param name="s"></param>
    /// <param name="precision"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    internal static bool IsNumber(string s, int precision, int scale)
    {
        // Precision and scale both zero reject every input without building a pattern.
        if (precision == 0 && scale == 0)
        {
            return false;
        }
        string pattern = @"(^\d{1," + precision + "}";
        if (scale > 0)
        {
            // The right-hand pattern is read before the assignment, so for precision 5 and scale 2
            // the finished expression is (^\d{1,5}\.\d{0,2}$)|(^\d{1,5}$): 123.45, 123. and 123
            // match, 123456 does not.
            pattern += @"\.\d{0," + scale + "}$)|" + pattern;
        }
        // This closes the last alternative; with scale 0 the whole pattern is just
        // (^\d{1,precision}$).
        pattern += "$)";
        return Regex.IsMatch(s, pattern);
    }

    /// <summary>
    /// 匹配式是数字
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    internal static bool IsNumeric(string value)
    {
        // Optional sign, digits, at most one point, digits: -1.5, .5 and 3. match, and since every
        // part is optional so do an empty string and a lone sign or point.
        return Regex.IsMatch(value, @"^[+-]?\d*[.]?\d*$");
    }
    /// <summary>
    /// 字节数组转16进制字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static string BytesToString(byte[] data, bool isUpper=true, string splitChar = "")
    {
        StringBuilder stringBuilder = new StringBuilder();
        // splitChar follows every byte, the last one too: {0x0A, 0xFF} with a space gives "0A FF
        // "; an empty array gives an empty string.
        for (int i = 0; i < data.Length; i++)
        {
            if (isUpper)
                stringBuilder.Append(data[i].ToString("X2")+ splitChar);
            else
                stringBuilder.Append(data[i].ToString("x2") + splitChar);
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// 字节数组转10进制字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static string BytesTo10String(byte[] data, string splitChar = "")
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {       
            // Values are not padded: {10, 255} with a comma gives 10,255, with the trailing
            // separator.
            stringBuilder.Append(data[i].ToString() + splitChar);          
        }
        return stringBuilder.ToString();
    }
    internal static string BytesToStringTo0x(byte[] data)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < data.Length; i++)
        {
            // Each byte becomes 0xXX followed by a comma, so {0x0A, 0xFF} gives 0x0A,0xFF, with a
            // trailing comma.
            stringBuilder.Append("0x"+data[i].ToString("X2") + ",");
        }
        return stringBuilder.ToString();
    }
    /// <summary>
    /// 16进制字符串转换为对应ASCII 码字符的字节数组2023/8/31
    /// </summary>
    /// <param name="hexString"></param>
    /// <returns></returns>
    internal static byte[] strToToHexByte(string hexString)
    {
        byte[] returnBytes = null;
        try
        {
            // Spaces are dropped first, so 0A FF and 0AFF both give {0x0A, 0xFF}; an empty string
            // gives an empty array, not null.
            hexString = hexString.Replace(" ", "");
            // An odd length is padded with a space so that Substring can always take a
            // two-character last pair.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);//	将字符串数组元素转换为16进制数值
        }
        catch
        {
            // Any failure, including a null input that makes Replace throw or a pair that is not
            // hex, ends in null rather than an exception.
            returnBytes = null;
        }
            return returnBytes;
    }

    /// <summary>
    /// 判断字符串是Hex格式
    /// </summary>
    /// <param name="hexString"></param>
    /// <returns></returns>
    internal static bool IsHexString(string hexString)
    {
        // An empty string converts to an empty array, not null, so it counts as hex here.
        if (strToToHexByte(hexString) == null)
            return false;
        else
            return true;
    }

    /// <summary>
    /// //字节数组转Unicode字符串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    internal static string BytesToUnicode(byte[] data)
    {

        string result= Encoding.Default.GetString(data);
        StringBuilder hexString = new StringBuilder();
        foreach (char c in result)
        {
                hexString.AppendFormat("\\u{0:X4}", (int)c);
        }
        return hexString.ToString();
    }
    /// <summary>
    /// ASCII字符串转Unicode字符串
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    internal static string StringToUnicode(string text)
    {
        string returnStr = "";
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] > 32 && text[i] < 127)//判断是不是ASCII码
            {

                returnStr += text[i];
            }
            else
            {
                returnStr += string.Format("\\u{0:X4}", (int)text[i]);
            }
        }
        return returnStr;
    }
    /// <summary>
    /// Unicode转字符串
    /// </summary>
    /// <param name="unicode"></param>
    /// <returns></returns>
    internal static string UnicodeToString(string unicode)
    {
        string returnStr = "";
        string[] chars = unicode.Split(new string[] { "\\u" }, StringSplitOptions.None);
        // offset tells whether piece 0 is plain text (above 0, or -1 when there is no escape at
        // all) or empty (0).
        int offset = unicode.IndexOf("\\u");
        for (int i = 0; i < chars.Length; i++)
        {
            try
            {
                if (!string.IsNullOrEmpty(chars[i]))
                {
                    if (chars[i].Length >= 4)    //Unicode转ascii
                    {
                        if (i == 0 && (offset > 0 || offset == -1))
                        {
                            returnStr += chars[i];
                        }
                        else
                        {
                            string tmp = chars[i].Substring(0, 4);   //当作ascii码处理
                            // If the first four characters are not hex this throws, and the catch
                            // keeps the piece as written.
                            returnStr += (char)int.Parse(tmp, NumberStyles.HexNumber);   //还原为原始字符

                            if (chars[i].Length > 4)
                                returnStr += chars[i].Substring(4, chars[i].Length - 4);
                        }

                    }
                    else if (chars[i].Length < 4)
                    {
                        returnStr += chars[i];   //如果小于4，直接返回
                    }

                }
            }
            catch
            {
                returnStr += "\\u" + chars[i];
            }
        }

        return returnStr;
    }
    /// <summary>
    /// 字节数组输出c代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToCArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        // The header line counts the bytes; the doubled brace in the next format writes one
        // literal brace.
        sb.AppendLine(string.Format("// {0} bytes", bytes.Length));
        sb.AppendFormat("static const unsigned char {0}[] = {{", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            sb.AppendFormat("0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            // After every twelfth byte, unless it is the last, a new line indented by four spaces
            // starts, so 13 bytes give twelve on the first line and one on the second.
            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        // An empty array yields static const unsigned char data[] = { }; with only the header line
        // above it.
        sb.Append(" };");
        return sb.ToString();
    }
    /// <summary>
    /// 字节数组输出c#代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToCSharpArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(string.Format("// {0} bytes", bytes.Length));
        // Same layout as the C version, declared as a C# byte[] with the same byte-count header.
        sb.AppendFormat("byte[] {0} = new byte[] {{", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            sb.AppendFormat("0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        sb.Append(" };");
        return sb.ToString();
    }
    /// <summary>
    /// 字节数组输出Java代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToJavaArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("byte[] {0} = new byte[] {{", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            // Java bytes are signed, so each value carries a (byte) cast to allow 0x80 to 0xFF;
            // this version writes no header line.
            sb.AppendFormat("(byte)0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        sb.Append(" };");
        return sb.ToString();
    }
    /// <summary>
    /// 字节数组输出Pyhon代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToPythonArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        // No header line is written; a single byte gives data = bytearray([0x01 ]).
        sb.AppendFormat("{0} = bytearray([", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            sb.AppendFormat("0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        sb.Append(" ])");
        return sb.ToString();
    }
    /// <summary>
    /// 字节数组输出JS代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToJavaScriptArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("var {0} = [", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            sb.AppendFormat("0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        // The closing bracket has no leading space, so one byte gives var data = [0x01];.
        sb.Append("];");
        return sb.ToString();
    }
    /// <summary>
    /// 字节数组输出Lua代码格式
    /// </summary>
    /// <param name="bytes"></param>
    /// <param name="arrayName"></param>
    /// <returns></returns>
    public static string BytesToLuaArrayString(byte[] bytes, string arrayName = "data")
    {
        StringBuilder sb = new StringBuilder();
        // The values form a plain Lua table: one byte gives data = { 0x01 }.
        sb.AppendFormat("{0} = {{ ", arrayName);

        for (int i = 0; i < bytes.Length; i++)
        {
            sb.AppendFormat("0x{0:X2}", bytes[i]);
            if (i < bytes.Length - 1)
            {
                sb.Append(", ");
            }

            if ((i + 1) % 12 == 0 && i != bytes.Length - 1)
            {
                sb.AppendLine();
                sb.Append("    ");
            }
        }

        sb.Append(" }");
        return sb.ToString();
    }
}
