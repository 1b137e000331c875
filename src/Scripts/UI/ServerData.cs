/*
 * Immutable listing for one server: name, address, port, player count and password flag, set once
 * in the constructor.
 */
using UnityEngine;

public class ServerData
{
    public ServerData(string servername, string ip, int port, int player_amount, bool has_password)
    {
        this.servername = servername;
        this.ip = ip;
        this.port = port;
        this.player_amount = player_amount;
        this.has_password = has_password;
    }

    public string servername { get; }

    public string ip { get; }

    public int port { get; }

    public int player_amount { get; }

    public bool has_password { get; }
}
