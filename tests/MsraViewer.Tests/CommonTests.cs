using System.Net;
using Xunit;

namespace MsraViewer.Tests
{
    public class CommonTests
    {
        private readonly Common common = new Common();

        [Fact]
        public void AnAddressLiteralResolvesToItself()
        {
            IPAddress address;
            Assert.True(common.GetResolvedConnecionIPAddress("192.0.2.7", out address));
            Assert.Equal(IPAddress.Parse("192.0.2.7"), address);
        }

        [Fact]
        public void ANameThatCannotResolveGivesFalseAndNull()
        {
            IPAddress address;
            Assert.False(common.GetResolvedConnecionIPAddress(new string('x', 64) + ".invalid", out address));
            Assert.Null(address);
        }
    }
}
