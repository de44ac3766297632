/*
 * Wraps a native licensing library whose entry points are imported by ordinal. Each public wrapper
 * copies the unmanaged ANSI reply into a managed string and then hands the pointer back through
 * FreePtr. The Check, Get and RehostKey methods build XML scope and format requests, call these
 * wrappers, parse the XML replies, and return a bool. The detailed code goes into the shared
 * static rtuLastErr. Each of these methods first sets rtuLastErr to a fallback code and overwrites
 * it as it goes, and any exception is caught and recorded as RtuErr.Exception.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Xml;
using System.Runtime.InteropServices;

/// <summary>
/// Обертка интерфейса LicenseManager
/// </summary>
public static class rtu_win
{
	private const string dll_name = "rtu_windows.dll";

	/// <summary>
	/// Native int results are cast straight into this type, so values with no named member still
	/// flow through rtuLastErr. Undefined and RtuErrMin share the value 100.
	/// </summary>
	public enum RtuErr
	{
		StatusOk = 0,       // код: ОК
		RtuErrMin = 100,    // начало диапазона ошибок
		Undefined = 100,    // неопределенная ошибка
		Exception = 101,    // ошибка .NET
		LowVersion = 102,   // устаревшая версия менеджера
		NoService = 103,    // сервис менеджера недоступен
		NoUpdateInfo = 104, // нет информации по обновлению
		NoKeyInfo = 105,    // нет информации по ключу
		BadRecipient = 106, // неправильный получатель
		NoHostName = 107,   // нет информации по имени компьютера
		BadRehost = 108,    // неправильные параметры перелицензирования
		BadFingerprn = 109, // нельзя получить отпечаток
		RtuErrMax = 200,    // конец диапазона ошибок
	}
	/// <summary>
	/// Holds the status of the most recent Check, Get or Rehost call. Every such method overwrites
	/// it, so it must be read right after the call of interest.
	/// </summary>
	public static RtuErr rtuLastErr;

	[DllImport(dll_name, EntryPoint = "#3", CallingConvention = CallingConvention.StdCall)]
	public static extern void FreePtr(IntPtr info);

	[DllImport(dll_name, EntryPoint = "#5", CallingConvention = CallingConvention.StdCall)]
	public static extern int GetPrefix();

	[DllImport(dll_name, EntryPoint = "#1", CallingConvention = CallingConvention.StdCall)]
	private static extern int __Rtu_GetVersion(out uint major, out uint minor, out uint server, out uint build);
	/// <summary>
	/// The four unsigned parts are cast to int and packed into a Version. This happens whatever res
	/// reports.
	/// </summary>
	public static int GetVersion(out Version apiVer)
	{
		uint major, minor, server, build;
		int res = __Rtu_GetVersion(out major, out minor, out server, out build);
		apiVer = new Version((int)major, (int)minor, (int)server, (int)build);
		return res;
	}

	public const string rtuHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";

	[DllImport(dll_name, EntryPoint = "#2", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	private static extern int __Rtu_GetInfo([MarshalAs(UnmanagedType.LPStr)] string scope, [MarshalAs(UnmanagedType.LPStr)] string format, ref IntPtr info);
	/// <summary>
	/// The native call fills data_ptr with a string owned by the library. The text must be copied
	/// before FreePtr releases it, so these two lines cannot swap order. A pointer left at zero
	/// gives a null info.
	/// </summary>
	public static int GetInfo(string scope, string format, out string info)
	{
		IntPtr data_ptr = IntPtr.Zero;
		int res = __Rtu_GetInfo(scope, format, ref data_ptr);
		info = Marshal.PtrToStringAnsi(data_ptr);
		FreePtr(data_ptr);
		return res;
	}

	[DllImport(dll_name, EntryPoint = "#4", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
	private static extern int __Rtu_Update([MarshalAs(UnmanagedType.LPStr)] string update_data, ref IntPtr ack_data);
	/// <summary>
	/// Same copy-then-free order as GetInfo, here for the acknowledgement text.
	/// </summary>
	public static int DoUpdate(string update_data, out string ack_data)
	{
		IntPtr ack_ptr = IntPtr.Zero;
		int res = __Rtu_Update(update_data, ref ack_ptr);
		ack_data = Marshal.PtrToStringAnsi(ack_ptr);
		FreePtr(ack_ptr);
		return res;
	}

	[DllImport(dll_name, EntryPoint = "#6", CallingConvention = CallingConvention.StdCall)]
	private static extern int __Rtu_Transfer([MarshalAs(UnmanagedType.LPStr)] string action, [MarshalAs(UnmanagedType.LPStr)] string scope, [MarshalAs(UnmanagedType.LPStr)] string recipient, ref IntPtr info);
	public static int DoTransfer(string action, string scope, string recipient, out string info)
	{
		IntPtr info_ptr = IntPtr.Zero;
		int res = __Rtu_Transfer(action, scope, recipient, ref info_ptr);
		info = Marshal.PtrToStringAnsi(info_ptr);
		FreePtr(info_ptr);
		return res;
	}

	public static void rtu_test()
	{
	}

	public static bool CheckLmsRunning()
	{
		rtuLastErr = RtuErr.RtuErrMin;
		try
		{
			// Looks up the Windows service by name. Any status other than Running maps to
			// NoService. A service that is not installed shows up as an exception, and its inner
			// Win32 code then decides between NoService and Exception.
			ServiceController ctlLm = new ServiceController("hasplms");
			if (ctlLm.Status == ServiceControllerStatus.Running)
			{
				rtuLastErr = RtuErr.StatusOk;
			}
			else
			{
				rtuLastErr = RtuErr.NoService;
			}
			string msg = String.Format("{0}: '{1}': {2}", "hasplms", ctlLm.DisplayName, ctlLm.Status);
			LogUtil.AppLog.WriteLine(msg);
		}
		catch (Exception e)
		{
			rtuLastErr = RtuErr.Exception;
			int exceptionCode = 0;
			string exceptionMsg;
			if (e.InnerException is System.ComponentModel.Win32Exception)
			{
				System.ComponentModel.Win32Exception w32e = (System.ComponentModel.Win32Exception)e.InnerException;
				if (w32e.NativeErrorCode == 1060) // ERROR_SERVICE_DOES_NOT_EXIST: The specified service does not exist as an installed service.
				{
					rtuLastErr = RtuErr.NoService;
				}
				exceptionCode = w32e.NativeErrorCode;
				exceptionMsg = w32e.Message;
			}
			else
			{
				exceptionCode = WpfUtil.GetExceptionCode(e, true);
				exceptionMsg = e.Message;
			}
			string msg = String.Format("{0}: Error: {1} ({2})", "hasplms", exceptionMsg, exceptionCode);
			LogUtil.AppLog.WriteLine(msg);
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool CheckLmVers(int minMajor, int minMinor)
	{
		rtuLastErr = RtuErr.RtuErrMin;
		try
		{
			// Asks the local license manager for its version element only.
			string regVerScope = rtuHeader
				+ "<haspscope>"
				+   "<license_manager hostname=\"localhost\"/>"
				+ "</haspscope>";
			string regVerFormat = rtuHeader
				+ "<haspformat>"
				+   "<license_manager>"
				+     "<element name=\"version\"/>"
				+   "</license_manager>"
				+ "</haspformat>";
			string info = null;
			rtuLastErr = (RtuErr)GetInfo(regVerScope, regVerFormat, out info);
			if (rtuLastErr == RtuErr.StatusOk)
			{
				// LowVersion is set before parsing. An empty reply, or one where every version is
				// below the minimum, therefore ends as LowVersion, and an unparsable version
				// string throws and ends as Exception. The comparison is numeric per part: "8.23"
				// against (8, 11) passes because 23 ≥ 11, but "8.5" fails because 5 < 11.
				rtuLastErr = RtuErr.LowVersion;
				if(!string.IsNullOrEmpty(info))
				{
					XmlDocument responseXml = new XmlDocument();
					responseXml.LoadXml(info);
					XmlNodeList verNodeList = responseXml.GetElementsByTagName("version");
					foreach (XmlNode verNode in verNodeList)
					{
						string verStr = verNode.InnerXml;
						if(!string.IsNullOrEmpty(verStr))
						{
							Version lmsVer = new Version(verStr);
							Version minVer = new Version(minMajor, minMinor);
							string msg = String.Format("HaspLm version: {0} (min {1})", lmsVer.ToString(), minVer.ToString());
							LogUtil.AppLog.WriteLine(msg);
							if (lmsVer >= minVer)
							{
								rtuLastErr = RtuErr.StatusOk;
								break;
							}
						}
					}
				}
			}
		}
		catch (Exception)
		{
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool CheckRteVers(int minMajor, int minMinor)
	{
		rtuLastErr = RtuErr.RtuErrMin;
		try
		{
			Version rteVer;
			rtuLastErr = (RtuErr)GetVersion(out rteVer);
			if (rtuLastErr == RtuErr.StatusOk)
			{
				rtuLastErr = RtuErr.LowVersion;
				Version minVer = new Version(minMajor, minMinor);
				Version rteMinVer = new Version(rteVer.Major, rteVer.Minor);
				if (rteMinVer >= minVer)
				{
					rtuLastErr = RtuErr.StatusOk;
				}
				string msg = String.Format("SentinelRTE: {0} (min {1})", rteVer.ToString(), minVer.ToString());
				LogUtil.AppLog.WriteLine(msg);
			}
		}
		catch (Exception)
		{
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	// получить уникальное имя компьютера (для лицензирования по привязке)
	public static bool GetLocalFgp(out string hostFgp)
	{
		hostFgp = null;
		rtuLastErr = RtuErr.BadFingerprn;
		try
		{
			string regFgpScope = rtuHeader
				+ "<haspscope>"
				+   "<license_manager hostname=\"localhost\"/>"
				+ "</haspscope>";
			string regFgpFormat = "<haspformat format=\"host_fingerprint\"/>";
			rtuLastErr = (RtuErr)GetInfo(regFgpScope, regFgpFormat, out hostFgp);
		}
		catch (Exception)
		{
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool GetLocalRid(out string hostRid)
	{
		hostRid = null;
		rtuLastErr = RtuErr.BadRecipient;
		try
		{
			string regRidScope = rtuHeader
				+ "<haspscope>"
				+   "<license_manager hostname=\"localhost\"/>"
				+ "</haspscope>";
			// Requests a location document with the manager's id, time, version, hostname and
			// fingerprint. GetRecipientHost later reads the hostname from this same
			// location/license_manager path.
			string regRidFormat = "<haspformat root=\"location\">"
				+   "<license_manager>"
				+     "<attribute name=\"id\" />"
				+     "<attribute name=\"time\" />"
				+     "<element name=\"version\" />"
				+     "<element name=\"hostname\" />"
				+     "<element name=\"host_fingerprint\" />"
				+   "</license_manager>"
				+ "</haspformat>";
			rtuLastErr = (RtuErr)GetInfo(regRidScope, regRidFormat, out hostRid);
		}
		catch (Exception)
		{
			hostRid = null;
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool GetKeyC2V(string keyId, out string resC2V)
	{
		resC2V = null;
		rtuLastErr = RtuErr.RtuErrMin;
		try
		{
			// The key id is placed directly into the id attribute of the scope.
			string regC2vScope = rtuHeader
				+ "<haspscope>"
				+   "<hasp id=\"" + keyId + "\"/>"
				+ "</haspscope>";
			string regC2vFormat = "<haspformat format=\"updateinfo\"/>";
			string info = null;
			rtuLastErr = (RtuErr)GetInfo(regC2vScope, regC2vFormat, out info);
			if (rtuLastErr == RtuErr.StatusOk)
			{
				// A successful call that returns an empty reply is reported as NoUpdateInfo, not
				// StatusOk.
				rtuLastErr = RtuErr.NoUpdateInfo;
				if(!string.IsNullOrEmpty(info))
				{
					resC2V = info;
					rtuLastErr = RtuErr.StatusOk;
				}
			}
		}
		catch (Exception)
		{
			resC2V = null;
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool GetResponseKey(string v2c, out string keyId)
	{
		keyId = null;
		rtuLastErr = RtuErr.NoKeyInfo;
		try
		{
			XmlDocument responseXml = new XmlDocument();
			responseXml.LoadXml(v2c);
			// Only the first hasp element is read. If it has no id attribute, .Value throws and
			// the result is Exception. An empty id leaves NoKeyInfo.
			XmlNodeList xmlKeys = responseXml.SelectNodes("hasp_info/haspscope/vendor/hasp");
			if (xmlKeys.Count > 0)
			{
				keyId = xmlKeys[0].Attributes["id"].Value;
				if (!string.IsNullOrEmpty(keyId))
				{
					rtuLastErr = RtuErr.StatusOk;
				}
				else
				{
					keyId = null;
				}
			}
		}
		catch (Exception)
		{
			keyId = null;
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool GetRecipientHost(string rid, out string hostName)
	{
		hostName = null;
		rtuLastErr = RtuErr.NoHostName;
		try
		{
			XmlDocument responseXml = new XmlDocument();
			responseXml.LoadXml(rid);
			XmlNodeList xmlRids = responseXml.SelectNodes("location/license_manager/hostname");
			if (xmlRids.Count > 0)
			{
				// Only the first hostname element counts. Empty text keeps NoHostName and resets
				// hostName to null.
				hostName = xmlRids[0].InnerText;
				if (!string.IsNullOrEmpty(hostName))
				{
					rtuLastErr = RtuErr.StatusOk;
				}
				else
				{
					hostName = null;
				}
			}
		}
		catch (Exception)
		{
			hostName = null;
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	public static bool RehostKey(string keyId, string rid, out string h2h)
	{
		h2h = null;
		rtuLastErr = RtuErr.BadRehost;
		try
		{
			// The action names the key to move and the scope names the local manager. rid is
			// passed through unchanged as the recipient.
			string regTransAction = rtuHeader
				+ "<rehost>"
				+  "<hasp id=\"" + keyId + "\" />"
				+ "</rehost>";
			string regTransScope = rtuHeader
				+ "<haspscope>"
				+  "<license_manager hostname=\"localhost\" />"
				+ "</haspscope>";
			rtuLastErr = (RtuErr)DoTransfer(regTransAction, regTransScope, rid, out h2h);
		}
		catch (Exception)
		{
			h2h = null;
			rtuLastErr = RtuErr.Exception;
		}
		return rtuLastErr == RtuErr.StatusOk;
	}

	/// <summary>
	/// The list is returned in every case, so an empty list can mean either no keys or a failure;
	/// only rtuLastErr tells them apart. If parsing fails partway, the keys already added are still
	/// returned.
	/// </summary>
	public static List<KeyInfo> GetSlKeys(string host = "localhost")
	{
		rtuLastErr = RtuErr.RtuErrMin;
		List<KeyInfo> slKeys = new List<KeyInfo>();
		try
		{
			string regRehostScope = rtuHeader
				+ "<haspscope>"
				+   "<hasp type=\"" + "HASP-SL" + "\">"
				+     "<license_manager hostname=\"" + host + "\" />"
				+   "</hasp>"
				+ "</haspscope>";
			string regRehostFormat = rtuHeader
				+ "<haspformat root=\"hasp_info\">"
				+   "<hasp>"
				+      "<attribute name=\"id\" />"
				+      "<attribute name=\"rehost\" />"
				+      "<product>"
				+        "<attribute name=\"id\" />"
				+        "<attribute name=\"name\" />"
				+      "</product>"
				+   "</hasp>"
				+ "</haspformat>";
			string info = null;
			rtuLastErr = (RtuErr)GetInfo(regRehostScope, regRehostFormat, out info);
			if (rtuLastErr == RtuErr.StatusOk)
			{
				XmlDocument responseXml = new XmlDocument();
				responseXml.LoadXml(info);
				XmlNodeList xmlKeys = responseXml.SelectNodes("hasp_info/hasp");
				foreach (XmlNode key in xmlKeys)
				{
					string keyId = key.Attributes["id"].Value;

					List<string> prodList = new List<string>();
					XmlNodeList xmlProducts = key.SelectNodes("product");
					foreach (XmlNode product in xmlProducts)
					{
						string prodName = product.Attributes["name"].Value;
						if (!string.IsNullOrEmpty(prodName))
						{
							// Encodes the name with the system default code page and reads those
							// bytes back as UTF-8, so the name is reinterpreted as UTF-8 text. A
							// missing name falls back to "#" plus the product id.
							byte[] latinBytes = System.Text.Encoding.Default.GetBytes(prodName);
							prodName = System.Text.Encoding.UTF8.GetString(latinBytes);
						}
						else
						{
							prodName = "#" + product.Attributes["id"].Value;
						}
						prodList.Add(prodName);
					}
					string prodAll = string.Join(", ", prodList);
					// The joined list is cut at the first space at or after 100 characters and
					// then ends with " ...".
					string prodStr = StrUtil.TruncateAtWord(prodAll, 100);

					// Reads the "rehost" attribute that the format asks for. If that attribute is
					// absent, the key is shown as not rehostable.
					XmlAttribute attrRehost = key.Attributes["rehost"];

					KeyInfo slKey = new KeyInfo()
					{
						KeyId = keyId,
						ProdList = prodStr,
						CanRehost = attrRehost != null ? attrRehost.Value.ToLower().Equals("true") : false,
					};
					slKeys.Add(slKey);
				}
			}
		}
		catch (Exception)
		{
			rtuLastErr = RtuErr.Exception;
		}
		return slKeys;
	}

	/// <summary>
	/// One row per key. GetSlKeys fills only KeyId, ProdList and CanRehost, and leaves HostName,
	/// ActId and ActStr null.
	/// </summary>
	public class KeyInfo
	{
		public string KeyId { set; get; }
		public string ProdList { set; get; }
		public string HostName { set; get; }
		public string ActId { set; get; }
		public string ActStr { set; get; }
		public bool CanRehost { set; get; }

		public KeyInfo()
		{
			KeyId = null;
			ProdList = null;
			HostName = null;
			ActId = null;
			ActStr = null;
			CanRehost = false;
		}
	}
}
