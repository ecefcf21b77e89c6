// Stand-in for the portal platform's business layer (namespace Business): events, traces, features and constants.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Entities;

namespace Business
{
	public class BusinessEvent
	{
		public static EntityEvent Get(int id) { return PlatformData.Events.FirstOrDefault(x => x.MessageId == id); }
		public static List<EntityEvent> GetByParentId(int id) { return PlatformData.Events.Where(x => x.ParentId == id).ToList(); }
		public static EntityEventRegistration GetEventRegistrationByEvent(int pmId, int eventId) { return PlatformData.Registrations.FirstOrDefault(x => x.PMemberId == pmId && x.MessageId == eventId); }
		public static bool RedirectRegistration(int eventId, int projectId) { return Get(eventId)?.RedirectsRegistration == true; }

		public static bool CheckSendEmailRegistration(EntityEvent ev, EntityPMember pm, bool enabled)
		{
			return enabled || BusinessProjectMember.GetExtProp(pm.PMemberId, "SYS_SessionEmailRegistration_" + ev.MessageId) != "true";
		}
	}

	public class BusinessAssignedResource
	{
		public static void Save(int assignerId, int ideaId, int eventId, string status, int? parentResourceId, int? meetingId, int projectMemberId, bool IsStateless = false)
		{
			PlatformData.Trace.Add($"assigned resource {ideaId} event {eventId} member {projectMemberId} {status} by {assignerId}");
		}
	}

	public class BusinessSpoc
	{
		public static bool IsSpoc(int ideaId) { return BusinessResource.Get(ideaId)?.IsSpoc == true; }
		public static void AddProjectMemberToSession(int pmId, int eventId, bool IsStateless = false) { PlatformData.Trace.Add($"spoc session {eventId} member {pmId}"); }
	}

	public class TraceLogManager
	{
		public TraceLogManager(string action, string type, int id, object data, bool b) { PlatformData.Trace.Add($"{action} {type} {id} {data}"); }
	}

	public class BusinessElmah
	{
		public static void Log(Exception exception) { PlatformData.Trace.Add("error " + exception); }
	}

	public class BusinessCommonClient
	{
		public static BusinessCommonClient Instance = new BusinessCommonClient();

		// The platform calls a client's post-process for that method here; this client has none for its callers.
		public void InvokeClientPostProcess(MethodBase method, object entity, List<object> parameters)
		{
		}
	}

	public class Features
	{
		public static Features Instance = new Features();
		public HashSet<string> EnabledCodes = new HashSet<string>();
		public bool IsEnabled(string code, int projectId) { return EnabledCodes.Contains(code); }

		public static class Codes
		{
			public static class Emails
			{
				public static bool EmailSendValidationByDigit;
			}
		}
	}

	public static class FeaturesManager
	{
		public static class Emails
		{
			public static class Presential
			{
				public static bool IsSendEmailRegistrationToLinkedSessionsEnabled;
			}
		}

		public static class ThirdPartyServices
		{
			public static bool IsEfficyEnabled;
		}
	}

	public static class BusinessConstants
	{
		public static class EventRegistrationStatus
		{
			public const string PENDING = "PENDING";
			public const string INCOMPLETE = "INCOMPLETE";
			public const string ACCEPTED = "ACCEPTED";
			public const string CANCELED = "CANCELED";
			public const string REFUSED = "REFUSED";
		}

		public static class EventType
		{
			public const string OPEN = "OPEN";
			public const string REQUEST = "REQUEST";
		}

		public static class Emails
		{
			public static class EmailEventType
			{
				public const string ACCEPTED = "ACCEPTED";
				public const string REQUEST = "REQUEST";
				public const string CANCELED = "CANCELED";
				public const string REFUSED = "REFUSED";
			}
		}
	}
}
