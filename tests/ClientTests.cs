/*
 * Tests the client business layer against the in-memory platform. Each test seeds the static
 * PlatformData lists through Seed and, where a method reads them, sets the BusinessCommon current
 * project, member and culture. It then calls one client method and checks the return value or what
 * the method left in the lists, mostly the single mail in Outbox or a project member's
 * organizations. Each test begins with Seed.Reset because those lists are static and would
 * otherwise keep what an earlier test added. Seed.Member takes the project member id first and the
 * member id second.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Business;
using BusinessClient;
using Entities;
using kernel;
using Models.Areas.Shared;
using Xunit;

namespace Tests
{
	public class ClientTests
	{
		/// <summary>
		/// The values are all distinct, so the expected Parameters string in the first test pins
		/// the join order: Message, Gender, FirstName, LastName, Email, then Demand.
		/// </summary>
		static EditorForContactFormClient ContactForm()
		{
			return new EditorForContactFormClient
			{
				ProjectId = 1,
				Message = new VMDropDownList { Value = "Bonjour" },
				Gender = new VMDropDownList { Value = "Madame" },
				FirstName = new VMDropDownList { Value = "Ana" },
				LastName = new VMDropDownList { Value = "Martin" },
				Email = new VMDropDownList { Value = "ana@test" },
				Demand = new VMDropDownList { Value = "Question" }
			};
		}

		[Fact]
		public void ContactFormSendsTemplateWithFieldsAndAttachments()
		{
			Seed.Reset();
			// The template is looked up for project 1 under the code CONTACT_FORM, matching the
			// form's ProjectId, and its Body is expected as the mail body.
			PlatformData.EmailTemplates.Add(new EntityEmail { ProjectId = 1, Code = "CONTACT_FORM", Body = "contact body" });
			TempDataDictionary tempData = new TempDataDictionary();
			// Uploads reach Send through TempData under the key Attachments, not through the form.
			tempData["Attachments"] = new List<BusinessFineUpload> { new BusinessFineUpload { Filename = "plan.pdf" } };

			Assert.True(BusinessContactFormClient.Send(ContactForm(), tempData));

			EntityEmailAsynchrone mail = PlatformData.Outbox.Single();
			string split = BusinessConfigurationClient.DefaultSplitMailContactForm;
			Assert.Equal(BusinessConfigurationClient.ADMIN_CONTACT_FORM_EMAIL, mail.To);
			Assert.Equal("contact body", mail.Body);
			// The subject is expected to be the Demand value, not a subject from the template.
			Assert.Equal("Question", mail.Subject);
			Assert.Equal(string.Join(split, "Bonjour", "Madame", "Ana", "Martin", "ana@test", "Question"), mail.Parameters);
			// Each attachment is keyed by its temporary storage path and holds the file name; with
			// DOC_STORAGE_TEMPDIR unset, the key is temp/plan.pdf.
			Assert.Equal("plan.pdf", mail.Attachments[CfgVar.DOC_STORAGE_TEMPDIR + "plan.pdf"]);
			// Send is expected to remove the uploads from TempData once the mail is queued.
			Assert.Null(tempData["Attachments"]);
		}

		[Fact]
		public void WithoutTemplateTheXmlTemplateIsUsed()
		{
			Seed.Reset();

			// With no CONTACT_FORM template and a null TempData, Send still queues exactly one
			// mail, with ADMIN_CONTACT_FORM_EMAIL_TEMPLATE as its body; the return value is not
			// checked here.
			BusinessContactFormClient.Send(ContactForm(), null);

			EntityEmailAsynchrone mail = PlatformData.Outbox.Single();
			Assert.Equal(BusinessConfigurationClient.ADMIN_CONTACT_FORM_EMAIL, mail.To);
			Assert.Equal(BusinessConfigurationClient.ADMIN_CONTACT_FORM_EMAIL_TEMPLATE, mail.Body);
		}

		[Fact]
		public void OrganizationTreeHoldsTheSiegeAndItsChildren()
		{
			Seed.Reset();
			Seed.Organization(1, "SIEGE");
			Seed.Organization(2, "NORD", parentId: 1);
			Seed.Organization(3, "SUD", parentId: 1);
			Seed.Organization(4, "AUTRE");
			// Organizations 2 and 3 have SIEGE as parent, 4 has none, and 5 reuses the external id
			// in project 2, so the lookup for project 1 must return 1, 2 and 3 only; the ids are
			// sorted because order is not part of the expectation.
			Seed.Organization(5, "SIEGE", projectId: 2);

			IEnumerable<EntityOrganization> tree = BusinessOrganizationClient.GetOrganizationAndChildrensByExternalId("SIEGE", 1);

			Assert.Equal(new[] { 1, 2, 3 }, tree.Select(x => x.OrganizationId).OrderBy(x => x));
			// An unknown external id must give an empty sequence, since Assert.Empty fails on
			// null.
			Assert.Empty(BusinessOrganizationClient.GetOrganizationAndChildrensByExternalId("INCONNU", 1));
		}

		[Fact]
		public void MemberChecksReadTheCurrentMember()
		{
			Seed.Reset();
			EntityPMember pm = Seed.Member(10, 1);
			Seed.Organization(1, "SIEGE");
			BusinessOrganization.AddProjectMember(10, 1, false);
			// IsInOrganization and IsDisabledByEfficy take no member argument, so they read this
			// current project member.
			BusinessCommon.CurrentPMember = pm;

			Assert.True(BusinessProjectMemberClient.IsInOrganization("SIEGE"));
			Assert.False(BusinessProjectMemberClient.IsInOrganization("NORD"));
			Assert.False(BusinessProjectMemberClient.IsDisabledByEfficy());

			// DisableByOther with the DisabledByEfficy key is what IsDisabledByEfficy is expected
			// to detect afterwards.
			BusinessProjectMember.DisableByOther(10, BusinessConstantsClient.ExtentedProperties.ProjectMember.DisabledByEfficy);
			Assert.True(BusinessProjectMemberClient.IsDisabledByEfficy());
		}

		[Fact]
		public void SsoMovesTheMemberIntoTheOrganizationsOfItsGroups()
		{
			Seed.Reset();
			EntityPMember pm = Seed.Member(10, 1);
			Seed.Organization(1, "ETIPI_WAITINGORGANIZATION");
			// OLD_AD and NEW_AD carry semicolon-separated group lists, LOCAL carries none, and
			// ETIPI_WAITINGORGANIZATION is where a member with no group ends up, as the next test
			// shows.
			Seed.Organization(2, "OLD_AD", adGroups: "g1;g2");
			Seed.Organization(3, "NEW_AD", adGroups: "g3;g4");
			Seed.Organization(4, "LOCAL");
			BusinessOrganization.AddProjectMember(10, 2, false);
			BusinessOrganization.AddProjectMember(10, 4, false);

			// Group g4 matches only NEW_AD, so the member is expected to leave OLD_AD, join NEW_AD
			// and keep LOCAL, giving 3 and 4, without joining the waiting organization.
			SSO.UpdateAccount(pm, new List<string> { "g4" });

			Assert.Equal(new[] { 3, 4 }, pm.Organizations.Select(x => x.OrganizationId).OrderBy(x => x));
		}

		[Fact]
		public void WithoutGroupTheMemberWaits()
		{
			Seed.Reset();
			EntityPMember pm = Seed.Member(10, 1);
			Seed.Organization(1, "ETIPI_WAITINGORGANIZATION");
			Seed.Organization(2, "OLD_AD", adGroups: "g1");
			BusinessOrganization.AddProjectMember(10, 2, false);

			// With no groups, the member is expected to lose OLD_AD and end in the waiting
			// organization alone.
			SSO.UpdateAccount(pm, new List<string>());

			Assert.Equal(new[] { 1 }, pm.Organizations.Select(x => x.OrganizationId));
		}

		[Fact]
		public void ThemesForAGuestOrTheMemberAndTagIds()
		{
			Seed.Reset();
			PlatformData.Themes.Add(new EntityTag { TagId = 7, ProjectId = 1, ExtId = "SYS_CULTURE" });
			PlatformData.Themes.Add(new EntityTag { TagId = 8, ProjectId = 1, ExtId = "SYS_AIDES" });
			// Resource 100 sits under tag 7, while tag 8 has no content.
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 100, ProjectId = 1, ThemeId = 7 });
			BusinessCommon.CurrentProjectId = 1;

			// Before a member is made current, both themes are expected; once a member, project
			// and culture are set, only 7, the theme holding content, remains.
			Assert.Equal(new[] { 7, 8 }, BusinessTagClient.GetCustomThemesWithContents().Select(x => x.TagId));

			BusinessCommon.CurrentPMember = Seed.Member(10, 1);
			BusinessCommon.CurrentMember = BusinessCommon.CurrentPMember.Member;
			BusinessCommon.CurrentProject = BusinessProject.Get(1);
			BusinessCommon.CurrentCulture = "fr-FR";
			Assert.Equal(new[] { 7 }, BusinessTagClient.GetCustomThemesWithContents().Select(x => x.TagId));

			// GetTagId finds tags by ExtId and gives 0 for an unknown one.
			Assert.Equal(8, BusinessTagClient.GetTagId("SYS_AIDES"));
			Assert.Equal(0, BusinessTagClient.GetTagId("SYS_PROJET"));
		}
	}
}
