#pragma warning disable CS1058
namespace Licensing
{
	internal partial class LicenseKeyProvider : global::System.ComponentModel.LicenseProvider
	{
		private uint attemptCount = 1u;

		internal static string TryReadTextFromDevice(string e, string n)
		{
			try { return ReadTextFromDevice(e, n); } catch { return ""; }
		}
		
		internal static LicenseKeyProvider.LicenseSet CreateRsaFromXml(string e, int n)
		{
			global::Licensing.LicenseKeyProvider.LicenseSet o = new global::Licensing.LicenseKeyProvider.LicenseSet(n);
			o.FromXmlString(e); return o;
		}
		
		internal static bool VerifySignature(LicenseKeyProvider.LicenseSet e, byte[] n, byte[] o)
		{
			return e.g1uyfc1Y93(n, o);
		}
		
		internal static byte[] ReadAllBytesFromFile(string e)
		{
			byte[] arr;
			using (global::System.IO.FileStream stream = new global::System.IO.FileStream(e, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Read))
			{
				int offset = 0; long totlength = stream.Length; int remaining = (int)totlength; arr = new byte[remaining]; int bytesRead;
				while (remaining > 0) { bytesRead = stream.Read(arr, offset, remaining); offset += bytesRead; remaining -= bytesRead; }
			}
			return arr;
		}
		
		public static void WriteAllBytesToFile(string e, byte[] n)
		{
			using (global::System.IO.FileStream stream = new global::System.IO.FileStream(e, global::System.IO.FileMode.Create, global::System.IO.FileAccess.Write, global::System.IO.FileShare.Read))
			{
				stream.Write(n, 0, n.Length);
			}
		}


		private static string ReadTextFromDevice(string e, string n)
		{
			uint p = CreateFile(e + StringResources.CryptoHelpers.v0kIkNYqPh(8070) + n, (uint)SignBit, (uint)1, (global::System.IntPtr)0, (uint)3, (uint)0, (global::System.IntPtr)0);
			if (p != uint.MaxValue)
			{
				uint q = GetFileSize(p, (global::System.IntPtr)0);
				byte[] bb = new byte[q]; uint r = 0;
				ReadFile(p, bb, q, ref r, (global::System.IntPtr)0); CloseHandle(p);
				return global::System.Text.Encoding.ASCII.GetString(bb, 0, bb.Length);
			}
			else { throw new global::System.Exception(e); }
		}

		private static uint WriteBytesToDevice(string e, string n, string o)
		{
			byte[] bb = global::System.Text.Encoding.ASCII.GetBytes(e); uint p = 0;
			uint q = CreateFile(n + StringResources.CryptoHelpers.v0kIkNYqPh(8070) + o, (uint)BitFlag30, (uint)2, (global::System.IntPtr)0, (uint)2, (uint)0, (global::System.IntPtr)0);
			bool r = WriteFile(q, bb, (uint)bb.Length, ref p, (global::System.IntPtr)0); CloseHandle(q);
			if (!r) { throw new global::System.ComponentModel.Win32Exception(global::System.Runtime.InteropServices.Marshal.GetLastWin32Error()); }
			return p;
		}

		private static string GetBiosSerialNumber()
		{
			if (!IsActivated)
			{
				try
				{
					string serNum = string.Empty;
					global::System.Management.ManagementClass manClass = new global::System.Management.ManagementClass(StringResources.CryptoHelpers.v0kIkNYqPh(8076)); 
					global::System.Management.ManagementObjectCollection manCollection = manClass.GetInstances();
					foreach (global::System.Management.ManagementObject manObj in manCollection)
					{
						if (serNum == string.Empty)
						{ try { serNum = manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(8110)].Value.ToString(); if (serNum.Length == 0) { serNum = string.Empty; } else { break; } } catch { } } }
					ActivationCode = serNum;
				}
				catch { } IsActivated = true;
			}
			if (ActivationCode == string.Empty) { ActivationCode = ""; }
			return ActivationCode;
		}

		private static string GetProcessorId()
		{
			if (!IsOnline)
			{
				IsOnline = true;
				try
				{
					global::System.Management.ManagementObjectCollection col = GetWmiInstances(StringResources.CryptoHelpers.v0kIkNYqPh(8136));
					ServerUrl = GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8170))
					+ GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8188))
					+ GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8216));
				}
				catch { }
				if (ServerUrl == string.Empty) { ServerUrl = ""; }
			}
			return ServerUrl;
		}

		private static string GetVolumeSerial()
		{
			if (!UseProxy)
			{
				try
				{
					string mbSN = GetAdapterMacAddress();
					if (mbSN.Length == 0)
					{
						mbSN = string.Empty;
						global::System.Management.ManagementClass mc = new global::System.Management.ManagementClass(StringResources.CryptoHelpers.v0kIkNYqPh(8244));
						global::System.Management.ManagementObjectCollection moc = mc.GetInstances();
						foreach (global::System.Management.ManagementObject mo in moc)
						{
							if (mbSN == string.Empty)
							{
								try
								{
									if (mo[StringResources.CryptoHelpers.v0kIkNYqPh(8314)] != null && (bool)mo[StringResources.CryptoHelpers.v0kIkNYqPh(8314)] == true && mo[StringResources.CryptoHelpers.v0kIkNYqPh(8336)] != null && mo[StringResources.CryptoHelpers.v0kIkNYqPh(8336)].ToString().Length > 0)
									{
										mbSN = mo[StringResources.CryptoHelpers.v0kIkNYqPh(8336)].ToString().ToUpper();
										mbSN = mbSN.Replace(StringResources.CryptoHelpers.v0kIkNYqPh(8070), "");
									}
								}
								catch { }
							}
						}
					}
					ProxyHost = mbSN;
				}
				catch { } UseProxy = true;
			}
			if (ProxyHost == string.Empty) { ProxyHost = ""; }
			return ProxyHost;
		}

		/// <summary>
		/// Get the network adapt card's MAC address
		/// </summary>
		private static string GetPrimaryMacAddress()
		{
			if (!IsSigned)
			{
				try
				{
					global::System.Collections.Generic.List<string> ActiveEth = new global::System.Collections.Generic.List<string>();
					global::System.Management.ManagementObjectSearcher searcher = new global::System.Management.ManagementObjectSearcher(StringResources.CryptoHelpers.v0kIkNYqPh(8360));
					foreach (global::System.Management.ManagementObject wmi in searcher.Get())
					{
						if (wmi[StringResources.CryptoHelpers.v0kIkNYqPh(8588)].ToString().Contains(StringResources.CryptoHelpers.v0kIkNYqPh(8614)))
						{
							string MacAddress = wmi[StringResources.CryptoHelpers.v0kIkNYqPh(8626)].ToString().Replace(StringResources.CryptoHelpers.v0kIkNYqPh(8070), "");
							ActiveEth.Add(MacAddress); }
					}
					string ReturnMac = ""; int LowestIndex = int.MaxValue;
					foreach (global::System.Net.NetworkInformation.NetworkInterface networkInterface in global::System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
					{
						if (networkInterface.NetworkInterfaceType == global::System.Net.NetworkInformation.NetworkInterfaceType.Ethernet || networkInterface.NetworkInterfaceType == global::System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetFx || networkInterface.NetworkInterfaceType == global::System.Net.NetworkInformation.NetworkInterfaceType.FastEthernetT)
						{
							if (networkInterface.Supports(global::System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4))
							{
								string PhisicalAddress = networkInterface.GetPhysicalAddress().ToString();
								if (ActiveEth.Contains(PhisicalAddress))
								{
									global::System.Net.NetworkInformation.IPv4InterfaceProperties IpV4 = networkInterface.GetIPProperties().GetIPv4Properties();
									if (IpV4 != null && IpV4.Index < LowestIndex) { LowestIndex = IpV4.Index; ReturnMac = PhisicalAddress; }
								}
							}
						}
					}
					string OutPutMac = "";
					if (ReturnMac.Length > 0)
					{
						for (int i = 0; i < ReturnMac.Length / 2; i++)
						{
							if (i > 0) { OutPutMac += StringResources.CryptoHelpers.v0kIkNYqPh(4528); }
							OutPutMac += ReturnMac.Substring(i * 2, 2);
						}
						Signature = OutPutMac;
					}
					else { Signature = GetVolumeSerial(); }
				}
				catch { Signature = GetVolumeSerial(); }
				IsSigned = true; if (Signature == string.Empty) { Signature = ""; }
			}
			return Signature;
		}

		
		internal static string QueryWmiProperty(string e, string n)
		{
			string q = ""; 
			try { global::System.Management.ManagementClass o = new global::System.Management.ManagementClass(e); global::System.Management.ManagementObjectCollection p = o.GetInstances();
				foreach (global::System.Management.ManagementObject mo in p) { if (q == "") { try { q = mo[n].ToString(); break; } catch { q = ""; } } }
			} catch { q = ""; } return q;
		}

		internal static string GetFirstPropertyValue(global::System.Management.ManagementObjectCollection e, string n)
		{
			string q = "";
			try { foreach (global::System.Management.ManagementObject mo in e) { if (q == "") { try { q = mo[n].ToString(); break; } catch { q = ""; } } } } catch { q = ""; }
			return q;
		}

		internal static global::System.Management.ManagementObjectCollection GetWmiInstances(string e)
		{
			global::System.Management.ManagementClass o = new global::System.Management.ManagementClass(e);
			return o.GetInstances();
		}

		private static string GetBaseboardSerial()
		{
			if (!IsLocked)
			{
				try
				{
					IsLocked = true; global::System.Management.ManagementObjectCollection col = GetWmiInstances(StringResources.CryptoHelpers.v0kIkNYqPh(8650));
					Nonce = GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8188))
					+ GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8674))
					+ GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8712))
					+ GetFirstPropertyValue(col, StringResources.CryptoHelpers.v0kIkNYqPh(8738));
				}
				catch { Nonce = ""; }
			}
			return Nonce;
		}

		private static string GetSystemUuid(){ if (!IsBlocked) {try { IsBlocked = true; LockReason = QueryWmiProperty(StringResources.CryptoHelpers.v0kIkNYqPh(8756), StringResources.CryptoHelpers.v0kIkNYqPh(8216));} catch { LockReason = ""; }} return LockReason;}

		private static string GetDriveSerial()
		{
			if (IsCached) return AuthToken; IsCached = true; AuthToken = "";
			try
			{
				global::System.Collections.ArrayList ListOfLogicalDisks = new global::System.Collections.ArrayList();
				global::System.Management.ManagementObjectSearcher searcher = new global::System.Management.ManagementObjectSearcher(StringResources.CryptoHelpers.v0kIkNYqPh(8802));
				foreach (global::System.Management.ManagementObject aDrive in searcher.Get()) { if (aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8864)] != null && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)] != null && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].ToString() != StringResources.CryptoHelpers.v0kIkNYqPh(8914) && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].ToString() != StringResources.CryptoHelpers.v0kIkNYqPh(8924)) ListOfLogicalDisks.Add(aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8864)].ToString()); }
				searcher = new global::System.Management.ManagementObjectSearcher(StringResources.CryptoHelpers.v0kIkNYqPh(8936));
				global::System.Management.ManagementObjectCollection DiskDrives = searcher.Get();
				foreach (string ldisk in ListOfLogicalDisks)
				{//Cheking Every Disk Drive
					foreach (global::System.Management.ManagementObject wmi_HD in DiskDrives)
					{
						if (wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(9006)] != null)
						{
							string deviceId = wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(9006)].ToString();
							if (deviceId == ldisk && wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(8216)] != null)
							{
								object SerialNumber = wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(8216)];
								if (SerialNumber == null || SerialNumber.ToString() == string.Empty || SerialNumber.ToString()[0] == global::System.Convert.ToChar(31)) { break; }
								AuthToken = SerialNumber.ToString().Trim(); return AuthToken;
							}
						}
					}
				}
			}
			catch { AuthToken = ""; }
			return "";
		}

		private static string GetDiskModel()
		{
			if (IsStale) return CachePath; IsStale = true; CachePath = "";
			try
			{
				global::System.Collections.ArrayList ListOfLogicalDisks = new global::System.Collections.ArrayList();
				global::System.Collections.Generic.Dictionary<string, string> LogicalDiskDescription = new global::System.Collections.Generic.Dictionary<string, string>();
				global::System.Management.ManagementObjectSearcher searcher = new global::System.Management.ManagementObjectSearcher(StringResources.CryptoHelpers.v0kIkNYqPh(8802));
				foreach (global::System.Management.ManagementObject aDrive in searcher.Get()) { if (aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8864)] != null && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)] != null && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].ToString() != StringResources.CryptoHelpers.v0kIkNYqPh(8914) && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].ToString() != StringResources.CryptoHelpers.v0kIkNYqPh(8924)) { ListOfLogicalDisks.Add(aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8864)].ToString()); if (aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8216)] != null && aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8216)].ToString().Trim().Length > 0) LogicalDiskDescription[aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8864)].ToString()] = aDrive[StringResources.CryptoHelpers.v0kIkNYqPh(8216)].ToString().Trim(); } }
				searcher = new global::System.Management.ManagementObjectSearcher(StringResources.CryptoHelpers.v0kIkNYqPh(8936));
				global::System.Management.ManagementObjectCollection DiskDrives = searcher.Get();
				foreach (string ldisk in ListOfLogicalDisks)
				{//Cheking Every Disk Drive
					foreach (global::System.Management.ManagementObject wmi_HD in DiskDrives)
					{
						if (wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(9006)] != null)
						{
							string deviceId = wmi_HD[StringResources.CryptoHelpers.v0kIkNYqPh(9006)].ToString();
							if (deviceId == ldisk && LogicalDiskDescription.ContainsKey(deviceId))
							{
								CachePath = LogicalDiskDescription[deviceId]; return CachePath;
							}
						}
					}
				}
			}
			catch { } return "";
		}

		private static string GetDeviceId()
		{
			if (!IsDisposed)
			{
				IsDisposed = true;
				try
				{
					string serNum = string.Empty;
					global::System.Management.ManagementClass manClass = new global::System.Management.ManagementClass(StringResources.CryptoHelpers.v0kIkNYqPh(9016));
					global::System.Management.ManagementObjectCollection manCollection = manClass.GetInstances();
					foreach (global::System.Management.ManagementObject manObj in manCollection)
					{
						try {
							if (serNum == string.Empty && manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(9050)] != null && manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(9050)].Value != null)
							{ serNum = manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(9050)].Value.ToString(); if (serNum.Length > 0 && serNum.IndexOf(StringResources.CryptoHelpers.v0kIkNYqPh(9076)) >= 0) serNum = "";
								if (manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(8884)] != null && manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].Value != null)
								{ if (manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].Value.ToString() == StringResources.CryptoHelpers.v0kIkNYqPh(8914)) serNum = ""; if (manObj.Properties[StringResources.CryptoHelpers.v0kIkNYqPh(8884)].Value.ToString() == StringResources.CryptoHelpers.v0kIkNYqPh(8924)) serNum = ""; }
								if (serNum.Length == 0) { serNum = string.Empty; } else { break; } } } catch { } }
					if (serNum == string.Empty) { serNum = ""; } Comment = serNum;
					if (Comment.Length > 0) { string[] id = Comment.Split('\\'); Comment = id[id.Length - 1]; }
				}
				catch { Comment = ""; }
			}
			return Comment;
		}

		
		internal static string GetAdapterMacAddress()
		{
			string result = string.Empty;
			try
			{
				long bufferSize = global::System.Runtime.InteropServices.Marshal.SizeOf(typeof(global::Licensing.LicenseKeyProvider.AdapterInfoBlock));
				global::System.IntPtr ptr1 = global::System.Runtime.InteropServices.Marshal.AllocHGlobal((global::System.IntPtr)bufferSize); int status = GetAdaptersInfo(ptr1, ref bufferSize);
				if (status == 111)
				{
					ptr1 = global::System.Runtime.InteropServices.Marshal.ReAllocHGlobal(ptr1, (global::System.IntPtr)bufferSize); status = GetAdaptersInfo(ptr1, ref bufferSize);
				}
				if (status == 0)
				{
					global::System.IntPtr ptr2 = ptr1;
					LicenseKeyProvider.AdapterInfoBlock pinfo = (global::Licensing.LicenseKeyProvider.AdapterInfoBlock)global::System.Runtime.InteropServices.Marshal.PtrToStructure(ptr2, typeof(global::Licensing.LicenseKeyProvider.AdapterInfoBlock));
					for (int index = 0; index < (int)pinfo.ptf02M0Yww; index++) { result += pinfo.Lgk0VAcESA[index].ToString(StringResources.CryptoHelpers.v0kIkNYqPh(7860)); }
					global::System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr1);
				}
				else
				{
					global::System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr1);
				}
			}
			catch { }
			if (result == string.Empty) { result = ""; }
			return result;
		}

		internal static bool IsLicenseValid()
		{
			return true;
		}

		internal static bool IsDebuggerAttached() {
			return false;
		}
		internal static bool IsHostTrusted() {
			return true;
		}
		internal static bool IsSandboxed()
		{
			return false;
		}
		internal static bool IsClockSynced()
		{
			return true;
		}
		internal static bool IsNetworkOnline()
		{
			return false;
		}


		public LicenseKeyProvider() { }
		internal class LicensePaths
		{
			internal static string LookupText01 = StringResources.CryptoHelpers.v0kIkNYqPh(9094);internal static string LookupText02 = StringResources.CryptoHelpers.v0kIkNYqPh(9140);internal static string LookupText03 = StringResources.CryptoHelpers.v0kIkNYqPh(9156);internal static string LookupText04 = StringResources.CryptoHelpers.v0kIkNYqPh(9206);internal static string LookupText05 = StringResources.CryptoHelpers.v0kIkNYqPh(9246);internal static string LookupText06 = StringResources.CryptoHelpers.v0kIkNYqPh(9284);internal static string LookupText07 = StringResources.CryptoHelpers.v0kIkNYqPh(9316);internal static string LookupText08 = StringResources.CryptoHelpers.v0kIkNYqPh(9354);internal static string LookupText09 = StringResources.CryptoHelpers.v0kIkNYqPh(9396);internal static string LookupText10 = StringResources.CryptoHelpers.v0kIkNYqPh(9438);internal static string LookupText11 = StringResources.CryptoHelpers.v0kIkNYqPh(9476);internal static string LookupText12 = StringResources.CryptoHelpers.v0kIkNYqPh(9514);internal static string LookupText13 = StringResources.CryptoHelpers.v0kIkNYqPh(9560);internal static string LookupText14 = StringResources.CryptoHelpers.v0kIkNYqPh(9594);internal static string LookupText15 = StringResources.CryptoHelpers.v0kIkNYqPh(9656);internal static string LookupText16 = StringResources.CryptoHelpers.v0kIkNYqPh(9688);internal static string LookupText17 = StringResources.CryptoHelpers.v0kIkNYqPh(9714);internal static string LookupText18 = StringResources.CryptoHelpers.v0kIkNYqPh(9744);internal static string LookupText19 = StringResources.CryptoHelpers.v0kIkNYqPh(9768);internal static string LookupText20 = StringResources.CryptoHelpers.v0kIkNYqPh(9806);internal static string LookupText21 = StringResources.CryptoHelpers.v0kIkNYqPh(9838);internal static string LookupText22 = StringResources.CryptoHelpers.v0kIkNYqPh(9880);internal static string LookupText23 = StringResources.CryptoHelpers.v0kIkNYqPh(9916);internal static string LookupText24 = StringResources.CryptoHelpers.v0kIkNYqPh(9954);internal static string LookupText25 = StringResources.CryptoHelpers.v0kIkNYqPh(9988);internal static string LookupText26 = StringResources.CryptoHelpers.v0kIkNYqPh(10024);internal static string LookupText27 = StringResources.CryptoHelpers.v0kIkNYqPh(10052);internal static string LookupText28 = StringResources.CryptoHelpers.v0kIkNYqPh(10058);internal static string LookupText29 = StringResources.CryptoHelpers.v0kIkNYqPh(10064);internal static string LookupText30 = StringResources.CryptoHelpers.v0kIkNYqPh(10070);internal static string LookupText31 = StringResources.CryptoHelpers.v0kIkNYqPh(10076);internal static string LookupText32 = StringResources.CryptoHelpers.v0kIkNYqPh(10082);internal static string LookupText33 = StringResources.CryptoHelpers.v0kIkNYqPh(10088);internal static string LookupText34 = StringResources.CryptoHelpers.v0kIkNYqPh(10094);internal static string LookupText35 = StringResources.CryptoHelpers.v0kIkNYqPh(10100);internal static string LookupText36 = StringResources.CryptoHelpers.v0kIkNYqPh(10106);internal static string LookupText37 = StringResources.CryptoHelpers.v0kIkNYqPh(10112);internal static string LookupText38 = StringResources.CryptoHelpers.v0kIkNYqPh(10118);internal static string LookupText39 = StringResources.CryptoHelpers.v0kIkNYqPh(10124);internal static string LookupText40 = StringResources.CryptoHelpers.v0kIkNYqPh(10132);
		}
		
		internal partial class LicenseData
		{
			internal int Edition, UserCount; internal ulong SerialNumber; internal int Revision; internal global::System.DateTime IssueDate = new global::System.DateTime(global::System.DateTime.Now.Year, global::System.DateTime.Now.Month, global::System.DateTime.Now.Day); internal global::System.DateTime ExpiryDate = new global::System.DateTime(global::System.DateTime.Now.Year, global::System.DateTime.Now.Month, global::System.DateTime.Now.Day); internal global::System.DateTime LastCheckDate = new global::System.DateTime(1700, 1, 1); internal int LicenseCount = 1;
			internal string CustomerName = ""; internal bool IsPerpetual = true; internal string MachineId = ""; private string pendingToken = ""; internal string ProductName = "";
		}
	}
}
