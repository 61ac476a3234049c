/*
 * Checks that a fresh App starts on a NavigationPage rooted at Login and that tapping RegistroBtn
 * opens RegistroPage without raising any alert.
 */
using Xamarin.Forms;
using Xunit;

namespace CobranzaApp.Tests
{
    public class ArranqueTests : Entorno
    {
        [Fact]
        public void LaAppArrancaEnLoginYRegistreseAquiAbreElRegistro()
        {
            var nav = Assert.IsType<NavigationPage>(App.MainPage);
            Assert.IsType<Login>(nav.RootPage);

            Pulsar(Actual, "RegistroBtn");

            Assert.IsType<RegistroPage>(Actual);
            Assert.Empty(Alertas);
        }
    }
}
