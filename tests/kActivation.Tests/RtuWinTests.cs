/*
 * xUnit builds a new instance for each test, so the constructor writes a fresh keys file before
 * every test and points RTU_KEYS_FILE at it. The tests read rtu_win's results and rtuLastErr after
 * each call: version limits, the listing of the two keys, a C2V that names its key, the local
 * recipient's host, and refusal of update and rehost with null outputs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// rtu_win through the license manager stand-in (stubs/rtu_windows), with keys from a file of the test.
/// </summary>
public class RtuWinTests
{
    public RtuWinTests()
    {
        string keysFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // Key 111 is rehostable, with products 7 and 8, the latter nameless; key 222 is not
        // rehostable and has product 9.
        File.WriteAllText(keysFile, "<?xml version=\"1.0\" encoding=\"UTF-8\" ?><hasp_info>"
            + "<hasp id=\"111\" rehost=\"true\"><product id=\"7\" name=\"Designer\"/><product id=\"8\" name=\"\"/></hasp>"
            + "<hasp id=\"222\"><product id=\"9\" name=\"Viewer\"/></hasp>"
            + "</hasp_info>");
        Environment.SetEnvironmentVariable("RTU_KEYS_FILE", keysFile);
    }

    [Fact]
    public void VersionChecksPassBelowAndFailAboveTheManagersVersion()
    {
        // Runtime 9.0 passes and 9.13 fails; manager 9.12 passes and 10.0 fails; each failure
        // leaves LowVersion in rtuLastErr.
        Assert.True(rtu_win.CheckRteVers(9, 0));
        Assert.False(rtu_win.CheckRteVers(9, 13));
        Assert.Equal(rtu_win.RtuErr.LowVersion, rtu_win.rtuLastErr);

        Assert.True(rtu_win.CheckLmVers(9, 12));
        Assert.False(rtu_win.CheckLmVers(10, 0));
        Assert.Equal(rtu_win.RtuErr.LowVersion, rtu_win.rtuLastErr);
    }

    [Fact]
    public void SlKeysAreListedWithProductsAndRehost()
    {
        List<rtu_win.KeyInfo> keys = rtu_win.GetSlKeys();

        Assert.Equal(rtu_win.RtuErr.StatusOk, rtu_win.rtuLastErr);
        Assert.Equal(2, keys.Count);
        Assert.Equal("111", keys[0].KeyId);
        // A product with an empty name is listed by its id, here #8, and products are joined with
        // a comma.
        Assert.Equal("Designer, #8", keys[0].ProdList);
        Assert.True(keys[0].CanRehost);
        Assert.Equal("Viewer", keys[1].ProdList);
        Assert.False(keys[1].CanRehost);
    }

    [Fact]
    public void KeyC2VNamesTheKeyAndFailsForAnUnknownOne()
    {
        string c2v, keyId;
        Assert.True(rtu_win.GetKeyC2V("222", out c2v));
        Assert.True(rtu_win.GetResponseKey(c2v, out keyId));
        Assert.Equal("222", keyId);

        // An unknown key id fails with a null C2V and an error left in rtuLastErr.
        Assert.False(rtu_win.GetKeyC2V("999", out c2v));
        Assert.Null(c2v);
        Assert.NotEqual(rtu_win.RtuErr.StatusOk, rtu_win.rtuLastErr);
    }

    [Fact]
    public void LocalRecipientNamesThisHost()
    {
        string rid, host;
        Assert.True(rtu_win.GetLocalRid(out rid));
        Assert.True(rtu_win.GetRecipientHost(rid, out host));
        Assert.Equal(Environment.MachineName, host);
    }

    [Fact]
    public void UpdateAndRehostAreRefused()
    {
        string ack, h2h, rid;
        rtu_win.GetLocalRid(out rid);

        Assert.NotEqual(0, rtu_win.DoUpdate("<v2c/>", out ack));
        Assert.Null(ack);
        Assert.False(rtu_win.RehostKey("111", rid, out h2h));
        Assert.Null(h2h);
    }
}
