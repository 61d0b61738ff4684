using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SET
{
    class Program
    {
        static void Main(string[] args)
        {
            //se obtiene el directorio donde se encuentra el archivo a enviar
            StreamReader read = new StreamReader(@".\ENVIOS\direccion.txt");
            string linea  = read.ReadLine();
            read.Close();
            //se obtiene la direccion del servidor al cual enviar el archivo
            var datos = linea.Split('+');
            string direccion = datos[0];
            //se obtiene carpeta y nombre del archivo a enviar
            string carpeta = datos[1];
            string nomarchivo = datos[2];
            int tectpk=0;
            Socket socket = null;
            try
            {
                // se obtiene la direccion ip del servidor para establecer la conexion
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(direccion), 5656);
                // se define un nuevo socket
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

                // Nombre del archivo a enviar
                byte[] fileNameByte = Encoding.ASCII.GetBytes(nomarchivo);
                // Se carga el archivo en un nuevo byte array
                byte[] fileData = File.ReadAllBytes(@carpeta+@"\"+nomarchivo);
                // Creamos un paquete con toda la informacion
                byte[] clientData = new byte[4 + fileNameByte.Length + fileData.Length];
                // Se coloca el primer dato como el largo del nombre del archivo
                byte[] fileNameLen = BitConverter.GetBytes(nomarchivo.Length);
                // Ponemos toda la informacion en el paquete a enviar
                fileNameLen.CopyTo(clientData, 0);
                // Packet layout is a 4-byte name length in machine byte order, then the ASCII
                // name, then the file bytes. For example, "a.txt" with 100 bytes of data gives 4 +
                // 5 + 100 = 109 bytes.
                fileNameByte.CopyTo(clientData, 4);
                fileData.CopyTo(clientData, 4 + fileNameByte.Length);
                // The connection is opened only after the file has been read, so a missing file
                // fails without contacting the server.
                socket.Connect(ep);
                socket.Send(clientData);
                Console.WriteLine("Archivo: {0} ha sido enviado", nomarchivo);
                socket.Close();

                //se cambia el nombre del archivo de confirmacion de recibido para evitar 
                //sobreescritura en caso de multiples envios
                if (tectpk<1)
                {
                    // The status file name keeps only the text before the first dot.
                    // "datos.v1.txt" becomes "datoserr.txt", and the same name is used on success
                    // and on failure.
                    string[] nco = nomarchivo.Split('.');
                    StreamWriter confirmar = new StreamWriter(@".\ENVIOS\" + nco[0] + "err.txt");
                    confirmar.WriteLine("Archivo recibido correctamente");
                    confirmar.Close();
                    tectpk = 100;
                    Console.WriteLine("Archivo recibido correctamente " );
                }
            }
            catch (Exception error)
            {
                // This catch covers a bad address, an unreadable file, and connect or send
                // failures.
                if (socket != null)
                    socket.Close();
                string[] nco = nomarchivo.Split('.');
                StreamWriter confirmar = new StreamWriter(@".\ENVIOS\" + nco[0] + "err.txt");
                confirmar.WriteLine("Error en el envio del archivo "+ error.Message);
                confirmar.Close();
                tectpk = 100;
                Console.WriteLine("Error en el envio del archivo "+error.Message);
            }
        }
    }
}
