/*
 * Pins the exact text produced by the StringEx helpers: byte-to-hex and decimal formatting, hex
 * parsing, Unicode escapes, source-code array literals, numeric input checks and size formatting.
 * Each expected string spells out its separators and trailing characters, so any change in spacing
 * or case shows up here.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

public class StringExTests
{
    [Fact]
    public void BytesBecomeHexDecimalAnd0xText()
    {
        byte[] data = { 0x0A, 0xFF };
        // With no arguments the hex is uppercase with no separator; passing false gives lowercase,
        // and the separator follows every byte, the last one included.
        Assert.Equal("0AFF", StringEx.BytesToString(data));
        Assert.Equal("0a ff ", StringEx.BytesToString(data, false, " "));
        // 10 and 255 are 0x0A and 0xFF in decimal, and a separator follows the last value as well.
        Assert.Equal("10,255,", StringEx.BytesTo10String(data, ","));
        Assert.Equal("0x0A,0xFF,", StringEx.BytesToStringTo0x(data));
    }

    [Fact]
    public void HexTextBecomesBytesOrNull()
    {
        Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10 }, StringEx.strToToHexByte("0A ff 10"));
        // An odd digit count, a non-hex digit or null each give null, while spaces between pairs
        // are ignored, as the first case shows.
        Assert.Null(StringEx.strToToHexByte("ABC"));
        Assert.Null(StringEx.strToToHexByte("0G"));
        Assert.Null(StringEx.strToToHexByte(null));
        Assert.True(StringEx.IsHexString("de ad"));
        Assert.False(StringEx.IsHexString("xyz1"));
    }

    [Fact]
    public void UnicodeEscapesAndBack()
    {
        Assert.Equal("\\u0048\\u0069", StringEx.BytesToUnicode(Encoding.Default.GetBytes("Hi")));
        // Every character is escaped, letters and spaces alike, with uppercase hex digits.
        Assert.Equal("a\\u0020b\\u4E2D", StringEx.StringToUnicode("a b中"));
        Assert.Equal("run 中文 ok", StringEx.UnicodeToString(StringEx.StringToUnicode("run 中文 ok")));
        Assert.Equal("value=up", StringEx.UnicodeToString("value\\u003Dup"));
    }

    [Fact]
    public void BytesBecomeSourceArraysTwelveValuesALine()
    {
        // Thirteen bytes force a line break after the twelfth value, and the nonzero last byte
        // marks where the final element sits.
        byte[] data = new byte[13];
        data[12] = 0x80;
        string nl = Environment.NewLine;
        // Each of the first twelve values is followed by a comma and a space, then a newline and a
        // four-space indent before the thirteenth.
        string twelve = string.Concat(Enumerable.Repeat("0x00, ", 12)) + nl + "    ";
        Assert.Equal("// 13 bytes" + nl + "static const unsigned char buf[] = {" + twelve + "0x80 };",
            StringEx.BytesToCArrayString(data, "buf"));
        Assert.Equal("// 13 bytes" + nl + "byte[] data = new byte[] {" + twelve + "0x80 };",
            StringEx.BytesToCSharpArrayString(data));
        // The Java form has no size comment and casts every value to byte.
        Assert.Equal("byte[] data = new byte[] {" + twelve.Replace("0x", "(byte)0x") + "(byte)0x80 };",
            StringEx.BytesToJavaArrayString(data));
        // Python, JavaScript and Lua also drop the size comment; Python keeps a space before the
        // closing bracket while JavaScript has none.
        Assert.Equal("data = bytearray([" + twelve + "0x80 ])", StringEx.BytesToPythonArrayString(data));
        Assert.Equal("var data = [" + twelve + "0x80];", StringEx.BytesToJavaScriptArrayString(data));
        Assert.Equal("data = { " + twelve + "0x80 }", StringEx.BytesToLuaArrayString(data));
    }

    [Fact]
    public void InputChecks()
    {
        decimal num;
        // ToString uses the current culture's decimal separator, so the text matches the machine's
        // number format rather than a fixed dot.
        Assert.True(StringEx.IsDecimal((12.5m).ToString(), out num));
        Assert.Equal(12.5m, num);
        Assert.False(StringEx.IsDecimal("1x", out num));

        Assert.True(StringEx.IsInteger("0123"));
        // Leading zeros are accepted, but a sign is not.
        Assert.False(StringEx.IsInteger("-1"));

        // A 32-digit string passes, so this check looks at the digits, not at whether the value
        // fits a numeric type.
        Assert.True(StringEx.IsNumber("12345678901234567890123456789012"));
        Assert.False(StringEx.IsNumber("1.5"));
        // With 5 digits in all and 2 after the point, 12, 12. and 12.34 pass; three decimals, six
        // digits or a sign fail.
        Assert.True(StringEx.IsNumber("12", 5, 2));
        Assert.True(StringEx.IsNumber("12.", 5, 2));
        Assert.True(StringEx.IsNumber("12.34", 5, 2));
        Assert.False(StringEx.IsNumber("12.345", 5, 2));
        Assert.False(StringEx.IsNumber("123456", 5, 2));
        Assert.False(StringEx.IsNumber("-1", 5, 2));
        // Allowing zero digits rejects even a single digit.
        Assert.False(StringEx.IsNumber("1", 0, 0));

        // Unlike IsNumber, IsNumeric accepts a sign and one decimal point.
        Assert.True(StringEx.IsNumeric("-12.5"));
        Assert.False(StringEx.IsNumeric("1.2.3"));
    }

    [Fact]
    public void SizeToStringRoundsUpToItsUnit()
    {
        // Units step at 1024, and any remainder rounds up: 1025 bytes is just over 1KB, so it
        // shows as 2KB.
        Assert.Equal("1023Byte", StringEx.SizeToString(1023));
        Assert.Equal("1KB", StringEx.SizeToString(1024));
        Assert.Equal("2KB", StringEx.SizeToString(1025));
        Assert.Equal("5MB", StringEx.SizeToString(5 * 1024 * 1024));
        Assert.Equal("2MB", StringEx.SizeToString(1024 * 1024 + 1));
        Assert.Equal("1GB", StringEx.SizeToString(1024L * 1024 * 1024));
        Assert.Equal("2GB", StringEx.SizeToString(1024L * 1024 * 1024 + 1));
    }
}
