// Stand-in for the game's web servers (referrals, e-mail, images), which are not rebuilt here: on a free port
// of this machine it answers every request 200 with an empty body and prints its request line. The program's
// HttpClient.DefaultProxy, pointed at Address, brings the addresses that the code names here.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer
{
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    public readonly string Address;

    public GameServer()
    {
        listener.Start();
        Address = "http://" + listener.LocalEndpoint;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    void Serve()
    {
        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream);
                Console.WriteLine("GameServer: " + reader.ReadLine());
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                stream.Write(answer, 0, answer.Length);
            }
        }
    }
}
