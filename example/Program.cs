/*
 * Runs a client's steps in order against the server and port given as arguments: log in with the
 * given user and password, then ask for the server's date, pick company 01, run one SQL count,
 * fetch records from one provider, print each answer and release the client.
 */
using System;
using KGnUsuarBD;

namespace Example
{
    /// <summary>
    /// Example.exe server port user password: does a client program's part against the application
    /// server: connect, log in, then a few calls.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            KGnUsuar usuar = new KGnUsuar();
            usuar.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            int login = usuar.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            // A result of 1 means the login was refused, and error holds the server's text. The
            // program stops here with exit code 1, because the later calls need a logged-in
            // session.
            if (login == 1)
                return 1;

            Console.WriteLine("BuscarFechaServidor: " + usuar.BuscarFechaServidor());
            usuar.AsignaEmpresa(new object[] { "01" });
            int result = usuar.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM programas" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " [" + string.Join(", ", (object[])dataOut) + "] " + error);
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            object records = usuar.AS_GetRecords("dspProgramas", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + ")");
            usuar.Dispose();
            return 0;
        }
    }
}
