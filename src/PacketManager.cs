/*
 * Serialises client-to-server packets. Each send sizes a new byte array, stores it in the shared
 * buffer, and writes an opcode byte followed by its fields through helpers that advance a position
 * counter. It then queues the array on GISocket. Ints are written big-endian, and floats are sent
 * as ints scaled by 100. Strings carry a one-byte or four-byte length and then one byte per char.
 * Login alone clears the outgoing stream first and pushes it at once.
 */
using DG.Tweening;

using TMPro;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using Random = UnityEngine.Random;

public class PacketManager
{
    /// <summary>
    /// The write helpers always write into whatever array this holds. A send must therefore finish
    /// writing before another send replaces it.
    /// </summary>
    private static byte[] outStreamBuffer;

    #region Sending Data

    #region Player

    /// <summary>
    /// Send player update packet, sends the specified x,y,z, rotationY, lookAngle and animX and animZ
    /// </summary>
    public static void sendPlayerUpdatePacket(float x, float y, float z, float rotationY, float lookAngle, float animX, float animZ, float magnitude, byte inputFlags)
    {
        // 34 = 1 opcode byte + 8 floats × 4 bytes + 1 input flags byte.
        outStreamBuffer = new byte[34];
        int position = 0;
        // The opcode here is a literal, not a Packet_c value.
        WriteByte(43, ref position);
        WriteFloat(x, ref position);
        WriteFloat(y, ref position);
        WriteFloat(z, ref position);
        WriteFloat(rotationY, ref position);
        WriteFloat(lookAngle, ref position);
        WriteFloat(animX, ref position);
        WriteFloat(animZ, ref position);
        WriteFloat(magnitude, ref position);
        WriteByte(inputFlags, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendLogoutPacket()
    {
        int size = 1;
        int position = 0;
        outStreamBuffer = new byte[size];
        WriteByte((byte)Packet_c.Logout, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendChatMessage(string message)
    {
        int position = 0;
        // 1 opcode byte + 1 length byte + one byte per char. Messages over 254 chars are not
        // written by WriteString, so the message is not queued.
        outStreamBuffer = new byte[2 + message.Length];
        WriteByte((byte)Packet_c.ChatMessage, ref position);
        WriteString(message, ref position); ;
        if (position < outStreamBuffer.Length)
            return;
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendPlayerShot(Vector3 origin, Vector3 direction, int[] hitFlag, Vector3[] impact, string[] gameObjectHit, int[] entityId, int[] hitShield)
    {
        int position = 0;
        // 26 = 1 opcode byte + 6 floats × 4 bytes for origin and direction + 1 hit count byte.
        int size = 26;
        for (int i = 0; i < hitFlag.Length; i++)
        {
            // Each hit is an int flag, three floats, a string length byte, two ints: 4 + 12 + 1 +
            // 8 = 25, plus the name chars. impact, gameObjectHit, entityId and hitShield must each
            // be at least as long as hitFlag.
            size += 25 + gameObjectHit[i].Length;
        }
        outStreamBuffer = new byte[size];

        WriteByte((byte)Packet_c.PlayerShot, ref position);

        // Origin of shot
        WriteFloat(origin.x, ref position);
        WriteFloat(origin.y, ref position);
        WriteFloat(origin.z, ref position);

        // Direction of shot
        WriteFloat(direction.x, ref position);
        WriteFloat(direction.y, ref position);
        WriteFloat(direction.z, ref position);
        // The hit count takes one byte. With more than 255 hits the count is cut to its low 8
        // bits, while every hit is still written.
        WriteByte((byte)hitFlag.Length, ref position);

        for (int i = 0; i < hitFlag.Length; i++)
        {
            WriteInt(hitFlag[i], ref position);
            WriteFloat(impact[i].x, ref position);
            WriteFloat(impact[i].y, ref position);
            WriteFloat(impact[i].z, ref position);
            WriteString(gameObjectHit[i], ref position);
            WriteInt(entityId[i], ref position);
            WriteInt(hitShield[i], ref position);
        }
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    #endregion

    #region Client

    public static void sendLoginRequest(string username, string password)
    {
        string macAddress = Client.Instance.getMacAddress();
        // Any queued packets are dropped, so the login request is the only packet pushed by the
        // call below.
        GISocket.Instance.clearOutStream();
        int position = 0;
        //target 9+length
        outStreamBuffer = new byte[9 + Config.CLIENT_VERSION.Length + username.Length + password.Length + macAddress.Length];
        WriteByte((byte)Packet_c.LoginRequest, ref position);
        WriteInt(1, ref position);
        WriteString(Config.CLIENT_VERSION, ref position);
        WriteString(username, ref position);
        WriteString(password, ref position);
        WriteString(macAddress, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
        // Push packets back to server to let it know
        GISocket.Instance.pushOutStream();
    }

    public static void sendButtonClick(string buttonName)
    {
        int position = 0;
        // 1 opcode byte + 4-byte length + one byte per char.
        outStreamBuffer = new byte[buttonName.Length + 4 + 1];
        WriteByte((byte)Packet_c.ButtonClick, ref position);
        WriteLongString(buttonName, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);

    }
    public static void sendObjectClick(string objectName, int x, int y)
    {
        int position = 0;
        // 10 = 1 opcode byte + 1 length byte + two 4-byte ints.
        outStreamBuffer = new byte[objectName.Length + 10];
        WriteByte((byte)Packet_c.ObjectClick, ref position);
        WriteString(objectName, ref position);
        WriteInt(x, ref position);
        WriteInt(y, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendDropItem(int itemId, int slot)
    {
        int position = 0;
        // 9 = 1 opcode byte + two 4-byte ints.
        outStreamBuffer = new byte[9];
        WriteByte((byte)Packet_c.DropItem, ref position);
        WriteInt(itemId, ref position);
        WriteInt(slot, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendMoveItem(int from, int to, int inventoryOrBank)
    {
        int position = 0;
        // 13 = 1 opcode byte + three 4-byte ints.
        outStreamBuffer = new byte[13];
        WriteByte((byte)Packet_c.MoveItem, ref position);
        WriteInt(from, ref position);
        WriteInt(to, ref position);
        WriteInt(inventoryOrBank, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendClickItem(int itemId, int slot)
    {
        int position = 0;
        outStreamBuffer = new byte[9];
        WriteByte((byte)Packet_c.ClickItem, ref position);
        WriteInt(itemId, ref position);
        WriteInt(slot, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendPickupItem(int itemId, int x, int y)
    {
        int position = 0;
        // Same 13-byte layout as a move: an opcode and three ints.
        outStreamBuffer = new byte[13];
        WriteByte((byte)Packet_c.PickupItem, ref position);
        WriteInt(itemId, ref position);
        WriteInt(x, ref position);
        WriteInt(y, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendUnequipItem(int slot)
    {
        int position = 0;
        outStreamBuffer = new byte[2];
        WriteByte((byte)Packet_c.UnequipItem, ref position);
        // The slot is sent as one byte, so only slots 0 to 255 arrive unchanged.
        WriteByte((byte)slot, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendPing(float x, float y, float z, string parent)
    {
        int position = 0;
        // 14 = 1 opcode byte + 3 floats × 4 bytes + 1 length byte, plus the chars of parent.
        outStreamBuffer = new byte[14 + parent.Length];
        WriteByte((byte)Packet_c.Ping, ref position);
        WriteFloat(x, ref position);
        WriteFloat(y, ref position);
        WriteFloat(z, ref position);
        WriteString(parent, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendMeleeAttack(int hitFlag, int npcId)
    {
        int position = 0;
        outStreamBuffer = new byte[9];
        WriteByte((byte)Packet_c.MeleeAttack, ref position);
        WriteInt(hitFlag, ref position);
        WriteInt(npcId, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }


    public static void sendThrowItem(float dX, float dY, float dZ)
    {
        int position = 0;
        outStreamBuffer = new byte[13];
        WriteByte((byte)Packet_c.ThrowItem, ref position);
        WriteFloat(dX, ref position);
        WriteFloat(dY, ref position);
        WriteFloat(dZ, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendThrowableExplosion(float x, float y, float z)
    {
        int position = 0;
        outStreamBuffer = new byte[13];
        WriteByte((byte)Packet_c.ThrowableExplosion, ref position);
        WriteFloat(x, ref position);
        WriteFloat(y, ref position);
        WriteFloat(z, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendWithdrawBankOrForgeItem(int slotID, int bankOrForge)
    {
        int position = 0;
        outStreamBuffer = new byte[9];
        // Bank and forge withdrawals share this opcode. The second int tells them apart.
        WriteByte((byte)Packet_c.WithdrawBankItem, ref position);
        WriteInt(slotID, ref position);
        WriteInt(bankOrForge, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendVoiceChatID(string voiceID)
    {
        int position = 0;
        // 1 opcode byte + 1 length byte + one byte per char, as in the other short-string packets.
        outStreamBuffer = new byte[2 + voiceID.Length];
        WriteByte((byte)Packet_c.VoiceChatID, ref position);
        WriteString(voiceID, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendFractionalCryptoCollection(int collectedPlayerID, int dropType)
    {
        int position = 0;
        outStreamBuffer = new byte[9];
        WriteByte((byte)Packet_c.FractionalCryptoCollection, ref position);
        WriteInt(collectedPlayerID, ref position);
        WriteInt(dropType, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendForgeWeaponTrackers(int itemID)
    {
        int position = 0;
        outStreamBuffer = new byte[5];
        WriteByte((byte)Packet_c.ForgWeaponTrackers, ref position);
        WriteInt(itemID, ref position); // Tells the server what weapon the client has tried to forge for tracking purposes
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendNPCAttack(int type)
    {
        int position = 0;
        outStreamBuffer = new byte[5];
        WriteByte((byte)Packet_c.NPCAttack, ref position);
        WriteInt(type, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendProjectileHit(string projectile)
    {
        int position = 0;
        outStreamBuffer = new byte[2 + projectile.Length];
        WriteByte((byte)Packet_c.ProjectileHit, ref position);
        WriteString(projectile, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    // Droppable Item/Resource Placement Packets

    public static void sendPlaceItem(int itemID, float x, float y, float z, float rotY)
    {
        int position = 0;
        // 21 = 1 opcode byte + 1 int + 4 floats, each 4 bytes.
        outStreamBuffer = new byte[21];
        WriteByte((byte)Packet_c.ItemPlace, ref position);
        WriteInt(itemID, ref position);
        WriteFloat(x, ref position);
        WriteFloat(y, ref position);
        WriteFloat(z, ref position);
        WriteFloat(rotY, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }

    public static void sendMineRock(int rockId)
    {
        int position = 0;
        outStreamBuffer = new byte[5];
        WriteByte((byte)Packet_c.MineRock, ref position);
        WriteInt(rockId, ref position);
        GISocket.Instance.addToOutStream(outStreamBuffer);
    }
    #endregion

    #endregion

    #region Write Helpers


    #region Write Single Value

    /// <summary>
    /// Write data into the byte buffer, increases position.
    /// </summary>
    /// <param name="data">Data to write.</param>
    private static void WriteByte(byte data, ref int position)
    {
        // A write past the end is skipped, but position still advances. The caller can then
        // compare position with the length.
        if (position < outStreamBuffer.Length)
            outStreamBuffer[position] = data;
        ++position;
    }

    private static void WriteShort(short data, ref int position)
    {
        // High byte first. Unlike WriteByte, this has no bounds check.
        outStreamBuffer[position] = (byte)(data >> 8);
        outStreamBuffer[position + 1] = (byte)(data);
        position += 2;
    }

    private static void WriteInt(int data, ref int position)
    {
        // Big-endian. For example, 258 becomes 00 00 01 02.
        outStreamBuffer[position] = (byte)(data >> 24);
        outStreamBuffer[position + 1] = (byte)(data >> 16);
        outStreamBuffer[position + 2] = (byte)(data >> 8);
        outStreamBuffer[position + 3] = (byte)(data);
        position += 4;
    }

    private static void WriteString(string data, ref int position)
    {
        // A string longer than 254 chars writes nothing and leaves position unchanged. The packet
        // then comes out short of its allocated size.
        if (data.Length > 254)
        {
            Debug.Log("Error: String length more than 255");
            return;
        }

        //legnth prefix
        outStreamBuffer[position] = (byte)data.Length;
        ++position;

        //string chars
        for (int i = 0; i < data.Length; i++)
        {
            // Each char keeps only its low 8 bits. Chars above 255 are therefore not sent intact.
            outStreamBuffer[position + i] = (byte)data[i];
        }

        position += data.Length;
    }

    /// <summary>
    /// Writes a string with a 4byte length
    /// </summary>
    private static void WriteLongString(string data, ref int position)
    {
        // Unlike WriteString, the length here takes 4 big-endian bytes.
        WriteInt(data.Length, ref position);
        //string chars
        for (int i = 0; i < data.Length; i++)
        {
            outStreamBuffer[position + i] = (byte)data[i];
        }

        position += data.Length;
    }


    private static void WriteFloat(float f, ref int position)
    {
        // Fixed point with two decimals, truncated toward zero. For example, 12.345 is sent as
        // 1234 and -0.019 as -1. Values beyond about ±21 million do not fit an int.
        WriteInt((int)(f * 100), ref position);
    }


    #endregion

    #endregion
}
