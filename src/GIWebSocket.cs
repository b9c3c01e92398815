using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using NativeWebSocket;
using UnityEngine;


public class GIWebSocket
{
    private WebSocket websocket;
    private Queue inputStream;
    /// <summary>
    /// Starts as false, so isClosed reports open before any connection exists; only the close
    /// handler and close() set it.
    /// </summary>
    private bool closed;
    public GIWebSocket()
    {
        
        inputStream = new Queue();
    }

    public async Task<bool> connect(string serverIP, int port)
    {
        websocket = new WebSocket("ws://" + serverIP + ":" + port,null);

        websocket.OnOpen += () =>
        {
            closed = false;
            Debug.Log("Connection open!");
            // Sending the login from the open handler means it always goes out after the handshake
            // has finished.
            PacketManager.sendLoginRequest(Client.Instance.myUsername, Client.Instance.myPassword);
        };

        websocket.OnError += (e) =>
        {
            Debug.Log("Error! " + e);
            UIManager.Instance.LoginMessage.text = "Error connecting to server.";
        };

        websocket.OnClose += (e) =>
        {
            Debug.Log("Connection closed!");
            closed = true;
        };

        websocket.OnMessage += (bytes) =>
        {
            string msg = "";
            // A two-byte message whose second byte is 0x02 is dropped entirely and none of its
            // bytes reach the queue.
            if ((bytes.Length == 2) && (bytes[1] == 0x02))
                return;
            foreach (byte b in bytes)
            {
                msg += b.ToString() + " ";
                inputStream.Enqueue(b);
            }
        };
        await websocket.Connect();
        return true;
    }
    
    /// <summary>
    /// DispatchMessageQueue runs the queued open, message, error and close handlers on the calling
    /// thread.
    /// </summary>
    public void Update()
    {
        if (websocket is not null)
            websocket.DispatchMessageQueue();
    }
    
    public async void SendWebSocketMessage()
    {
        if (websocket.State == WebSocketState.Open)
        {
            // Sending bytes
            await websocket.Send(new byte[] { 10, 20, 30 });

            // Sending plain text
            await websocket.SendText("plain text message");
        }
        else
        {
            Debug.Log("not connected.");
        }
    }
    
    public void readInputStream(ref byte[] data, int size)
    {
        // The count check comes before the state check, so asking for more bytes than are queued
        // throws even on a closed socket, and the queued bytes stay in place.
        if (size > inputStream.Count)
            throw new IOException("EOF");
        // When the socket is not open, nothing is dequeued and data is left unchanged.
        if (websocket.State == WebSocketState.Open)
        {
            // take the requested bytes from the queue
            for (int i = 0; i < size; i++)
            {
                data[i] = (byte)inputStream.Dequeue();
            }
        }
    }

    /// <summary>
    /// Packets are dropped without error when there is no socket or it is not open.
    /// </summary>
    public void send(byte[] packet)
    {
        if (websocket is null)
            return;
        if (websocket.State == WebSocketState.Open)
            websocket.Send(packet);
    }

    public int available()
    {
        return inputStream.Count;
    }
    public void close()
    {
        websocket.Close();
        // The flag is set right away instead of waiting for the close handler.
        closed = true;
    }
    
    public bool isClosed()
    {
        return closed;
    }
}
