/*
 * Resets the process-wide collections and current-context values that tests share, then adds
 * projects 1 and 2, which the other seeds and the tests refer to. The Member and Organization
 * helpers add rows to those shared lists and return what they added. Reset must run first in each
 * test, because the lists outlive a single test.
 */
using Business;
using Entities;
using kernel.Enums;
using SeedworkInfrastructure.Efficy;

namespace Tests
{
	// Clears the stand-in's shared data and seeds what a test reads.
	static class Seed
	{
		public static void Reset()
		{
			PlatformData.Projects.Clear();
			PlatformData.Members.Clear();
			PlatformData.ProjectMembers.Clear();
			PlatformData.Organizations.Clear();
			PlatformData.Memberships.Clear();
			PlatformData.Resources.Clear();
			PlatformData.Themes.Clear();
			PlatformData.Events.Clear();
			PlatformData.Registrations.Clear();
			PlatformData.EmailTemplates.Clear();
			PlatformData.Outbox.Clear();
			PlatformData.ExtPropDefs.Clear();
			PlatformData.Consumers.Clear();
			PlatformData.Trace.Clear();
			ApiEfficy.Contacts.Clear();
			BusinessCommon.CurrentMember = null;
			BusinessCommon.CurrentPMember = null;
			BusinessCommon.CurrentProject = null;
			BusinessCommon.Consumer = null;
			// This is set again on every reset, so a value changed by one test does not carry into
			// the next one.
			FeaturesManager.ThirdPartyServices.IsEfficyEnabled = true;
			PlatformData.Projects.Add(new EntityProject { ProjectId = 1, Kind = ProjectKind.Jaltarel, Domain = "http://jaltarel.test" });
			PlatformData.Projects.Add(new EntityProject { ProjectId = 2, Kind = ProjectKind.IXPERT3, Domain = "http://ixpert.test" });
		}

		public static EntityPMember Member(int pmId, int memberId, int projectId = 1, string extId = null)
		{
			// The member row is added only once for each memberId. For example, Member(30, 1, 3)
			// followed by Member(40, 1, 4) gives one member with two project memberships.
			if (BusinessMember.Get(memberId) == null)
				PlatformData.Members.Add(new EntityMember { MemberId = memberId, FirstName = "Ana", LastName = "Martin" + memberId, Email = "ana" + memberId + "@test", ApiConsumerExtId = extId });
			EntityPMember pm = new EntityPMember { PMemberId = pmId, MemberId = memberId, ProjectId = projectId };
			PlatformData.ProjectMembers.Add(pm);
			return pm;
		}

		public static EntityOrganization Organization(int id, string extId, int projectId = 1, int parentId = 0, string adGroups = null)
		{
			EntityOrganization org = new EntityOrganization { OrganizationId = id, ExtId = extId, ProjectId = projectId, ParentId = parentId };
			// The AD group list is stored as the FA_AD_Id_List extended property only when one is
			// passed.
			if (adGroups != null)
				org.ExtendedProperties.Add(new ClassExtProp { Key = "FA_AD_Id_List", Value = adGroups });
			PlatformData.Organizations.Add(org);
			return org;
		}
	}
}
