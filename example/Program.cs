// Does the MIDAS client's part: creates the class (CreateObject("KNmMotcoBD.KNmMotco") on
// Windows), points it at the application server, signs in and makes one call of each job.
using System;
using System.Text;
using KNmMotcoBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Takes its arguments in order as server host, port, user and password; with fewer
            // than four arguments indexing fails before any connection is made.
            var motco = new KNmMotco();
            motco.Set_Appserver(args[0], args[1]);
            // ownerData and parametros are passed by ref to several calls below, so each call
            // receives whatever the previous one left in them.
            object datos, ownerData = "cliente", parametros = "";
            string error;
            // A nonzero result means the login was refused, with the reason in error; every call
            // after this needs a signed-in session, so the program stops here.
            if (motco.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return;
            }
            Console.WriteLine("ProgramLogin: " + string.Join(", ", (object[])datos));

            int errores, registros;
            motco.AS_ApplyUpdates("Empleados", Encoding.UTF8.GetBytes("paquete de empleados"), 0, out errores, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + errores + " error(es)");
            // The cast assumes the packet comes back as the same bytes that were stored.
            var paquete = (byte[])motco.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString(paquete));
            Console.WriteLine("AS_GetProviderNames: " + motco.AS_GetProviderNames());
            // parametros now carries a number to AS_Execute; since it is ref, the value printed
            // afterwards is whatever the call hands back.
            parametros = 2026;
            motco.AS_Execute("Empleados", "ACTUALIZAR", ref parametros, ref ownerData);
            Console.WriteLine("AS_Execute: ACTUALIZAR " + parametros);
            Console.WriteLine("AS_GetParams: " + motco.AS_GetParams("Empleados", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + motco.AS_RowRequest("Empleados", 7, 1, ref ownerData));
            Console.WriteLine("AS_DataRequest: " + motco.AS_DataRequest("Empleados", new object[] { "a", "b" }));

            motco.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: EMP01");
            motco.ActualizarSalidas("NM001");
            Console.WriteLine("ActualizarSalidas: NM001");
            var total = motco.Generic(new object[] { "uno", "dos" }, out datos);
            Console.WriteLine("Generic: " + total + " -> " + string.Join(", ", (object[])datos));
            Console.WriteLine("BuscarFechaServidor: " + motco.BuscarFechaServidor());
            motco.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", args[2], out datos);
            Console.WriteLine("BuscarPathProgramaArreglo: " + string.Join(", ", (object[])datos));
            Console.WriteLine("GenerarRMT: " + motco.GenerarRMT(new object[] { "NM001", 2026 }));
            var filas = motco.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS WHERE ID = ?", 5 }, out datos, out error);
            Console.WriteLine("EjecutarSQL: " + filas + " -> " + string.Join(", ", (object[])datos));
            // After Dispose, further calls on motco throw COMException, as the tests expect.
            motco.Dispose();
        }
    }
}
