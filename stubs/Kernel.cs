// Stand-in for the portal platform's kernel: settings (kernel.CfgVar), enums, and the batch log (Business.Batch, Business.Helpers).
using System;
using System.Collections.Generic;
using System.Configuration;

namespace kernel
{
	public class CfgVar
	{
		public static string GetSettingValue_string(string key, string defaultValue) { return ConfigurationManager.AppSettings[key] ?? defaultValue; }
		public static string DOC_STORAGE_TEMPDIR { get { return GetSettingValue_string("DOC_STORAGE_TEMPDIR", "temp/"); } }
		public static string DOMAIN { get { return GetSettingValue_string("DOMAIN", "http://localhost/"); } }
		public static int ConsumerId { get { return int.Parse(GetSettingValue_string("ConsumerId", "1")); } }
		public static int COUNT_INACTIF_DAYS_TODISABLE_ACCOUNT { get { return int.Parse(GetSettingValue_string("COUNT_INACTIF_DAYS_TODISABLE_ACCOUNT", "365")); } }
	}
}

namespace kernel.Enums
{
	public enum ProjectKind { IXPERT3, Jaltarel, Admin, Hub, Portal }

	public static class TagType
	{
		public const string Document = "Document";
	}

	public static class SystemTagType
	{
		public const string Session = "Session";
	}
}

namespace Business.Helpers
{
	public enum LogLevel { Critical, Error, Information }
}

namespace Business.Batch
{
	public class BatchLog
	{
		public List<string> Lines = new List<string>();
		public void AddSubRepositoryLog(string name) { Lines.Add("[" + name + "]"); }
		public void Append(string text, Helpers.LogLevel level) { Lines.Add(level + ": " + text); }
		public void Catch(Exception exception) { Lines.Add(Helpers.LogLevel.Critical + ": " + exception.Message); }
	}
}
