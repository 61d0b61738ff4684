// Stand-in for the file sender's server, which is not to be had: a small receiver on loopback
// port 5656. Each connection carries <4-byte name length><ASCII name><file bytes> and ends when
// the sender closes it; the bytes are written under the sent name into the folder given as the
// first argument (the current folder by default).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace FileReceiver
{
    class Program
    {
        static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : ".";
            TcpListener listener = new TcpListener(IPAddress.Loopback, 5656);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:5656");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (MemoryStream received = new MemoryStream())
                {
                    client.GetStream().CopyTo(received);
                    byte[] data = received.ToArray();
                    int nameLength = BitConverter.ToInt32(data, 0);
                    string name = Encoding.ASCII.GetString(data, 4, nameLength);
                    int start = 4 + nameLength;
                    using (FileStream file = File.Create(Path.Combine(folder, Path.GetFileName(name))))
                        file.Write(data, start, data.Length - start);
                    Console.WriteLine("{0}: {1} bytes", name, data.Length - start);
                }
            }
        }
    }
}
