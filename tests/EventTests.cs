/*
 * Tests event registration through BusinessEventClient.SaveProjectMemberRegistration against
 * in-memory events. SeedEvent adds an idea and an event that share one id, so
 * ServicesEvent.GetLinkedIdea reaches the idea through the event's IdeaId. SeedMembers makes
 * project member 20 current, while 10 is the member being registered. Each test reads the
 * registration back with BusinessEvent.GetEventRegistrationByEvent and checks its status and
 * assigner; the first test also checks the queued mail and the marker left on the member.
 */
using System.IO;
using System.Linq;
using System.Web;
using Business;
using BusinessClient;
using Entities;
using kernel.Enums;
using Xunit;

namespace Tests
{
	public class EventTests
	{
		static void SeedEvent(int eventId, string eventType, int? parentId = null, string modalityType = null)
		{
			// The modality tag's Type is null unless given; only the programme in the second test
			// gets SystemTagType.Session.
			PlatformData.Resources.Add(new EntityIdea { IdeaId = eventId, ProjectId = 1, Title = "Atelier " + eventId, Modality = new EntityTag { Type = modalityType } });
			PlatformData.Events.Add(new EntityEvent { MessageId = eventId, IdeaId = eventId, EventType = eventType, ParentId = parentId });
		}

		static void SeedMembers()
		{
			Seed.Reset();
			Seed.Member(10, 1);
			// This current project member, 20, is expected as the assigner when the call passes no
			// assignerId.
			BusinessCommon.CurrentPMember = Seed.Member(20, 2);
		}

		/// <summary>
		/// Each row gives the event type, the idea's SYS_DoNotSendRegistrationEmail value, the
		/// expected status and the expected mail subject; with the property at true, no mail is
		/// expected.
		/// </summary>
		[Theory]
		[InlineData(BusinessConstants.EventType.OPEN, null, BusinessConstants.EventRegistrationStatus.ACCEPTED, BusinessConstants.Emails.EmailEventType.ACCEPTED)]
		[InlineData(BusinessConstants.EventType.REQUEST, null, BusinessConstants.EventRegistrationStatus.PENDING, BusinessConstants.Emails.EmailEventType.REQUEST)]
		[InlineData(BusinessConstants.EventType.OPEN, "true", BusinessConstants.EventRegistrationStatus.ACCEPTED, null)]
		public void RegistersTheMemberAndSendsTheStatusEmail(string eventType, string doNotSendEmail, string status, string emailType)
		{
			SeedMembers();
			SeedEvent(500, eventType);
			// With a null value, the SetExtProp in the stubs still stores the key with a null
			// value, which reads back as null.
			Services.ServicesIdea.SetExtProp("SYS_DoNotSendRegistrationEmail", doNotSendEmail, 500);
			// The registration runs with a current HttpContext, and the finally block sets it back
			// to null so it does not carry into other tests.
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
			try
			{
				Assert.True(BusinessEventClient.SaveProjectMemberRegistration(10, 500));
				// A second call for the same member and event, with the status passed explicitly,
				// is expected to return false.
				Assert.False(BusinessEventClient.SaveProjectMemberRegistration(10, 500, status: status));
			}
			finally
			{
				HttpContext.Current = null;
			}

			EntityEventRegistration registration = BusinessEvent.GetEventRegistrationByEvent(10, 500);
			Assert.Equal(status, registration.Status);
			Assert.Equal(20, registration.AssignerId);
			// The registrant's mail goes to ana1@test, and its subject names the mail type; with
			// no mail, the lookup gives null.
			Assert.Equal(emailType, PlatformData.Outbox.SingleOrDefault(x => x.To == "ana1@test")?.Subject);
			// The marker is SYS_SessionEmailRegistration_ followed by the event id, and it is
			// expected to be true only when a mail was sent.
			Assert.Equal(emailType == null ? null : "true", BusinessProjectMember.GetExtProp(10, "SYS_SessionEmailRegistration_500"));
		}

		[Fact]
		public void StatusOfASessionIsCarriedToItsProgramme()
		{
			SeedMembers();
			SeedEvent(600, BusinessConstants.EventType.OPEN, modalityType: SystemTagType.Session);
			SeedEvent(601, BusinessConstants.EventType.OPEN, parentId: 600);
			SeedEvent(602, BusinessConstants.EventType.OPEN, parentId: 600);

			// Registering to 601 with propagation is expected to give its session parent 600 the
			// accepted status and assigner 10, while sibling 602 gets no registration.
			Assert.True(BusinessEventClient.SaveProjectMemberRegistration(10, 601, assignerId: 10, propagation: true));

			Assert.Equal(BusinessConstants.EventRegistrationStatus.ACCEPTED, BusinessEvent.GetEventRegistrationByEvent(10, 600)?.Status);
			Assert.Equal(10, BusinessEvent.GetEventRegistrationByEvent(10, 600).AssignerId);
			Assert.Null(BusinessEvent.GetEventRegistrationByEvent(10, 602));
		}
	}
}
