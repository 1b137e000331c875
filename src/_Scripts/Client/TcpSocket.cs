/*
 * Wraps a TCP connection that exchanges UTF-8 text messages, each ending with the \x04 character.
 * Text collected by write is sent together with the next writeLine. readLine returns only complete
 * messages and keeps a trailing partial one for the next read, and Receive turns those messages
 * into Packet objects. After a network error, Send retries through NetworkController's socket.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Linq;
using System.IO;
using System.Text;
using System.Collections.Generic;

public class TcpSocket
{
    public static int transmission_bits = 1024;
    public static char packet_end_indicator = '\x04';

    private TcpClient _client;
    private NetworkStream _stream;

    public TcpClient client
    {
        get
        {
            return _client;
        }
    }

    public NetworkStream stream
    {
        get
        {
            return _stream;
        }
    }

    public bool IsConnected
    {
        get
        {
            try
            {
                // Poll returning true means data is waiting or the peer has closed. A one-byte
                // peek that returns 0 bytes identifies the closed case, and any exception counts
                // as disconnected.
                if (client != null && client.Client != null && client.Client.Connected && stream.CanRead)
                {
                    if (client.Client.Poll(0, SelectMode.SelectRead))
                    {
                        byte[] buff = new byte[1];
                        if (client.Client.Receive(buff, SocketFlags.Peek) == 0)
                            return false;
                        else
                            return true;
                    }
                    else
                        return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
    }

    string buffer = "";
    string read_buffer = "";
    /// <summary>
    /// The stateful decoder keeps a multi-byte UTF-8 character that is split across two reads, so
    /// it is decoded whole on the next read.
    /// </summary>
    Decoder decoder = Encoding.UTF8.GetDecoder();

    public TcpSocket(TcpClient client)
    {
        _client = client;
        // NoDelay disables Nagle's algorithm, so short messages go out immediately.
        client.Client.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
        _stream = client.GetStream();
    }

    public TcpSocket(string ip, int port) : this(new TcpClient(ip, port))
    {

    }

    public void writeLine(string str)
    {
        byte[] writeBuffer = Encoding.UTF8.GetBytes(buffer + str + packet_end_indicator);
        buffer = "";
        stream.Write(writeBuffer, 0, writeBuffer.Length);
        stream.Flush();
    }

    public void write(string str)
    {
        buffer += str;
    }

    public string readLine()
    {
        // Reads at most transmission_bits bytes per call and may block until data arrives. An
        // IOException gives null.
        byte[] data = new byte[transmission_bits];
        int size;
        try
        {
            size = stream.Read(data, 0, data.Length);
        }
        catch (IOException)
        {
            return null;
        }
        char[] chars = new char[Encoding.UTF8.GetMaxCharCount(size)];
        string reading = new string(chars, 0, decoder.GetChars(data, 0, size, chars, 0));
        reading = read_buffer + reading;
        reading = reading.Replace(char.ToString('\0'), "");
        // A chunk ending with the terminator completes every message in it. The text without its
        // last terminator may still hold several messages joined by \x04.
        if (reading.EndsWith(packet_end_indicator+""))
        {
            reading = reading.Substring(0, reading.Length - 1);
            read_buffer = "";
            return reading;
        }
        else
        {
            // Otherwise the last piece is incomplete and is kept for the next call, e.g. "A\x04B"
            // returns "A" and keeps "B". Text with no terminator at all returns an empty string.
            string[] arr = reading.Split(packet_end_indicator);
            if(arr.Length == 0)
            {
                return null;
            }
            string ret = "";
            for(int i = 0; i < arr.Length-1; i++)
            {
                ret += (i>0?packet_end_indicator+"":"")+arr[i];
            }
            read_buffer = arr[arr.Length - 1];
            return ret;
        }
    }

    public void Send(Packet packet)
    {
        try
        {
            writeLine(packet.ToString());
        }
        catch(Exception e)
        {
            // Other exceptions are dropped silently. The retry writes on NetworkController's
            // current game socket, which need not be this object.
            if(e is SocketException || e is IOException)
            {
                NetworkController.current.ReconnectWithSessionKey();
                NetworkController.current.gamesocket.writeLine(packet.ToString());
            }
        }
    }

    public Packet[] Receive()
    {
        string result = readLine();
        if (result == null)
        {
            return null;
        }
        // Empty pieces are skipped, so an empty result gives an empty array; null is returned only
        // when the read failed. A piece that Packet.fromString rejects adds a null entry.
        string[] res_arr = result.Split(packet_end_indicator);
        List<Packet> packets = new List<Packet>();
        foreach(string str in res_arr)
        {
            if(str.Length > 0)
            {
                packets.Add(Packet.fromString(str));
            }
        }
        return packets.ToArray();
    }

    public void close()
    {
        try
        {
            // Sends a packet whose command is the terminator character before closing. Send errors
            // are ignored, so the stream and client are still closed.
            writeLine(new Packet(packet_end_indicator + "", new string[0]).ToString());
        }
        catch
        {
        }
        stream.Close();
        stream.Dispose();
        client.Close();
    }
}
