using System;
using System.Net;
using Xunit;

public class ProxySettingsTests
{
    [Fact]
    public void InitSmartReadsHostPortAndUserFromText()
    {
        ProxySettings ps = new ProxySettings();
        // An Unknown mode with an address in the text becomes Manual, and user, password, host and
        // port are read from user:pw@host:port.
        ps.InitSmart(ProxySettings.ProxyMode.Unknown, "user:pw@host:8080", null, null, null);

        Assert.Equal(ProxySettings.ProxyMode.Manual, ps.Mode);
        Assert.Equal("host", ps.Host);
        Assert.Equal(8080, ps.Port);
        Assert.Equal("user", ps.Username);
        Assert.Equal("pw", ps.Password);
    }

    [Fact]
    public void ExplicitPortAndUserWinOverText()
    {
        ProxySettings ps = new ProxySettings();
        // A separate port and separate credentials win over those inside the text.
        ps.InitSmart(ProxySettings.ProxyMode.Manual, "user:pw@host:8080", "3128", "admin", "secret");

        Assert.Equal(3128, ps.Port);
        Assert.Equal("admin", ps.Username);
        Assert.Equal("secret", ps.Password);
    }

    [Fact]
    public void ParseModeGivesUnknownOutOfRange()
    {
        // 2 is Manual; 3 is past the last mode and gives Unknown rather than throwing.
        Assert.Equal(ProxySettings.ProxyMode.Manual, ProxySettings.ParseMode(2));
        Assert.Equal(ProxySettings.ProxyMode.Unknown, ProxySettings.ParseMode(3));
    }

    [Fact]
    public void ManualModeGivesWebProxyWithItsAddress()
    {
        ProxySettings ps = new ProxySettings();
        ps.InitSmart(ProxySettings.ProxyMode.Manual, "proxy.local", "3128", null, null);

        IWebProxy wp;
        ps.AssignTo(out wp);

        Assert.Equal(new Uri("http://proxy.local:3128/"), ((WebProxy)wp).Address);
    }
}
