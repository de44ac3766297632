using System.Configuration;

/// <summary>
/// The user settings of the main window: the language, and the proxy that ProxySettings.InitSmart takes.
/// CustomSettingsProvider keeps them in its settings file.
/// </summary>
[SettingsProvider(typeof(CustomSettingsProvider))]
public sealed class Settings : ApplicationSettingsBase
{
	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string LangCode
	{
		get { return (string)this["LangCode"]; }
		set { this["LangCode"] = value; }
	}

	// A ProxySettings.ProxyMode value, read with ProxySettings.ParseMode.
	[UserScopedSetting]
	[DefaultSettingValue("0")]
	public int ProxyMode
	{
		get { return (int)this["ProxyMode"]; }
		set { this["ProxyMode"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string ProxyAddress
	{
		get { return (string)this["ProxyAddress"]; }
		set { this["ProxyAddress"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string ProxyPort
	{
		get { return (string)this["ProxyPort"]; }
		set { this["ProxyPort"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string ProxyUser
	{
		get { return (string)this["ProxyUser"]; }
		set { this["ProxyUser"] = value; }
	}

	[UserScopedSetting]
	[DefaultSettingValue("")]
	public string ProxyPassword
	{
		get { return (string)this["ProxyPassword"]; }
		set { this["ProxyPassword"] = value; }
	}
}
