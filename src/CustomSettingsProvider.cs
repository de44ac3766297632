using System;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Collections.Specialized;
using System.Configuration;

/// <summary>
/// Keeps all user settings in a single XML file under LocalApplicationData, not in the default
/// per-version config location.
/// </summary>
public class CustomSettingsProvider : SettingsProvider
{
	const string SETTINGSROOT = "userSettings";
	const string COMPANYNAME = "WELLETEC";
	//XML Root Node    
	XmlDocument settingsXml;

	//Override Initialize        
	public override void Initialize(string name,
		NameValueCollection col)
	{
		// The name argument is ignored, and the assembly name is passed to the base class instead.
		base.Initialize(this.ApplicationName, col);
	}

	//Override ApplicationName
	public override string ApplicationName
	{
		get
		{
			string exeName = Assembly.GetExecutingAssembly().GetName().Name;
			return exeName;
		}
		set
		{
			//do nothing
		}
	}

	// Override Name
	public override string Name
	{
		get { return "CustomSettingsProvider"; }
	}

	/// <summary>
	/// The folder includes a fixed "2.0" segment, so settings stay in the same place across
	/// application versions.
	/// </summary>
	public virtual string GetAppSettingsPath()
	{ 
		string appDataDir = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		string settingsDir = Path.Combine(appDataDir, COMPANYNAME);
		settingsDir = Path.Combine(settingsDir, ApplicationName);
		settingsDir = Path.Combine(settingsDir, "2.0");
		return settingsDir;
	}

	public virtual string GetAppSettingsFilename()
	{
		return ApplicationName + ".user.config";
	}

	//Override SetPropertyValues
	public override void SetPropertyValues(SettingsContext context, 
		SettingsPropertyValueCollection propvals)
	{
		//Iterate through the settings to be stored
		foreach (SettingsPropertyValue propVal in propvals)
		{
			SetValue(propVal);
		}
		{
			try
			{
				//Save the Application Settings XML File
				string settingsDir = GetAppSettingsPath();
				if (!Directory.Exists(settingsDir))
				{
					Directory.CreateDirectory(settingsDir);
				}
				string settingsPath = Path.Combine(settingsDir, GetAppSettingsFilename());
				SettingsXml.Save(settingsPath);
			}
			catch (Exception)
			{
			}
		}
	}

	//Override GetPropertyValues
	public override SettingsPropertyValueCollection GetPropertyValues(
		SettingsContext context, SettingsPropertyCollection props)
	{
		//Create new collection of values
		SettingsPropertyValueCollection settsvals = new SettingsPropertyValueCollection();

		//Iterate through the settings to be retrieved
		foreach (SettingsProperty sp in props)
		{

			SettingsPropertyValue setval = new SettingsPropertyValue(sp)
			{
				IsDirty = false,
				SerializedValue = GetValue(sp),
			};

			settsvals.Add(setval);
		}

		return settsvals;
	}

	/// <summary>
	/// The document is loaded lazily, once. If loading fails for any reason, including a corrupt
	/// file, it is replaced by an empty userSettings root, and that empty state is written over the
	/// file on the next save.
	/// </summary>
	XmlDocument SettingsXml
	{
		get
		{
			//If we dont hold an xml document, try opening one.  
			//If it doesnt exist then create a new one ready.
			if (settingsXml == null)
			{
				settingsXml = new XmlDocument();
				try
				{
					settingsXml.Load(Path.Combine(GetAppSettingsPath(),
						GetAppSettingsFilename()));
				}
				catch (Exception)
				{
					//Create new document
					XmlDeclaration dec = 
						settingsXml.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
					settingsXml.AppendChild(dec);

					XmlNode rootNode;
					rootNode = settingsXml.CreateNode(XmlNodeType.Element, 
						SETTINGSROOT, "");
					settingsXml.AppendChild(rootNode);
				}
			}

			return settingsXml;
		}
	}

	/// <summary>
	/// A missing node makes InnerText throw, and the setting's default value is used instead. An
	/// empty string is used when there is no default.
	/// </summary>
	string GetValue(SettingsProperty setting)
	{
		string ret = "";
		try
		{
			ret = IsRoaming(setting) ?
				SettingsXml.SelectSingleNode(SETTINGSROOT + "/" + setting.Name).InnerText :
				SettingsXml.SelectSingleNode(SETTINGSROOT + "/" + 
				System.Environment.MachineName + "/" + setting.Name).InnerText;
		}
		catch (Exception)
		{
			ret = setting.DefaultValue != null ? setting.DefaultValue.ToString() : "";
		}
		return ret;
	}

	void SetValue(SettingsPropertyValue propVal)
	{
		XmlElement eSetting = null;

		//Write the value based on the Roaming Flag
		try
		{
			// IsRoaming always returns true, so values are stored directly under userSettings and
			// the per-machine branches are never taken.
			if (IsRoaming(propVal.Property))
				eSetting = (XmlElement)SettingsXml.SelectSingleNode(SETTINGSROOT + "/" + propVal.Name);
			else
				eSetting = (XmlElement)SettingsXml.SelectSingleNode(SETTINGSROOT + "/"
				  + System.Environment.MachineName + "/" + propVal.Name);
		}
		catch (Exception)
		{
			eSetting = null;
		}

		if (eSetting != null)
		{
			// Replace old value
			eSetting.InnerText = propVal.SerializedValue != null ? 
				propVal.SerializedValue.ToString() : "";
		}
		else
		{
			//Create an New node for the value based on the roaming flag
			if (IsRoaming(propVal.Property))
			{
				//Create an value and append it to the Application Settings Node
				eSetting = SettingsXml.CreateElement(propVal.Name);
				eSetting.InnerText = propVal.SerializedValue != null ?
					propVal.SerializedValue.ToString() : "";
				SettingsXml.SelectSingleNode(SETTINGSROOT).AppendChild(eSetting);
			}
			else
			{
				XmlElement machineNode = null;
				//Try and retrieve a Machine Name node based on the machine name:
				//If it doesnt exist we have to create it
				try
				{
					machineNode = (XmlElement)SettingsXml.SelectSingleNode(SETTINGSROOT
					  + "/" + System.Environment.MachineName);
				}
				catch (Exception)
				{
					machineNode = SettingsXml.CreateElement(System.Environment.MachineName);
					SettingsXml.SelectSingleNode(SETTINGSROOT).AppendChild(machineNode);
				}
				if (machineNode == null)
				{
					machineNode = SettingsXml.CreateElement(System.Environment.MachineName);
					SettingsXml.SelectSingleNode(SETTINGSROOT).AppendChild(machineNode);
				}
				// Create an new node for this value, setting its inner 
				// text to the serialized value of the settng object
				eSetting = SettingsXml.CreateElement(propVal.Name);
				eSetting.InnerText = propVal.SerializedValue != null ? 
					propVal.SerializedValue.ToString() : "";
				machineNode.AppendChild(eSetting);
			}
		}
	}

	/// <summary>
	/// Every setting is treated as roaming, so the machine-name layout is never used.
	/// </summary>
	bool IsRoaming(SettingsProperty prop)
	{
		return true;
	}
}
