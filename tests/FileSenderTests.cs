/*
 * Runs FileSender.exe and FileReceiver.exe under mono as child processes inside a fresh temporary
 * directory, testing one send to a listening receiver and one send with nothing listening. The
 * constructor builds the tree both programs use: ENVIOS with direccion.txt, a data folder holding
 * a four-byte file, and an empty received folder. Dispose deletes the whole tree. The sender's
 * result is read from ENVIOS/datoserr.txt after it exits, and the receiver's result is read from
 * its standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    public class FileSenderTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FileSenderTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "ENVIOS"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            Directory.CreateDirectory(Path.Combine(dir, "received"));
            // The last byte, 250, is above 127, so the check also covers bytes outside ASCII.
            File.WriteAllBytes(Path.Combine(dir, "data", "datos.v1.txt"), new byte[] { 1, 2, 3, 250 });
            // Host, source folder and file name are joined by '+' on one line that ends in a
            // newline.
            File.WriteAllText(Path.Combine(dir, "ENVIOS", "direccion.txt"), "127.0.0.1+" + Path.Combine(dir, "data") + "+datos.v1.txt\n");
        }

        public void Dispose() => Directory.Delete(dir, true);

        private static Process Mono(string exe, string args, string workDir)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args)
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // MONO_IOMAP=all makes mono map path case and backslashes, so paths resolve as they
            // would on Windows.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        private string RunSender()
        {
            using (var sender = Mono("FileSender.exe", "", dir))
            {
                // The assertion fails if the sender is still running after 30 seconds. Once it has
                // exited, its report file is expected to exist.
                Assert.True(sender.WaitForExit(30000));
            }
            return File.ReadAllText(Path.Combine(dir, "ENVIOS", "datoserr.txt"));
        }

        [Fact]
        public void SendDeliversNameAndBytesAndReportsSuccess()
        {
            using (var receiver = Mono("FileReceiver.exe", "\"" + Path.Combine(dir, "received") + "\"", dir))
            {
                // This read blocks until the receiver prints its first line, so the sender starts
                // only after the receiver is listening.
                receiver.StandardOutput.ReadLine(); // "Listening on ..."
                try
                {
                    Assert.StartsWith("Archivo recibido correctamente", RunSender());
                    Assert.Equal("datos.v1.txt: 4 bytes", receiver.StandardOutput.ReadLine());
                    Assert.Equal(new byte[] { 1, 2, 3, 250 }, File.ReadAllBytes(Path.Combine(dir, "received", "datos.v1.txt")));
                }
                finally
                {
                    // The receiver is killed in finally, so it does not outlive a failed
                    // assertion.
                    receiver.Kill();
                }
            }
        }

        [Fact]
        public void SendWithNothingListeningReportsTheError()
        {
            Assert.StartsWith("Error en el envio del archivo", RunSender());
        }
    }
}
