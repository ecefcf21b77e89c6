// Stand-in for the portal platform's business layer (namespace Business): projects, members, consumers, organisations.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Entities;
using kernel.Enums;
using Mono.Data.Sqlite;

namespace Business
{
	public class BusinessCommon
	{
		public static string CurrentCulture { get; set; }
		public static EntityMember CurrentMember { get; set; }
		public static EntityPMember CurrentPMember { get; set; }
		public static EntityProject CurrentProject { get; set; }
		public static int CurrentProjectId { get; set; }
		public static EntityConsumer Consumer { get; set; }

		public static bool HasEtipiRight(int pmId) { return BusinessProjectMember.Get(pmId)?.HasRights == true; }
		public static bool HasJaltarelRight(int pmId) { return BusinessProjectMember.Get(pmId)?.HasRights == true; }

		static SqliteConnection connection;

		// Runs the T-SQL that the client writes on one in-process SQLite database.
		public static DataSet ExecuteDataSet(string sql)
		{
			if (connection == null)
			{
				SqliteFunction.RegisterFunction(typeof(GetDate));
				SqliteFunction.RegisterFunction(typeof(DateAdd));
				SqliteFunction.RegisterFunction(typeof(DatetimeToDate));
				connection = new SqliteConnection("Data Source=:memory:");
				connection.Open();
			}
			sql = Regex.Replace(sql.Replace("dbo.", "").Replace("ISNULL(", "IFNULL("), @"DATEADD\((\w+),", "DATEADD('$1',");
			DataSet dataSet = new DataSet();
			new SqliteDataAdapter(sql, connection).Fill(dataSet);
			return dataSet;
		}

		const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>
		/// GETDATE here returns the local time as text in DateFormat, whereas SQL Server's GETDATE
		/// returns a datetime value.
		/// </summary>
		[SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
		class GetDate : SqliteFunction
		{
			public override object Invoke(object[] args) { return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture); }
		}

		[SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
		class DateAdd : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				// Only the DAY datepart is handled in this stub, and any other throws
				// NotSupportedException, whereas SQL Server's DATEADD also accepts parts such as
				// year, month and hour.
				if (!string.Equals((string)args[0], "DAY", StringComparison.OrdinalIgnoreCase))
					throw new NotSupportedException("DATEADD " + args[0]);
				return DateTime.Parse((string)args[2], CultureInfo.InvariantCulture).AddDays(Convert.ToDouble(args[1])).ToString(DateFormat, CultureInfo.InvariantCulture);
			}
		}

		[SqliteFunction(Name = "DatetimeToDate", Arguments = 2, FuncType = FunctionType.Scalar)]
		class DatetimeToDate : SqliteFunction
		{
			public override object Invoke(object[] args)
			{
				DateTime date = DateTime.Parse((string)args[0], CultureInfo.InvariantCulture);
				return (string)args[1] == "d" ? date.ToString("yyyy-MM-dd") : date.ToString(DateFormat, CultureInfo.InvariantCulture);
			}
		}
	}

	public class BusinessProjectMember
	{
		public static EntityPMember Get(int pmId) { return PlatformData.ProjectMembers.FirstOrDefault(x => x.PMemberId == pmId); }
		public static EntityPMember Get(int projectId, int memberId) { return PlatformData.ProjectMembers.FirstOrDefault(x => x.ProjectId == projectId && x.MemberId == memberId); }
		public static EntityPMember GetWithoutCache(int pmId) { return Get(pmId); }
		public static string GetExtProp(int pmId, string key) { return PlatformData.GetExtProp(Get(pmId)?.ExtendedProperties, key); }
		public static void SetExtProp(string key, string value, int pmId) { PlatformData.SetExtProp(Get(pmId)?.ExtendedProperties, key, value); }

		public static void DisableOrEnable(bool disable, int pmId, ProjectKind kind = ProjectKind.Jaltarel)
		{
			EntityPMember pm = Get(pmId);
			if (pm != null)
				pm.IsDisabled = disable;
		}

		public static void DisableByOther(int pmId, string key)
		{
			DisableOrEnable(true, pmId);
			SetExtProp(key, "true", pmId);
		}

		public static List<EntityTag> GetUsedCategoryTree(int parentId, string culture, int pmId, string extProp, string extPropValue)
		{
			return BusinessProject.GetCategoryTree(parentId, 0, 1, extProp, extPropValue).Where(t => PlatformData.Resources.Any(r => r.ThemeId == t.TagId)).ToList();
		}
	}

	public class BusinessProject
	{
		public static EntityProject Get(int id) { return PlatformData.Projects.FirstOrDefault(x => x.ProjectId == id); }
		public static List<EntityProject> GetAll() { return PlatformData.Projects.ToList(); }
		public static EntityProject GetHub() { return PlatformData.Projects.FirstOrDefault(x => x.Kind == ProjectKind.Hub); }
		public static List<EntityProject> GetPortals() { return PlatformData.Projects.Where(x => x.Kind == ProjectKind.Portal).ToList(); }

		public static IEnumerable<EntityTag> GetCategoryTree(int parentId, int x, int depth, string extProp, string extPropValue)
		{
			return PlatformData.Themes.Where(t => string.IsNullOrEmpty(extProp) || PlatformData.GetExtProp(t.ExtendedProperties, extProp) == extPropValue).ToList();
		}
	}

	public class BusinessMember
	{
		public static EntityMember Get(int id) { return PlatformData.Members.FirstOrDefault(x => x.MemberId == id); }
		public static EntityMember GetByEmail(string email) { return PlatformData.Members.FirstOrDefault(x => x.Email == email); }

		public static bool Update(EntityMember member)
		{
			int index = PlatformData.Members.FindIndex(x => x.MemberId == member.MemberId);
			if (index < 0)
				return false;
			PlatformData.Members[index] = member;
			return true;
		}
	}

	public class BusinessConsumer
	{
		public static EntityConsumer Get(int id, string a, string b) { return PlatformData.Consumers.FirstOrDefault(x => x.ConsumerId == id); }
		public static EntityConsumer LoadFromAppName(string name) { return PlatformData.Consumers.FirstOrDefault(x => x.AppName == name); }

		public static void SetExternalId(int consumerId, int memberId, string extId)
		{
			EntityMember member = BusinessMember.Get(memberId);
			if (member != null)
				member.ApiConsumerExtId = extId;
		}
	}

	public class BusinessOrganization
	{
		public static EntityOrganization Get(int id) { return PlatformData.Organizations.FirstOrDefault(x => x.OrganizationId == id); }

		public static EntityOrganization GetByExtId(string extId, int projectId, string culture = "")
		{
			return PlatformData.Organizations.FirstOrDefault(x => x.ExtId == extId && x.ProjectId == projectId);
		}

		public static List<EntityOrganization> GetChildren(int orgId, string culture) { return PlatformData.Organizations.Where(x => x.ParentId == orgId).ToList(); }
		public static string GetExtProp(string key, int orgId) { return PlatformData.GetExtProp(Get(orgId)?.ExtendedProperties, key); }

		public static List<EntityOrganization> GetOrganizationsByExtProp(string key, string value, bool b)
		{
			return PlatformData.Organizations.Where(x => (PlatformData.GetExtProp(x.ExtendedProperties, key) ?? "").Split(';').Contains(value)).ToList();
		}

		public static void AddProjectMember(int pmId, int orgId, bool b)
		{
			if (!PlatformData.Memberships.Contains(new KeyValuePair<int, int>(pmId, orgId)))
				PlatformData.Memberships.Add(new KeyValuePair<int, int>(pmId, orgId));
		}

		public static void RemoveProjectMember(int orgId, int pmId, bool b) { PlatformData.Memberships.Remove(new KeyValuePair<int, int>(pmId, orgId)); }
	}
}
