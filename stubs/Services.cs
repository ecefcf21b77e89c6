// Stand-in for the portal platform's service layer (namespace Services).
using System.Linq;
using Business;
using Entities;

namespace Services
{
	public class ServicesIdea
	{
		public static string GetExtProp(string key, int ideaId) { return BusinessResource.GetExtProp(key, ideaId); }
		public static void SetExtProp(string key, string value, int ideaId) { PlatformData.SetExtProp(BusinessResource.Get(ideaId)?.ExtendedProperties, key, value); }
	}

	public class ServicesPMember
	{
		public static EntityMessage GetEventReg(int pmId, int eventId) { return BusinessEvent.GetEventRegistrationByEvent(pmId, eventId); }
		public static bool RequestEventRegistration(int eventId, int pmId) { return BusinessEvent.Get(eventId) != null; }

		public static void UpdateEventRegistration(int eventId, string status, string comment, int pmId)
		{
			EntityEventRegistration registration = BusinessEvent.GetEventRegistrationByEvent(pmId, eventId);
			if (registration == null)
				PlatformData.Registrations.Add(registration = new EntityEventRegistration { MessageId = eventId, PMemberId = pmId });
			registration.Status = status;
		}
	}

	public class ServicesEvent
	{
		public static EntityIdea GetLinkedResource(int eventId, bool stateless) { return GetLinkedIdea(eventId); }
		public static EntityIdea GetLinkedIdea(int eventId) { return BusinessResource.Get(BusinessEvent.Get(eventId)?.IdeaId ?? 0); }

		public static bool ManageRegistration(int pmId, string status, int eventId, int assignerId)
		{
			EntityEventRegistration registration = BusinessEvent.GetEventRegistrationByEvent(pmId, eventId);
			if (registration == null)
				return false;
			registration.Status = status;
			registration.AssignerId = assignerId;
			return true;
		}
	}

	public class ServicesConsumer
	{
		public static int GetMemberIdFromExtId(string extId, int consumerId) { return PlatformData.Members.FirstOrDefault(x => x.ApiConsumerExtId == extId)?.MemberId ?? 0; }
		public static void SetExtId(int consumerId, int memberId, string extId) { BusinessConsumer.SetExternalId(consumerId, memberId, extId); }
	}
}
