using System;

/**
 * Represents a packet sent between the client and the game server.
 * Containing method signatures for reading values in big-endian format.
 */
public class Packet 
{
    /// <summary>
    /// Read cursor; each read moves it forward past the bytes it consumed.
    /// </summary>
    public int position; // a variable to check nextByte functionality

    protected byte[] payload;

    public Packet(byte[] data) 
    {
        payload = data;
        position = 0;
    }

    public Packet(int size) 
    {
        position = 0;
        payload = new byte[size];
    }

    public int getType() 
    {
        return readByte();
    }

    public int size() 
    {
        // Size excludes one byte, so hasNext is false once one byte is left.
        return payload.Length - 1;
    }

    public bool hasNext() 
    {
        return position < this.size();
    }

    // Reads one byte from the packet
    public int readSignedByte() 
    {
        // Byte is unsigned in C#, so despite the name this returns 0 to 255, like readByte.
        return (int) payload[position++];
    }

    public int readByte() 
    {
        position += 1;
        return (255 & payload[position-1]);
    }

    // Reads a 16 bit integer from the packet
    public int readShort() 
    {
        int byte1 = 255 & payload[position + 1];
        // Shift binds tighter than &, so this is (b << 8) masked; 0x12 0x34 gives 4660.
        int byte0 = 65280 & payload[position] << 8 ;
        position += 2;
        return byte1 + byte0;
    
    }


    // Reads a 32 bit integer from the packet
    public int readInt() 
    {
        int byte3 = (255 & payload[position+3]);
        int byte2 = 65280 & payload[position+2] << 8 ;
        int byte1 = 16711680 & payload[position+1] << 16 ;
        // Big-endian: 00 00 01 00 reads as 256. A top bit of 1 gives a negative int.
        int byte0 = (255 & payload[position]) << 24 ;
        position += 4;
        return byte3 + byte2 + byte1 + byte0;
    }

    // Reads an Ascii String prefixed by a one byte length.
    public string readString() 
    {
        int length = readByte();
        string outputString = "";
        // Bytes past the end are skipped, but position still advances by the full length.
        for (int i = position; i < position + length; i++) {
            if (i < payload.Length)
                outputString += ((char) payload[i]).ToString();
        }
        position += length;
        return outputString;
    }

    // Reads an Ascii String prefixed by a four byte length.
    public string readLongString() 
    {
        int length = readInt();
        string outputString = "";
        for (int i = position; i < position + length; i++) {
            if (i < payload.Length)
                outputString += ((char) payload[i]).ToString();
        }
        position += length;
        return outputString;
    }
    
    public float readFloat() 
    {
        // Fixed point with two decimals: 1234 reads as 12.34.
        return (float) readInt() / 100.0f;
    }

    public float readFloat2()
    {
        // Uses machine byte order, unlike the big-endian integer readers.
        float result = BitConverter.ToSingle(payload, position);
        position += 4;
        return result;
    }
}
