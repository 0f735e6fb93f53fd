// Does the COM host's part: Example.exe HOST PORT USER PASSWORD SQL. There is no COM here, so the
// class is created with new.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmProavBD.KNmProav proav = new KNmProavBD.KNmProav();
            proav.Set_Appserver(args[0], args[1]);

            object dataOut;
            string txtError;
            int login = proav.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out txtError);
            Console.WriteLine("ProgramLogin: " + login + (login == 0 ? " " + string.Join(", ", (object[])dataOut) : " " + txtError));
            if (login == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + proav.BuscarFechaServidor());

                string stError;
                int retorno = proav.EjecutarSQL(new object[] { args[4] }, out dataOut, out stError);
                Console.WriteLine("EjecutarSQL: " + retorno + " " + string.Join(", ", (object[])dataOut) + " pStError: " + stError);
                proav.Dispose();
            }
        }
    }
}
