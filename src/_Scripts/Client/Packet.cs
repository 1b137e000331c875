/*
 * Holds a network message made of a command id, string parameters and a UTC tick timestamp. It
 * converts the message to and from newline-separated text: timestamp, command, then one line per
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Packet
{
    public string command_id;
    public string[] parameter;
    //10000 ticks = 1 millisecond
    public System.Int64 timestamp;

    public Packet(string command_id, List<string> parameter) : this(command_id, parameter.ToArray())
    {

    }
    public Packet(string command_id, params string[] parameter)
    {
        this.command_id = command_id;
        this.parameter = parameter;
        timestamp = System.DateTime.UtcNow.Ticks;
    }

    public override string ToString()
    {
        return timestamp + "\n" + command_id + "\n" + string.Join("\n", parameter);
    }

    /// <summary>
    /// Empty text, or text without a newline, gives null. With two lines the packet has no
    /// parameters; with more, each further line is one parameter, e.g. "5\nmove\n3\n4" gives
    /// command move, parameters 3 and 4, timestamp 5. A parameter containing a newline therefore
    /// comes back split.
    /// </summary>
    internal static Packet fromString(string str)
    {
        if(str.Length == 0)
        {
            return null;
        }

        string[] command_array = str.Split('\n');
        if (command_array.Length > 2)
        {
            string command_id = command_array[1];
            string timestamp_string = command_array[0];
            command_array = command_array.Where((source, index) => index > 1).ToArray();
            Packet packet = new Packet(command_id, command_array);
            
            try
            {
                // If the timestamp fails to parse, the packet keeps the current time set by the
                // constructor.
                packet.timestamp = System.Int64.Parse(timestamp_string);
            }
            catch(Exception e)
            {
            }
            return packet;
        }
        if (command_array.Length == 2)
        {
            Packet p = new Packet(command_array[1], new string[0]);
            try
            {
                p.timestamp = System.Int64.Parse(command_array[0]);
            }
            catch (Exception e)
            {
            }
            return p;
        }
        else
        {
            return null;
        }
    }
}
