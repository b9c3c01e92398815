extern alias server;
using System;
using System.IO;
using server::GameServerStandIn;
using UnityEngine;
using Xunit;

[Collection("port 3194")]
public class WorldScratch
{
    static void Feed(int id, params object[] f)
    {
        Console.WriteLine("== " + id);
        try { Client.Instance.processPacket(new Packet(GameServer.Frame(new[] { GameServer.Message(id, f) })[4..])); }
        catch (Exception e) { Console.WriteLine("THROW " + e); }
        GameHost.Frames(3);
    }

    [Fact]
    public void Scratch()
    {
        var w = new StreamWriter("/tmp/world/scratch.log") { AutoFlush = true };
        Console.SetOut(w);
        PlayerPrefs.FilePath = null;
        GameHost.Start(); GameHost.Frames(2);
        Feed(40, (byte)0, (short)1, 0);
        foreach (var line in File.ReadAllLines("/tmp/world/msgs.txt"))
        {
            if (line.StartsWith("#") || line.Trim() == "") continue;
            if (line.StartsWith("frames")) { GameHost.Frames(int.Parse(line.Split(' ')[1])); continue; }
            if (line.StartsWith("show")) { try { Console.WriteLine(GameHost.Run(line)); } catch (Exception e) { Console.WriteLine("SHOWERR " + e.Message); } continue; }
            var t = line.Split(' ');
            var args = new object[t.Length - 1];
            for (int i = 1; i < t.Length; i++)
            {
                var k = t[i].Substring(0, t[i].IndexOf(':')); var v = t[i].Substring(t[i].IndexOf(':') + 1);
                args[i - 1] = k switch { "b" => (object)byte.Parse(v), "s" => short.Parse(v), "i" => int.Parse(v), "f" => double.Parse(v), "lstr" => new LongString(v), _ => v };
            }
            Feed(int.Parse(t[0]), args);
        }
        w.Flush();
    }
}
