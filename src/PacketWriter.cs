/*
 * Appends strings, floats and ints to the inherited payload at position, advancing it each byte,
 * and can dump the whole payload to a .bytes file.
 */
using System.IO;
using System.Text;

public class PacketWriter : Packet
{
	public PacketWriter(int size) : base(size)
	{

	}

	public void writeString(string s)
	{
		// The length goes first, then one byte per char, keeping only each char's low 8 bits.
		writeInt(s.Length);
		for (int i = 0; i < s.Length; i++)
		{
			payload[position++] = (byte)s[i];
		}
	}

	public void writeFloat(float f)
	{
		byte[] bytes = System.BitConverter.GetBytes(f);
		payload[position++] = bytes[0];
		payload[position++] = bytes[1];
		payload[position++] = bytes[2];
		payload[position++] = bytes[3];
	}

	public void writeInt(int i)
	{
		byte[] bytes = System.BitConverter.GetBytes(i);
		// Big-endian: 258 writes 00 00 01 02, while writeFloat uses BitConverter's machine order.
		payload[position++] = (byte)(i >> 24);
		payload[position++] = (byte)(i >> 16);
		payload[position++] = (byte)(i >> 8);
		payload[position++] = (byte)(i);
	}

	public void writeFile(string file)
	{

		BinaryWriter writer = new BinaryWriter(File.Open(file + ".bytes", FileMode.Create));
		writer.Write(payload);
		writer.Close();
	}
}
