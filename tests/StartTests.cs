/*
 * Checks packet delivery and the first two starts. A local stub server answers more slowly than
 * the packet time-out, yet each packet's callback must still run exactly once, the next packet's
 * included. A new folder's first start must create an account with 5,000 gold and open the
 * tutorial intro. The second start must log in to the hangar.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartMakesAnAccountAndSecondStartLogsInToHome()
    {
        // Replies slower than the packet time-out: each packet goes again, yet its callback runs once and the next packet's too.
        var slow = new TcpListener(IPAddress.Parse("127.0.0.2"), 80);
        slow.Start();
        new Thread(() => { try { for (;;) { var c = slow.AcceptTcpClient(); new Thread(() => {
            var r = new StreamReader(c.GetStream());
            // Reads the request headers up to the blank line, then waits 1.5 s, longer than the 1
            // s time-out set below.
            while (r.ReadLine() != "") { }
            Thread.Sleep(1500);
            var b = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
            c.GetStream().Write(b, 0, b.Length);
            // Stopping the listener makes AcceptTcpClient throw, which ends the accept loop.
            c.Close(); }).Start(); } } catch (SocketException) { } }).Start();
        ServerManager.IPAddress = "127.0.0.2";
        var go = new GameObject("Packets");
        go.AddComponent<ServerManager>().CipherPassword = GameRun.Password;
        go.AddComponent<PacketManager>().TimeOut = 1f;
        int once = 0, next = 0;
        PacketManager.AddPacket(new PacketManager.Packet("GET", PacketManager.PacketType.Offline, "first", null, null, body => once++));
        PacketManager.AddPacket(new PacketManager.Packet("GET", PacketManager.PacketType.Offline, "next", null, null, body => next++));
        EngineLoop.Run(8);
        go.SetActive(false);
        slow.Stop();
        Assert.Equal(new[] { 1, 1 }, new[] { once, next });

        string data = GameRun.NewFolder();
        string first = GameRun.Play(data, "wait 10", "screen");
        Assert.Contains("[WidgetStrikeBegin]", first);
        var account = GameRun.Account(data);
        Assert.Equal(5000, (int)account["gold"]);

        string second = GameRun.Play(data, "wait 8", "screen");
        Assert.Contains("lblPlayerName: " + (string)account["name"], second);
        Assert.Contains("[WidgetHome]", second);
        Assert.Contains("lblFighterName: Falcon", second);
    }
}
