/*
 * Checks the bytes the client puts on the wire and how Packet reads them, without the game scene.
 * Capture accepts the client's GISocket on the game port with a plain TcpListener, runs the
 * sending code and returns the payload of the one frame that arrives. A frame is a two-byte
 * big-endian header followed by the payload, and a short string is one length byte followed by
 * ASCII text.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

[Collection("port 3194")]
public class WireFormatTests
{
    /// <summary>Runs send against a listener on the game port and returns the frame that arrives.</summary>
    private static byte[] Capture(Action send)
    {
        // The listener starts before the socket connects so the connection can be accepted.
        // Stopping it in finally frees the port for the next test even when an assert throws.
        var listener = new TcpListener(IPAddress.Loopback, 3194);
        listener.Start();
        try
        {
            var socket = new GISocket(false);
            Assert.True(socket.connect("127.0.0.1"));
            using var peer = listener.AcceptTcpClient();
            send();
            var stream = peer.GetStream();
            var header = new byte[2];
            stream.ReadExactly(header, 0, 2);
            // The header holds the payload length minus one, high byte first: a header of 0x01,
            // 0x02 is 258, so 259 bytes are read.
            var payload = new byte[((header[0] << 8) | header[1]) + 1];
            stream.ReadExactly(payload, 0, payload.Length);
            socket.close();
            return payload;
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// Builds a short string as the client writes it: "hi" becomes 2, 'h', 'i'.
    /// </summary>
    private static byte[] Str(string s) => new[] { (byte)s.Length }.Concat(Encoding.ASCII.GetBytes(s)).ToArray();

    [Fact]
    public void LoginRequestIsOpcodeOneAndFourStrings()
    {
        StandIn.Reset();
        var go = StandIn.BuildAssets(() => new GameObject("Client"));
        var client = go.AddComponent<Client>();
        // Client.Instance is pointed at the component built here, and its MAC string is read for
        // the expected frame.
        typeof(Client).GetProperty("Instance").SetValue(null, client);
        string mac = client.getMacAddress();

        var bytes = Capture(() => PacketManager.sendLoginRequest("alice", "secret"));

        // The expected frame is the opcode, the four bytes 0, 0, 0, 1, then the version, username,
        // password and MAC as short strings.
        var expected = new[] { (byte)Packet_c.LoginRequest, (byte)0, (byte)0, (byte)0, (byte)1 }
            .Concat(Str(Application.version)).Concat(Str("alice")).Concat(Str("secret")).Concat(Str(mac));
        Assert.Equal(expected, bytes);
    }

    [Fact]
    public void QueuedMessagesGoOutTogetherInOneFrame()
    {
        var bytes = Capture(() =>
        {
            PacketManager.sendChatMessage(new string('a', 255)); // too long for its length byte: not queued
            PacketManager.sendChatMessage("hi there");
            PacketManager.sendLogoutPacket();
            // pushOutStream sends everything queued as one frame, so the chat message and the
            // logout arrive together, in the order they were queued.
            GISocket.Instance.pushOutStream();
        });

        Assert.Equal(new[] { (byte)Packet_c.ChatMessage }.Concat(Str("hi there")).Append((byte)Packet_c.Logout), bytes);
    }

    [Fact]
    public void PacketReadsBigEndianFields()
    {
        var p = new Packet(new byte[]
        {
            0x12, 0x34,
            0x00, 0x00, 0x01, 0x00,
            0xFF, 0xFF, 0xFF, 0xFE,
            0x00, 0x00, 0x04, 0xD2,
            3, (byte)'a', (byte)'b', (byte)'c',
            0, 0, 0, 2, (byte)'o', (byte)'k',
            0
        });

        Assert.Equal(4660, p.readShort());
        Assert.Equal(256, p.readInt());
        Assert.Equal(-2, p.readInt());
        Assert.Equal(12.34f, p.readFloat(), 3);
        Assert.Equal("abc", p.readString());
        Assert.Equal("ok", p.readLongString());
        Assert.False(p.hasNext());
    }
}
