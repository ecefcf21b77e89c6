// Stand-in for the portal platform's database: the lists that every member of the stand-in reads and writes.
using System.Collections.Generic;
using System.Linq;
using Entities;

namespace Business
{
	public static class PlatformData
	{
		public static List<EntityProject> Projects = new List<EntityProject>();
		public static List<EntityMember> Members = new List<EntityMember>();
		public static List<EntityPMember> ProjectMembers = new List<EntityPMember>();
		public static List<EntityOrganization> Organizations = new List<EntityOrganization>();
		public static List<KeyValuePair<int, int>> Memberships = new List<KeyValuePair<int, int>>(); // project member id, organisation id
		public static List<EntityIdea> Resources = new List<EntityIdea>();
		public static List<EntityTag> Themes = new List<EntityTag>();
		public static List<EntityEvent> Events = new List<EntityEvent>();
		public static List<EntityEventRegistration> Registrations = new List<EntityEventRegistration>();
		public static List<EntityEmail> EmailTemplates = new List<EntityEmail>();
		public static List<EntityEmailAsynchrone> Outbox = new List<EntityEmailAsynchrone>();
		public static List<EntityExtPropDef> ExtPropDefs = new List<EntityExtPropDef>();
		public static List<EntityConsumer> Consumers = new List<EntityConsumer>();
		public static List<string> Trace = new List<string>();

		public static string GetExtProp(List<ClassExtProp> props, string key)
		{
			return props?.FirstOrDefault(x => x.Key == key)?.Value;
		}

		public static void SetExtProp(List<ClassExtProp> props, string key, string value)
		{
			if (props == null)
				return;
			props.RemoveAll(x => x.Key == key);
			props.Add(new ClassExtProp { Key = key, Value = value });
		}
	}
}
