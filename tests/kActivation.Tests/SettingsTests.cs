/*
 * Saves a random two-character LangCode, then finds it in kActivation.user.config under the
 * provider's settings path and in a new Settings; the random value keeps a file from an earlier
 * run from passing the test.
 */
using System.IO;
using System.Xml;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SavedSettingIsReadBackFromTheProvidersFile()
    {
        string code = Path.GetRandomFileName().Substring(0, 2);
        Settings saved = new Settings();
        saved.LangCode = code;
        saved.Save();

        string file = Path.Combine(new CustomSettingsProvider().GetAppSettingsPath(), "kActivation.user.config");
        XmlDocument doc = new XmlDocument();
        doc.Load(file);
        Assert.Equal(code, doc.SelectSingleNode("userSettings/LangCode").InnerText);
        Assert.Equal(code, new Settings().LangCode);
    }
}
