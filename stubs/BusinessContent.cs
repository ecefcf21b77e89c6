// Stand-in for the portal platform's business layer (namespace Business): resources, tags, ext prop definitions, e-mails.
using System.Collections.Generic;
using System.Linq;
using Entities;

namespace Business
{
	public class BusinessConfiguration
	{
	}

	public class BusinessFineUpload
	{
		public string Filename { get; set; }
	}

	public class Project
	{
		public static void PasswordCreateRequest(string email, string key) { PlatformData.Trace.Add("password request " + email + " " + key); }
	}

	public class BusinessResource
	{
		public static EntityIdea Get(int ideaId, bool b = false) { return PlatformData.Resources.FirstOrDefault(x => x.IdeaId == ideaId); }
		public static string GetExtProp(string key, int ideaId) { return PlatformData.GetExtProp(Get(ideaId)?.ExtendedProperties, key); }
		public static List<EntityIdea> GetAll(int projectId) { return PlatformData.Resources.Where(x => x.ProjectId == projectId).ToList(); }
		public static List<EntityIdea> GetAllByThemeId(int themeId) { return PlatformData.Resources.Where(x => x.ThemeId == themeId).ToList(); }

		public static EntityIdea SendToPortal(int ideaId, int portalProjectId, EntityPMember portalMember, bool b)
		{
			EntityIdea idea = Get(ideaId);
			if (idea == null)
				return null;
			EntityIdea copy = new EntityIdea
			{
				IdeaId = PlatformData.Resources.Max(x => x.IdeaId) + 1,
				ProjectId = portalProjectId,
				Title = idea.Title,
				Url = idea.Url,
				Modality = idea.Modality,
				ThemeId = idea.ThemeId,
				ExtendedProperties = idea.ExtendedProperties.ToList()
			};
			PlatformData.Resources.Add(copy);
			return copy;
		}
	}

	public class BusinessTag
	{
		public static EntityTag GetByExtId(int projectId, string extId, string culture) { return PlatformData.Themes.FirstOrDefault(x => x.ProjectId == projectId && x.ExtId == extId); }
	}

	public class BusinessExtPropDef
	{
		public static EntityExtPropDef GetByKey(int projectId, string key) { return PlatformData.ExtPropDefs.FirstOrDefault(x => x.ProjectId == projectId && x.Key == key); }
	}

	public class BusinessExtPropDefValue
	{
		public static List<EntityExtPropDefValue> GetValues(int defId, bool b)
		{
			return PlatformData.ExtPropDefs.FirstOrDefault(x => x.ExtPropDefId == defId)?.Values.ToList() ?? new List<EntityExtPropDefValue>();
		}

		public static int AddValue(int defId, string value)
		{
			EntityExtPropDef def = PlatformData.ExtPropDefs.FirstOrDefault(x => x.ExtPropDefId == defId);
			if (def == null)
				return 0;
			int valueId = PlatformData.ExtPropDefs.SelectMany(x => x.Values).Select(x => x.ValueId).DefaultIfEmpty(0).Max() + 1;
			def.Values.Add(new EntityExtPropDefValue { ValueId = valueId, Value = value });
			return valueId;
		}

		public static void AddTranslation(string culture, string value, int valueId)
		{
			EntityExtPropDefValue extPropValue = PlatformData.ExtPropDefs.SelectMany(x => x.Values).FirstOrDefault(x => x.ValueId == valueId);
			if (extPropValue != null)
				extPropValue.Translations[culture ?? ""] = value;
		}
	}

	public class BusinessEmail
	{
		public static EntityEmail Get(int projectId, string code, string culture) { return PlatformData.EmailTemplates.FirstOrDefault(x => x.ProjectId == projectId && x.Code == code); }
		public static void SendBodyEmailAsync(EntityEmailAsynchrone email) { PlatformData.Outbox.Add(email); }
		public static void SendBodyEmailAsyncStateless(EntityEmailAsynchrone email) { PlatformData.Outbox.Add(email); }

		public static void SendEmail(string to, string template, string parameters, string culture)
		{
			PlatformData.Outbox.Add(new EntityEmailAsynchrone { To = to, Body = template, Parameters = parameters, Culture = culture });
		}

		public static void SendEmailEvent(EntityEmailEvent emailEvent)
		{
			PlatformData.Outbox.Add(new EntityEmailAsynchrone { To = emailEvent.ProjectMember.Email, Subject = emailEvent.EmailEventType, Parameters = emailEvent.Event.MessageId.ToString(), Culture = emailEvent.Language });
		}

		public static void SendActivationForProjectMember(int pmId, string culture, string a, string b)
		{
			PlatformData.Outbox.Add(new EntityEmailAsynchrone { To = BusinessProjectMember.Get(pmId)?.Email, Subject = "ACTIVATION", Culture = culture });
		}
	}
}
