using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NativeWebSocket;
using UnityEngine;

/// <summary>
/// Wraps a TCP client or a websocket behind one interface; the out buffer frames packets for TCP.
/// </summary>
public class GISocket
{
    // data stream
    private List<byte> _buffer = new List<byte>();
    
    // is this a websocket or a socket
    private bool webSockets;
    
    // the most recently created socket
    public static GISocket Instance { get; private set; }

    // Websocket 
    private GIWebSocket websocket;
    
    // singular socket
    private System.Net.Sockets.TcpClient socket;
    private NetworkStream stream;
    
    // Is this socket open or closed
    public bool closed = true;
    
    // Do it
    public GISocket(bool webSockets)
    {
        // Every new instance replaces the static Instance.
        Instance = this;
        this.webSockets = webSockets;
        if (webSockets)
        {
            websocket = new GIWebSocket();
            return;
        }
        socket = new TcpClient();
    }
    
    // open it
    public bool connect(string serverIP)
    {
        // if its a websocket
        if (webSockets)
        {
            // Websocket connect is not awaited, so this reports success before the socket opens.
            websocket.connect(serverIP, Config.SERVER_PORT);
            closed = false;
            return true;
        }

        try
        {
            // serverIP must be a numeric IP; host names make Parse throw, which returns false.
            IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(serverIP), Config.SERVER_PORT);
            
            // Blocking connect on the calling thread.
            socket.Connect(ipEndPoint);
            stream = socket.GetStream();
            socket.ReceiveBufferSize = 100000;
            closed = false;
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError("TCP Connection error: " + ex.Message);
            return false;
        }
    }

    // For websocket purposes only
    public void Update()
    {
        if (webSockets)
        {
            // NativeWebSocket delivers messages only when DispatchMessageQueue is pumped from
            // here.
            websocket.Update();
        }
    }

    // reads from socket
    public void readInputStream(ref byte[] data, int size)
    {
        // websocket based reading
        if (webSockets)
        {
            websocket.readInputStream(ref data, size);
            return;
        }
        
        // if the socket is null or closed do not read from it
        if (closed || stream == null)
            return;

        // read until the requested number of bytes has arrived
        int bytesRead = 0;
        // Blocks until all size bytes arrive; a zero read means the peer closed and throws.
        while (bytesRead < size)
        {
            int read = stream.Read(data, bytesRead, size - bytesRead);
            if (read <= 0) throw new IOException("EOF");
            bytesRead += read;
        }
    }

    // flush out what we gotta send
    public void pushOutStream()
    {
        if (webSockets)
        {
            websocket.send(_buffer.ToArray());
        }
        else
        {
            // The buffer is framed as a single packet, so everything queued since the last push
            // goes out together.
            send(_buffer.ToArray());   
        }
        _buffer.Clear();
    }
    
    // clear what we didnt send
    public void clearOutStream()
    {
        _buffer.Clear();
    }

    // put item for push queue
    public void addToOutStream(byte[] packet)
    {
        _buffer.AddRange(packet);
    }

    // number of bytes waiting to be read
    public int available()
    {
        if (webSockets) return websocket.available();
        // Reads the socket only while open; returns 0 once closed.
        if (!closed)
            return this.socket.Available;
        return 0;
    }

    // i do not think this does anything on websockets
    public void flush()
    {
        // Null on websockets, so this does nothing there.
        stream?.Flush();
    }
    
    // Closes the socket cleanly
    public void close()
    {
        if (webSockets)
        {
            websocket.close();
            closed = true;
        }
        else
        {
            // Close errors are swallowed so closed is always set.
            try
            {
                stream?.Close();
                socket?.Close();
            }
            catch
            {
            }
            
            closed = true;
            Debug.Log("Session closed.");
        }
    }
    
    // if a tcp socket core sends packet
    private void send(byte[] packet)
    {
        if (closed || stream == null) return;

        // Two byte big-endian header holds length minus one; a 5 byte packet gets header 0x00
        // 0x04.
        short payloadSize = (short)(packet.Length - 1);
        byte[] fullPacket = new byte[packet.Length + 2];
        fullPacket[0] = (byte)(payloadSize >> 8);
        fullPacket[1] = (byte)(payloadSize);

        for (int i = 0; i < packet.Length; i++)
        {
            fullPacket[i + 2] = packet[i];
        }

        // Send Packet
        try
        {
            stream.Write(fullPacket, 0, fullPacket.Length);
            stream.Flush();
        }
        catch (Exception ex)
        {
            Debug.LogError("Send error: " + ex.Message);
            // Any write failure closes the session.
            close();
        }
    }

    // helper if the client went afk and disconnected.
    public bool isClosed()
    {
        if (webSockets)
        {
            if (websocket == null)
                return true;
            return websocket.isClosed();
        }
        else return closed;
    }
}
