/*
 * Tests the post-processing of project members: the register form, job values, and the sync with
 * CRM contacts, held here as User objects in the static ApiEfficy.Contacts list. Seed.Member(10,
 * 1) creates project member 10 for member 1. Contact defaults to ana1@test, the address the tests
 * expect for member 1, so a contact can be matched to the member either by the key in
 * ApiConsumerExtId or by address. Results are read back from extended properties, organizations,
 * the disabled flag, the Outbox and the contact fields the code writes.
 */
using System;
using System.Linq;
using Business;
using BusinessClient;
using Entities;
using kernel;
using Models.Areas.Presentation.EditorFor;
using Models.Areas.Shared;
using SeedworkInfrastructure.Efficy;
using SeedworkInfrastructure.Efficy.Objects;
using Xunit;

namespace Tests
{
	public class ProjectMemberTests
	{
		/// <summary>
		/// Delegation holds id 3 as text, and Register is expected to turn it into membership of
		/// the organization seeded with that id.
		/// </summary>
		static EditorForRegister RegisterForm(bool privateOwner, bool localAuthority, string job = null)
		{
			return new EditorForRegister
			{
				ProjectId = 1,
				PrivateOwner = new VMCheckBox { Value = privateOwner },
				WorkInLocalAuthority = new VMCheckBox { Value = localAuthority },
				VolunteerOrEmployee = new VMCheckBox { Value = true },
				Delegation = new VMDropDownList { Value = "3" },
				PostalCode = new VMDropDownList { Value = "75001" },
				Job = new VMDropDownList { Value = job }
			};
		}

		static void SeedRegistration()
		{
			Seed.Reset();
			Seed.Member(10, 1);
			Seed.Organization(1, "JALTAREL_COLLECTIVITE");
			Seed.Organization(2, "JALTAREL_PARTICULIERS");
			Seed.Organization(3, "DELEGATION");
			// Definition 4 is the SYS_JOB property, whose values the job list fills; organizations
			// 1 and 2 are the branch organizations and 3 is the delegation.
			PlatformData.ExtPropDefs.Add(new EntityExtPropDef { ExtPropDefId = 4, ProjectId = 1, Key = "SYS_JOB" });
			BusinessCommon.CurrentCulture = "fr-FR";
		}

		[Fact]
		public void RegisterStoresTheProfileAndDisablesUntilActivation()
		{
			SeedRegistration();
			EntityPMember pm = BusinessProjectMember.Get(10);

			// Ticking both boxes is expected to give the branch les deux and membership of 1, 2
			// and 3.
			BusinessProjectMember_PostProcess.Register<object>(pm, RegisterForm(true, true, "Architecte"));

			Assert.Equal("75001", BusinessProjectMember.GetExtProp(10, "SYS_PostalCode"));
			// The flag is stored as bool.ToString gives it, True, while SYS_Registred uses
			// lower-case true.
			Assert.Equal("True", BusinessProjectMember.GetExtProp(10, "SYS_IsPrivateOwner"));
			Assert.Equal("true", BusinessProjectMember.GetExtProp(10, "SYS_Registred"));
			Assert.Equal("les deux", BusinessProjectMember.GetExtProp(10, "SYS_USER_BRANCHE"));
			Assert.Equal("ACTIVATION", PlatformData.Outbox.Single(x => x.To == "ana1@test").Subject);
			// A new job is added as a value of definition 4, with its text stored under the
			// current culture, fr-FR.
			EntityExtPropDefValue job = BusinessExtPropDefValue.GetValues(4, true).Single();
			Assert.Equal("Architecte", job.Translations["fr-FR"]);
			Assert.Equal(new[] { 1, 2, 3 }, pm.Organizations.Select(x => x.OrganizationId).OrderBy(x => x));
			// The account stays disabled after registering, and the ACTIVATION mail is queued for
			// its address.
			Assert.True(pm.IsDisabled);
		}

		/// <summary>
		/// One ticked box gives particulier or collectivité; with neither ticked, SYS_USER_BRANCHE
		/// stays unset.
		/// </summary>
		[Theory]
		[InlineData(true, false, "particulier")]
		[InlineData(false, true, "collectivité")]
		[InlineData(false, false, null)]
		public void BranchFollowsTheRegisterForm(bool privateOwner, bool localAuthority, string branch)
		{
			SeedRegistration();

			BusinessProjectMember_PostProcess.Register<object>(BusinessProjectMember.Get(10), RegisterForm(privateOwner, localAuthority));

			Assert.Equal(branch, BusinessProjectMember.GetExtProp(10, "SYS_USER_BRANCHE"));
		}

		[Fact]
		public void AnExistingJobValueIsNotAddedTwice()
		{
			SeedRegistration();
			BusinessExtPropDefValue.AddValue(4, "Architecte");

			// The job already present is matched by its text, so the definition keeps a single
			// value.
			BusinessProjectMember_PostProcess.AddJobValue(RegisterForm(false, false, "Architecte"));

			Assert.Single(BusinessExtPropDefValue.GetValues(4, true));
		}

		static User Contact(string key, string email = "ana1@test")
		{
			// F_EP_SKILL is a semicolon-separated list, and the employee test expects only its
			// first item, Bois, in SYS_FdpSkillsEp.
			User contact = new User { K_CONTACT = key, EMAIL1 = email, FIRSTNAME = "Ana", NAME = "Martin1", F_EP_SKILL = "Bois;Pierre" };
			ApiEfficy.Contacts.Add(contact);
			return contact;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ActivationUpdatesOrCreatesTheCrmContact(bool contactExists)
		{
			Seed.Reset();
			Seed.Member(10, 1);
			PlatformData.Consumers.Add(new EntityConsumer { ConsumerId = 1 });
			BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", "particulier", 10);
			// Contact 7 has another address, so it is not the match; when contact 41 is absent, a
			// new contact is expected with key 8.
			Contact("7", "other@test");
			if (contactExists)
				Contact("41");

			Assert.Equal(1, BusinessProjectMember_PostProcess.PostActivateAccountBusinessLogic<object>(10));

			User contact = ApiEfficy.Contacts.Single(x => x.EMAIL1 == "ana1@test");
			Assert.Equal(contactExists ? "41" : "8", contact.K_CONTACT);
			// F_MK_STATUS is expected to be 2 for the particulier branch here and 1 for
			// collectivité in SaveProfilPushesTheProfileToTheCrm.
			Assert.Equal(2, contact.F_MK_STATUS);
			// The account link is DOMAIN followed by profil/guest/ and the project member id, 10,
			// not the member id.
			Assert.Equal(CfgVar.DOMAIN + "profil/guest/10", contact.F_ACCOUNT_LINK);
			// The key of the matched or new contact is written back to member 1's
			// ApiConsumerExtId.
			Assert.Equal(contact.K_CONTACT, BusinessMember.Get(1).ApiConsumerExtId);
		}

		[Fact]
		public void AnErrorAnswerIsFalse()
		{
			Seed.Reset();
			Seed.Member(10, 1, extId: "41");

			// When the API answers with an error, the update is expected to return false rather
			// than throw.
			Assert.False(EfficyService.UpdateEfficyAccountInfos(BusinessProjectMember.Get(10), new ApiEfficy("", ""), "41"));
		}

		static void SeedSync()
		{
			Seed.Reset();
			Seed.Member(10, 1, extId: "41");
			// Organization 5 has external id ASSO in project 2, and the RESET_PASSWORD template is
			// also in project 2; the sync tests expect both to be found there.
			Seed.Organization(5, "ASSO", projectId: 2);
			PlatformData.EmailTemplates.Add(new EntityEmail { ProjectId = 2, Code = "RESET_PASSWORD", Subject = "reset" });
		}

		[Fact]
		public void SyncCopiesTheVolunteerContact()
		{
			SeedSync();
			User contact = Contact("41");
			contact.R_F_EP_STATUS = "Bénévole";
			contact.R_F_VP_FDP_MISSION = "Guide";
			contact.F_VP_FDP_AREA = "Nord";
			// The delegation is matched to organization 5 by its external id, which is expected to
			// be the member's only organization afterwards.
			contact.R_F_VP_DELEGATION_ATT = "ASSO";
			contact.F_MK_STATUS = 1;

			// 1 is expected here, where the address is unchanged, and 2 in the changed-address
			// test.
			Assert.Equal(1, BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(1));

			Assert.Equal("VOLUNTEER", BusinessProjectMember.GetExtProp(10, "SYS_Status"));
			Assert.Equal("Guide", BusinessProjectMember.GetExtProp(10, "SYS_JOB"));
			Assert.Equal("Nord", BusinessProjectMember.GetExtProp(10, "SYS_MissionArea"));
			// A volunteer is expected in the collectivité branch, and with an unchanged address no
			// mail is queued.
			Assert.Equal("collectivité", BusinessProjectMember.GetExtProp(10, "SYS_USER_BRANCHE"));
			Assert.Equal(new[] { 5 }, BusinessProjectMember.Get(10).Organizations.Select(x => x.OrganizationId));
			Assert.Empty(PlatformData.Outbox);
		}

		[Theory]
		[InlineData(false, true)]
		[InlineData(true, false)]
		public void EndedEmployeeContractDisablesUnlessRights(bool hasRights, bool disabled)
		{
			SeedSync();
			// HasRights is set on the stored project member so the sync reads it.
			BusinessProjectMember.Get(10).HasRights = hasRights;
			User contact = Contact("41");
			contact.R_F_EP_STATUS = "Salarié";
			contact.R_F_EP_JOBTITLE = "Comptable";
			// An end date of yesterday ends the contract, so the account is expected to be
			// disabled unless the member has rights.
			contact.F_EP_D_END = DateTime.Now.AddDays(-1);

			BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(1);

			Assert.Equal("EMPLOYEE", BusinessProjectMember.GetExtProp(10, "SYS_Status"));
			Assert.Equal("Comptable", BusinessProjectMember.GetExtProp(10, "SYS_JOB"));
			Assert.Equal("Bois", BusinessProjectMember.GetExtProp(10, "SYS_FdpSkillsEp"));
			Assert.Equal(disabled, BusinessProjectMember.Get(10).IsDisabled);
		}

		[Fact]
		public void ChangedEmailSendsResetAndUpdatesTheMember()
		{
			SeedSync();
			Contact("41", "new@test");

			// A contact address that differs from the member's is copied to the member and
			// triggers one RESET_PASSWORD mail to the new address. Its Parameters begin with a
			// password link that carries that address as e and a generated value as k.
			Assert.Equal(2, BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(1));

			Assert.Equal("new@test", BusinessMember.Get(1).Email);
			EntityEmailAsynchrone mail = PlatformData.Outbox.Single();
			Assert.Equal("new@test", mail.To);
			Assert.Equal("reset", mail.Subject);
			Assert.StartsWith("http://ixpert.test/password/?e=new@test&k=", mail.Parameters);
		}

		[Fact]
		public void MergedContactDisablesTheOldAccountAndKeepsTheNewKey()
		{
			SeedSync();
			Seed.Member(20, 2, extId: "50");
			// Contact 41 points through new_code_contact to contact 50, whose key member 2,
			// project member 20, already holds.
			Contact("41").new_code_contact = 50;
			Contact("50");

			BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(1);

			// The remaining account, 10, takes key 50. Account 20 is disabled and marked as merged
			// into 10, appears in 10's SYS_EfficyFusionList as a semicolon-terminated id, and has
			// its address prefixed with Fusioned_.
			Assert.Equal("50", BusinessMember.Get(1).ApiConsumerExtId);
			Assert.True(BusinessProjectMember.Get(20).IsDisabled);
			Assert.Equal("true", BusinessProjectMember.GetExtProp(20, "SYS_DisabledByEfficyFusion"));
			Assert.Equal("10", BusinessProjectMember.GetExtProp(20, "SYS_EfficyFusionTo"));
			Assert.Equal("20;", BusinessProjectMember.GetExtProp(10, "SYS_EfficyFusionList"));
			Assert.Equal("Fusioned_ana2@test", BusinessMember.Get(2).Email);
		}

		[Fact]
		public void MemberWithoutKeyIsFoundByEmailAndName()
		{
			SeedSync();
			// With the key cleared, the sync is expected to find member 1 by address and name and
			// store key 41.
			BusinessMember.Get(1).ApiConsumerExtId = null;
			PlatformData.Consumers.Add(new EntityConsumer { ConsumerId = 1 });
			Contact("41");

			Assert.Equal(1, BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(1));

			Assert.Equal("41", BusinessMember.Get(1).ApiConsumerExtId);
		}

		[Fact]
		public void SaveProfilPushesTheProfileToTheCrm()
		{
			Seed.Reset();
			Seed.Member(10, 1, extId: "41");
			// Properties set before the call are expected on contact 41: the LinkedIn value,
			// status 1 for the collectivité branch, and the account link.
			BusinessProjectMember.SetExtProp("SYS_Linkedin", "linkedin/ana", 10);
			BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", "collectivité", 10);
			User contact = Contact("41");

			Assert.True(BusinessProjectMember_PostProcess.SaveProfil<object>(10));

			Assert.Equal("linkedin/ana", contact.LINKEDIN);
			Assert.Equal(1, contact.F_MK_STATUS);
			Assert.Equal(CfgVar.DOMAIN + "profil/guest/10", contact.F_ACCOUNT_LINK);
		}

		[Fact]
		public void DisableByAdminClearsTheAccountLink()
		{
			Seed.Reset();
			Seed.Member(10, 1, extId: "41");
			User contact = Contact("41");
			// The non-empty link is expected to become an empty string, not null.
			contact.F_ACCOUNT_LINK = "http://jaltarel.test/profil/guest/10";

			BusinessProjectMember_PostProcess.DisableByAdmin<object>(10);

			Assert.Equal("", contact.F_ACCOUNT_LINK);
		}
	}
}
