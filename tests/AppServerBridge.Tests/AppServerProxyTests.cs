using System;
using System.Runtime.InteropServices;
using AppServerBridge;
using Xunit;

namespace AppServerBridge.Tests
{
    public class AppServerProxyTests
    {
        [Fact]
        public void UnaLlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            AppServerProxy proxy = new AppServerProxy();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
