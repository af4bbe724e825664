/*
 * Loads an XML settings file into the ASP.NET cache and serves its values through static getters.
 * GetSettingsFile reads the file path from appSettings. GetSettings maps that path to disk,
 * deserializes the file into BaseConfigSettings and caches the result under "BaseConfigValue" with
 * a file dependency, so editing the file evicts the entry and the next call reloads it.
 * ResetConfig forces that reload under a lock, and SaveSettings writes an object back to the same
 * file. Every method needs a live HttpContext, because both the cache and MapPath come from it.
 */
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Configuration;
using System.Web;
using System.Web.Caching;

namespace Pelberia.Common
{
   public class BaseConfig
    {
		/// <summary>
		/// Serialization target: each XmlElement property maps to a child element with the
		/// property's name, and an element missing from the file leaves its property null.
		/// </summary>
		public class BaseConfigSettings 
		{
			private string connString;
			private string dbType;
			private string systemId;
			private string reportUserName;
			private string reportPassWord;
			private string reportServerUrl;
			private string virtualDirectory;

			[XmlElement]
			public string ConnString
			{
				get { return connString; }
				set { connString = value;}
			}
			[XmlElement]
			public string DbType
			{
				get { return dbType; }
				set { dbType = value; }
			}
			[XmlElement]
			public string SystemId
			{
				get { return systemId; }
				set { systemId = value; }
			}

			[XmlElement]
			public string ReportUserName
			{
				get { return reportUserName; }
				set { reportUserName = value; }
			}
			[XmlElement]
			public string ReportPassWord
			{
				get { return reportPassWord; }
				set { reportPassWord = value; }
			}
			[XmlElement]
			public string ReportServerUrl
			{
				get { return reportServerUrl; }
				set { reportServerUrl = value; }
			}

			[XmlElement]
			public string VirtualDirectory
			{
				get { return virtualDirectory; }
				set { virtualDirectory = value; }
			}
        }

		private static object m_lockHelper = new object();

		public static BaseConfigSettings GetSettings()
		{
			HttpContext context = HttpContext.Current;
			// A first call and an entry evicted by a file change both come back as null here and
			// fall through to the file load.
			BaseConfigSettings settings = (BaseConfigSettings)context.Cache["BaseConfigValue"];

			if (settings == null)
			{
				// Not loaded from Cache,  need to load it!
				//
				XmlSerializer xmlSer=new XmlSerializer(typeof(BaseConfigSettings));

				try 
				{
					// Load the settings
					//
					string path = HttpContext.Current.Server.MapPath(GetSettingsFile());
					// The stream is closed whether or not deserialisation succeeds.
					using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						settings = (BaseConfigSettings)xmlSer.Deserialize(fs);
						fs.Close();
					}
					context.Cache.Insert("BaseConfigValue", settings, new CacheDependency(path));
				}
				catch (FileNotFoundException)
				{
					// A missing file gives an all-null settings object that is not cached, so each
					// later call tries the file again. Other errors, such as malformed XML,
					// propagate to the caller.
					settings = new BaseConfigSettings();
				}
			}
			return settings;
		}

		public static string GetDBConnectString
		{
			get { return GetSettings().ConnString;}
		}	

		public static string GetDbType
		{
			get { return GetSettings().DbType;}
		}

		public static string SystemId
		{
			get {return GetSettings().SystemId;}
		}

		public static string GetReportUserName
		{
			get { return GetSettings().ReportUserName;}
		}	

		public static string GetReportPassWord
		{
			get { return GetSettings().ReportPassWord;}
		}

		public static string GetReportServerUrl
		{
			get {return GetSettings().ReportServerUrl;}
		}

		public static string GetVirtualDirectory
		{
			get {return GetSettings().VirtualDirectory;}
		}
		/// <summary>
		/// Rereads the file and replaces the cached entry even when the file is unchanged. The lock
		/// only serializes concurrent ResetConfig calls, since GetSettings does not take it.
		/// </summary>
		public static void ResetConfig() 
		{
			lock (m_lockHelper)
			{
				HttpContext context = HttpContext.Current;
				BaseConfigSettings settings = (BaseConfigSettings)context.Cache["BaseConfigValue"];		
				XmlSerializer xmlSer=new XmlSerializer(typeof(BaseConfigSettings));

				try 
				{
					// Load the settings
					//
					string path = HttpContext.Current.Server.MapPath(GetSettingsFile());
					using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						settings = (BaseConfigSettings)xmlSer.Deserialize(fs);
						fs.Close();
					}

					if(context.Cache["BaseConfigValue"]!=null)
					{
						context.Cache.Remove("BaseConfigValue");					
					}
					context.Cache.Insert("BaseConfigValue", settings, new CacheDependency(path));
				}
				catch (FileNotFoundException)
				{
					settings = new BaseConfigSettings();
				}
			}
		}
		private static string GetSettingsFile()
		{
			HttpContext context = HttpContext.Current;
			// The path from appSettings is cached under its own key so later calls skip the
			// configuration lookup. A missing setting returns null and is not cached, so it is
			// looked up again on each call.
			string path = (string)context.Cache["BaseConfigFile"];
			if (path == null)
			{
				path = ConfigurationManager.AppSettings["BaseConfigFile"];
				if (path != null)
					context.Cache["BaseConfigFile"] = path;
			}
			return path;
		}
		private static void SaveSettings(BaseConfigSettings data)
		{      
			string path = HttpContext.Current.Server.MapPath(GetSettingsFile());
			XmlSerializer xmlSer=new XmlSerializer(typeof(BaseConfigSettings));
			// FileMode.Create truncates an existing file. The write changes the file under the
			// cache dependency, so the cached settings are dropped and the next GetSettings reads
			// what was just saved.
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				xmlSer.Serialize(fs,data);
				fs.Close();
			}
		}
    }
}
