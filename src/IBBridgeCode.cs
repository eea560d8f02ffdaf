/*
 * Packs a promotion byte and a 16-bit value into an 11-character code of two five-digit groups,
 * and unpacks it. Encode adds a checksum byte (the sum of the three data bytes, mod 256) to each
 * data byte and stores it as the fourth byte. Decode subtracts it again and rechecks the sum,
 * returning 0 on success, 1 for a bad format and 2 for a checksum mismatch.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class IBBridgeCode
{
    public static string Encode(byte promotion, ushort value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        byte b = (byte)((bytes[0] + bytes[1]) + promotion);
        byte[] buffer2 = new byte[4];
        buffer2[0] = (byte)(bytes[0] + b);
        buffer2[1] = (byte)(bytes[1] + b);
        buffer2[2] = (byte)(promotion + b);
        buffer2[3] = b;
        // On a little-endian machine, promotion 1 and value 2 give checksum 3, bytes {5, 3, 4, 3}
        // and the code "00505-94565".
        return BitConverter.ToUInt32(buffer2, 0).ToString("D10").Insert(5, "-");
    }

    public static int Decode(string code, out byte promotion, out ushort value)
    {
        promotion = 0;
        value = 0;
        if ((code.Length != 11) || (code[5] != '-'))
        {
            return 1;
        }
        code = code.Remove(5, 1);
        uint parsed = 0;
        try
        {
            parsed = uint.Parse(code);
        }
        catch
        {
            return 1;
        }
        byte[] bytes = BitConverter.GetBytes(parsed);
        bytes[0] -= bytes[3];
        bytes[1] -= bytes[3];
        bytes[2] -= bytes[3];
        byte checksum = (byte) ((bytes[0] + bytes[1]) + bytes[2]);
        if (checksum != bytes[3])
        {
            return 2;
        }
        promotion = bytes[2];
        value = BitConverter.ToUInt16(bytes, 0);
        return 0;
    }
}
