/// <summary>
/// Converts bytes to and from base-58 text, reading the bytes as one big-endian number written with
/// BaseTable's characters as the digits 0 to 57, and each leading zero byte as a leading '1'. Both
/// directions fold digits into a fixed-size big-endian buffer by multiply-and-carry, then drop the
/// buffer's leading zeros; Encode of {0, 0, 1} gives "112", and Decode turns "112" back into those
/// three bytes.
/// </summary>
public static class Base58Encoding
{
	private static string BaseTable = "123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz";

	public static string Encode(byte[] data)
	{
		int i = 0;
		while ((i < data.Length) && (data[i] == 0))
		{
			i++;
		}
		// 138/100 is just over log 256 / log 58 ≈ 1.366 digits per byte, plus one spare digit.
		byte[] buffer = new byte[(((data.Length - i) * 0x8a) / 100) + 1];
		for (int j = i; j < data.Length; j++)
		{
			int carry = data[j];
			for (int k = buffer.Length - 1; k >= 0; k--)
			{
				carry += 0x100 * buffer[k];
				buffer[k] = (byte) (carry % 0x3a);
				carry /= 0x3a;
			}
			if (carry != 0)
			{
				throw new System.ArithmeticException(string.Format("Carry is {0}! Should be zero.", carry));
			}
		}
		int firstNonZero = 0;
		while ((firstNonZero < buffer.Length) && (buffer[firstNonZero] == 0))
		{
			firstNonZero++;
		}
		string str = new string('1', i);
		for (int m = firstNonZero; m < buffer.Length; m++)
		{
			str = str + BaseTable[buffer[m]];
		}
		return str;
	}

	public static bool Decode(string input, out byte[] output)
	{
		input = input.Trim();
		int leadingOnes = 0;
		while ((leadingOnes < input.Length) && (input[leadingOnes] == '1'))
		{
			leadingOnes++;
		}
		// 749/1000 is just over log 58 / log 256 ≈ 0.732 bytes per digit; a character outside
		// BaseTable makes Decode return false with an empty output.
		byte[] buffer = new byte[(((input.Length - leadingOnes) * 0x2ed) / 0x3e8) + 1];
		for (int i = leadingOnes; i < input.Length; i++)
		{
			int index = BaseTable.IndexOf(input[i]);
			if (index < 0)
			{
				output = new byte[0];
				return false;
			}
			int carry = index;
			for (int k = buffer.Length - 1; k >= 0; k--)
			{
				carry += 0x3a * buffer[k];
				buffer[k] = (byte) (carry % 0x100);
				carry /= 0x100;
			}
			if (carry != 0)
			{
				throw new System.ArithmeticException(string.Format("Carry is {0}! Should be zero.", carry));
			}
		}
		int firstNonZero = 0;
		while ((firstNonZero < buffer.Length) && (buffer[firstNonZero] == 0))
		{
			firstNonZero++;
		}
		output = new byte[leadingOnes + (buffer.Length - firstNonZero)];
		int position = 0;
		while (position < leadingOnes)
		{
			output[position++] = 0;
		}
		for (int j = firstNonZero; j < buffer.Length; j++)
		{
			output[position++] = buffer[j];
		}
		return true;
	}
}
