using System;
using System.Runtime.InteropServices;
using KNmMotcoBD;
using Xunit;

namespace KNmMotcoBD.Tests
{
    public class KNmMotcoTests
    {
        [Fact]
        public void CallsBeforeSetAppserverFailWithComException()
        {
            var motco = new KNmMotco();
            object dataOut;
            Assert.Throws<COMException>(() => motco.BuscarFechaServidor());
            Assert.Throws<COMException>(() => motco.Generic(new object[] { "x" }, out dataOut));
        }
    }
}
