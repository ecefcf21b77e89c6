// The start: does the platform's part. It fills the stand-in with a small platform, serves a few pages of its
// site on 127.0.0.1, then calls each job's entry point once and prints what the job produced.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Xml.Linq;
using Business;
using Business.Batch;
using BusinessClient;
using Entities;
using kernel.Enums;
using Models.Areas.Presentation.EditorFor;
using Models.Areas.Shared;
using SeedworkInfrastructure.Efficy;
using SeedworkInfrastructure.Efficy.Objects;

namespace Example
{
	/// <summary>
	/// Main seeds the shared static stores once through Fill, then runs the scenarios in turn.
	/// Several prints read what an earlier step left behind, such as the last queued mail or
	/// contact 41, so the order of the steps matters.
	/// </summary>
	static class Program
	{
		static ClassExtProp Prop(string key, string value) { return new ClassExtProp { Key = key, Value = value }; }

		static void Print(string name, string result) { Console.WriteLine($"{name}: {result}"); }

		/// <summary>
		/// Renders each key as key=value for member pmId, joined by ", ". A null value prints as
		/// "key=", because string concatenation turns null into empty text.
		/// </summary>
		static string Props(int pmId, params string[] keys) { return string.Join(", ", keys.Select(k => k + "=" + BusinessProjectMember.GetExtProp(pmId, k))); }

		/// <summary>
		/// An unknown pmId makes Get return null, so reading Organizations throws.
		/// </summary>
		static string Orgs(int pmId) { return string.Join(" ", BusinessProjectMember.Get(pmId).Organizations.Select(x => x.ExtId)); }

		/// <summary>
		/// Single throws when no contact, or more than one, has this key. Status, LinkedIn and
		/// account link are the fields that the in-memory UpdateAccount can change.
		/// </summary>
		static string Contact(string key)
		{
			User c = ApiEfficy.Contacts.Single(x => x.K_CONTACT == key);
			return $"contact {c.K_CONTACT} {c.FIRSTNAME} {c.NAME} status={c.F_MK_STATUS} linkedin={c.LINKEDIN} link='{c.F_ACCOUNT_LINK}'";
		}

		/// <summary>
		/// Last throws on an empty outbox. SendEmail queues its template in Body with no Subject,
		/// while event and activation mails set Subject, hence the fallback.
		/// </summary>
		static string LastMail() { EntityEmailAsynchrone m = PlatformData.Outbox.Last(); return $"{m.Subject ?? m.Body} to {m.To}"; }

		static int Main()
		{
			// Makes the relative path sitemap.xml, read near the end, resolve against the
			// program's own folder.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			// Keys are paths and values are the HTML served for them. Theme 1's page links to
			// resources 100 and 101 and to the Url that Fill gives idea 100. The base URL comes
			// back in root.
			HttpListener site = Site.Serve(new Dictionary<string, string>
			{
				["/"] = "<a href=\"/themes/index/1\">Culture</a> <a href=\"/themes/index/2\">Aides</a> <a href=\"/presentation/contactform/create?type=2\">Contact</a>",
				["/themes/index/1"] = "<a href=\"/resource/index/100\">Guide</a> <a href=\"/resource/index/101\">Fiche</a> <a href=\"/resource/100/guide-du-patrimoine/\">Guide</a>"
			}, out string root);
			Fill(root);

			BusinessCommon.CurrentCulture = "fr-FR";
			// The print below lists mail.Attachments.Keys to show whether the file name passed
			// under the TempData key Attachments reached the queued mail.
			TempDataDictionary tempData = new TempDataDictionary { ["Attachments"] = new List<BusinessFineUpload> { new BusinessFineUpload { Filename = "plan.pdf" } } };
			BusinessContactFormClient.Send(new EditorForContactFormClient
			{
				ProjectId = 1,
				Message = new VMDropDownList { Value = "Comment restaurer une charpente ?" },
				Gender = new VMDropDownList { Value = "Madame" },
				FirstName = new VMDropDownList { Value = "Ana" },
				LastName = new VMDropDownList { Value = "Martin" },
				Email = new VMDropDownList { Value = "ana@example.org" },
				Demand = new VMDropDownList { Value = "Question" }
			}, tempData);
			EntityEmailAsynchrone mail = PlatformData.Outbox.Last();
			Print("contact form", $"'{mail.Body}' to {mail.To}, parameters '{mail.Parameters}', attachments {string.Join(" ", mail.Attachments.Keys)}");

			Print("organisation tree", string.Join(" ", BusinessOrganizationClient.GetOrganizationAndChildrensByExternalId("SIEGE", 1).Select(x => x.ExtId)));

			BusinessCommon.CurrentPMember = BusinessProjectMember.Get(11);
			Print("member checks", $"in NORD {BusinessProjectMemberClient.IsInOrganization("NORD")}, disabled by Efficy {BusinessProjectMemberClient.IsDisabledByEfficy()}");

			// The organisation lookup splits FA_AD_Id_List on ';' and matches whole entries, so
			// grp-lyon finds AD_LYON through its "grp-paris;grp-lyon". Pm 12 starts only in
			// organisation 4.
			SSO.UpdateAccount(BusinessProjectMember.Get(12), new List<string> { "grp-lyon" });
			Print("SSO groups", "Louis is now in " + Orgs(12));

			BusinessCommon.CurrentProjectId = 1;
			// Runs before CurrentMember and CurrentProject are set two lines below, so the print
			// compares the themes a guest sees with the themes a member sees.
			string guestThemes = string.Join(" ", BusinessTagClient.GetCustomThemesWithContents().Select(x => x.ExtId));
			BusinessCommon.CurrentMember = BusinessMember.Get(2);
			BusinessCommon.CurrentProject = BusinessProject.Get(1);
			string memberThemes = string.Join(" ", BusinessTagClient.GetCustomThemesWithContents().Select(x => x.ExtId));
			Print("themes and tags", $"guest: {guestThemes}; member: {memberThemes}; tag SYS_AIDES = {BusinessTagClient.GetTagId("SYS_AIDES")}");

			Print("Efficy status names", $"Salarié -> {EfficyStatusMapper.GetByValue("Salarié")}, VOLUNTEER -> {EfficyStatusMapper.GetByKey("VOLUNTEER")}, {EfficyStatusMapper.List().Count} statuses");

			// Definition 1 (SYS_JOB) starts with no values, so the jobs list in the print shows
			// only what this registration added.
			BusinessProjectMember_PostProcess.Register<object>(BusinessProjectMember.Get(14), new EditorForRegister
			{
				ProjectId = 1,
				PrivateOwner = new VMCheckBox { Value = true },
				WorkInLocalAuthority = new VMCheckBox { Value = false },
				VolunteerOrEmployee = new VMCheckBox { Value = false },
				PostalCode = new VMDropDownList { Value = "69001" },
				City = new VMDropDownList { Value = "Lyon" },
				Job = new VMDropDownList { Value = "Architecte" }
			});
			Print("registration", $"{Props(14, "SYS_City", "SYS_USER_BRANCHE")}; {LastMail()}; jobs {string.Join(" ", BusinessExtPropDefValue.GetValues(1, true).Select(x => x.Value))}; in {Orgs(14)}; disabled {BusinessProjectMember.Get(14).IsDisabled}");

			// Member 5 has no ApiConsumerExtId in Fill, and Contact uses Single, so the print
			// throws unless activation stored an id naming exactly one contact. CreateAccount
			// numbers a new contact one above the highest key: 43, with 41 and 42 seeded.
			BusinessProjectMember_PostProcess.PostActivateAccountBusinessLogic<object>(14);
			Print("activation to Efficy", $"{Contact(BusinessMember.Get(5).ApiConsumerExtId)}; member external id {BusinessMember.Get(5).ApiConsumerExtId}");

			// Contact 41's EMAIL1 differs from member 2's Email, and its status, area, mission and
			// delegation are filled, so the print shows which fields the sync copied.
			BusinessProjectMember_PostProcess.UpdateEfficyMember<object>(2);
			Print("sync from Efficy", $"{Props(11, "SYS_Status", "SYS_JOB", "SYS_MissionArea", "SYS_USER_BRANCHE")}; in {Orgs(11)}; e-mail {BusinessMember.Get(2).Email}; {LastMail()}");

			// Set before SaveProfil. The in-memory UpdateAccount copies UserData.linkedin onto the
			// contact only when it is not null.
			BusinessProjectMember.SetExtProp("SYS_Linkedin", "linkedin.com/in/ana-martin", 11);
			bool saved = BusinessProjectMember_PostProcess.SaveProfil<object>(11);
			Print("profile to Efficy", $"{saved}: {Contact("41")}");

			// The in-memory UpdateAccount changes F_MK_STATUS only when ExtProps.status parses as
			// an integer.
			BusinessProjectMember_PostProcess.DisableByAdmin<object>(11);
			Print("disable in Efficy", Contact("41"));

			// Both resources sit in hub project 3 and differ in guestaccess and SYS_BRANCHE
			// (particulier against collectivité), so the print compares their visibility flags.
			BusinessResource_PostProcess.Save<object>(BusinessResource.Get(100));
			BusinessResource_PostProcess.SendToPortal<object>(101);
			Print("resource visibility", string.Join("; ", new[] { 100, 101 }.Select(id => $"{id}: individuals {BusinessResource.GetExtProp("SYS_VISIBLE_INDIVIDUALS", id)}, communities {BusinessResource.GetExtProp("SYS_VISIBLE_COMMUNITIES", id)}")));

			// The listener stays up until the sitemap job, which is handed root, returns; it is
			// stopped right after.
			BatchLog log = TaskSiteMapGenerateClient.Execute(new BatchLog(), root);
			site.Stop();
			// Sitemap loc elements live in this namespace, so Descendants needs ns + "loc"; a bare
			// "loc" would match nothing.
			XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
			Print("sitemap", string.Join(" ", XDocument.Load("sitemap.xml").Descendants(ns + "loc").Select(x => x.Value)) + " " + string.Join(" ", log.Lines));

			// Reads the SQLite tables built at the end of Fill. Their rows cover old accounts with
			// a recent login, a three-day-old account that never logged in, and one account whose
			// last login is two years old.
			TaskDisableInactifAccount.Execute(new BatchLog());
			Print("inactive accounts", string.Join(", ", PlatformData.ProjectMembers.Where(x => x.ProjectId == 1).Select(x => $"{x.PMemberId} disabled {x.IsDisabled}")));

			log = TaskPushToPortalDocumentDatabase.Execute(new BatchLog());
			Print("documents to portal", string.Join(" ", log.Lines));

			// HttpRequest takes a file name, a URL and a query string. The context lives only
			// around the two registrations and is reset to null after them, so no later step sees
			// it.
			HttpContext.Current = new HttpContext(new HttpRequest("", root + "/", ""), new HttpResponse(TextWriter.Null));
			BusinessCommon.CurrentPMember = BusinessProjectMember.Get(10);
			bool registered = BusinessEventClient.SaveProjectMemberRegistration(12, 500);
			BusinessEventClient.SaveProjectMemberRegistration(12, 601, propagation: true);
			HttpContext.Current = null;
			// A missing registration gives null. Events 500 and 601 are read without ?. and would
			// throw in that case, while programme 600 prints empty.
			Print("event registration", $"{registered}: event 500 {BusinessEvent.GetEventRegistrationByEvent(12, 500).Status}, {LastMail()}; session 601 {BusinessEvent.GetEventRegistrationByEvent(12, 601).Status}, programme 600 {BusinessEvent.GetEventRegistrationByEvent(12, 600)?.Status}");
			return 0;
		}

		/// <summary>
		/// AddRange appends, so a second call would duplicate every seed, and the FirstOrDefault
		/// lookups would keep returning the first copies.
		/// </summary>
		static void Fill(string root)
		{
			// Seeds one project of each kind. GetHub finds project 3 and GetPortals finds project
			// 4, and all four use the served root as Domain.
			PlatformData.Projects.AddRange(new[]
			{
				new EntityProject { ProjectId = 1, Kind = ProjectKind.Jaltarel, Domain = root },
				new EntityProject { ProjectId = 2, Kind = ProjectKind.IXPERT3, Domain = root },
				new EntityProject { ProjectId = 3, Kind = ProjectKind.Hub, Domain = root },
				new EntityProject { ProjectId = 4, Kind = ProjectKind.Portal, Domain = root }
			});
			PlatformData.Members.AddRange(new[]
			{
				new EntityMember { MemberId = 1, FirstName = "Admin", LastName = "Root", Email = "root@example.org" },
				new EntityMember { MemberId = 2, FirstName = "Ana", LastName = "Martin", Email = "ana@example.org", ApiConsumerExtId = "41" },
				new EntityMember { MemberId = 3, FirstName = "Louis", LastName = "Bernard", Email = "louis@example.org" },
				new EntityMember { MemberId = 4, FirstName = "Paul", LastName = "Ancien", Email = "paul@example.org" },
				new EntityMember { MemberId = 5, FirstName = "Chloé", LastName = "Petit", Email = "chloe@example.org" }
			});
			// Member 1 also has accounts in hub 3 and portal 4 (pm 30 and 40), which
			// Get(projectId, memberId) can find. Only pm 10 has HasRights, which HasEtipiRight and
			// HasJaltarelRight read.
			PlatformData.ProjectMembers.AddRange(new[]
			{
				new EntityPMember { PMemberId = 10, ProjectId = 1, MemberId = 1, HasRights = true },
				new EntityPMember { PMemberId = 11, ProjectId = 1, MemberId = 2, Culture = "fr-FR" },
				new EntityPMember { PMemberId = 12, ProjectId = 1, MemberId = 3, Culture = "fr-FR" },
				new EntityPMember { PMemberId = 13, ProjectId = 1, MemberId = 4 },
				new EntityPMember { PMemberId = 14, ProjectId = 1, MemberId = 5, ExtendedProperties = { Prop("SYS_Gender", "Madame") } },
				new EntityPMember { PMemberId = 30, ProjectId = 3, MemberId = 1 },
				new EntityPMember { PMemberId = 40, ProjectId = 4, MemberId = 1 }
			});
			// Organisations 1 to 3 form the tree SIEGE over NORD and SUD, and 7 carries the SSO
			// group list. Organisation 8 sits in project 2 and has the ExtId that contact 41 names
			// as its delegation.
			PlatformData.Organizations.AddRange(new[]
			{
				new EntityOrganization { OrganizationId = 1, ProjectId = 1, ExtId = "SIEGE" },
				new EntityOrganization { OrganizationId = 2, ProjectId = 1, ExtId = "NORD", ParentId = 1 },
				new EntityOrganization { OrganizationId = 3, ProjectId = 1, ExtId = "SUD", ParentId = 1 },
				new EntityOrganization { OrganizationId = 4, ProjectId = 1, ExtId = "ETIPI_WAITINGORGANIZATION" },
				new EntityOrganization { OrganizationId = 5, ProjectId = 1, ExtId = "JALTAREL_COLLECTIVITE" },
				new EntityOrganization { OrganizationId = 6, ProjectId = 1, ExtId = "JALTAREL_PARTICULIERS" },
				new EntityOrganization { OrganizationId = 7, ProjectId = 1, ExtId = "AD_LYON", ExtendedProperties = { Prop("FA_AD_Id_List", "grp-paris;grp-lyon") } },
				new EntityOrganization { OrganizationId = 8, ProjectId = 2, ExtId = "ASSO_NORD" }
			});
			// Each pair is (pmId, organisationId), the same order that AddProjectMember and
			// RemoveProjectMember use.
			PlatformData.Memberships.AddRange(new[] { new KeyValuePair<int, int>(11, 2), new KeyValuePair<int, int>(12, 4) });
			PlatformData.Themes.Add(new EntityTag { TagId = 1, ProjectId = 1, ExtId = "SYS_CULTURE" });
			PlatformData.Themes.Add(new EntityTag { TagId = 2, ProjectId = 1, ExtId = "SYS_AIDES" });
			EntityTag document = new EntityTag { Type = TagType.Document }, session = new EntityTag { Type = SystemTagType.Session };
			PlatformData.Resources.AddRange(new[]
			{
				new EntityIdea { IdeaId = 100, ProjectId = 3, ThemeId = 1, Title = "Guide du patrimoine", Url = "/resource/100/guide-du-patrimoine/", Modality = document, ExtendedProperties = { Prop("guestaccess", "true"), Prop("SYS_BRANCHE", "particulier") } },
				new EntityIdea { IdeaId = 101, ProjectId = 3, ThemeId = 1, Title = "Fiche des aides", Url = "/resource/101/fiche/", Modality = document, ExtendedProperties = { Prop("SYS_BRANCHE", "collectivité") } },
				new EntityIdea { IdeaId = 102, ProjectId = 1, Title = "Atelier charpente", Modality = new EntityTag() },
				new EntityIdea { IdeaId = 103, ProjectId = 1, Title = "Programme restauration", Modality = session },
				new EntityIdea { IdeaId = 104, ProjectId = 1, Title = "Session 1", Modality = session },
				new EntityIdea { IdeaId = 105, ProjectId = 1, Title = "Session 2", Modality = session }
			});
			// Sessions 601 and 602 point to programme 600 through ParentId, which GetByParentId
			// matches. Event 500 has no parent.
			PlatformData.Events.AddRange(new[]
			{
				new EntityEvent { MessageId = 500, IdeaId = 102, EventType = BusinessConstants.EventType.OPEN },
				new EntityEvent { MessageId = 600, IdeaId = 103, EventType = BusinessConstants.EventType.OPEN },
				new EntityEvent { MessageId = 601, IdeaId = 104, EventType = BusinessConstants.EventType.OPEN, ParentId = 600 },
				new EntityEvent { MessageId = 602, IdeaId = 105, EventType = BusinessConstants.EventType.OPEN, ParentId = 600 }
			});
			PlatformData.EmailTemplates.Add(new EntityEmail { ProjectId = 1, Code = "CONTACT_FORM", Subject = "Contact", Body = "Nouveau message du formulaire de contact" });
			PlatformData.EmailTemplates.Add(new EntityEmail { ProjectId = 2, Code = "RESET_PASSWORD", Subject = "Réinitialisez votre mot de passe", Body = "Lien : {0}" });
			PlatformData.ExtPropDefs.Add(new EntityExtPropDef { ExtPropDefId = 1, ProjectId = 1, Key = "SYS_JOB" });
			PlatformData.Consumers.Add(new EntityConsumer { ConsumerId = 1, AppName = "Jaltarel" });
			FeaturesManager.ThirdPartyServices.IsEfficyEnabled = true;
			// new_code_contact stays 0 on both contacts, which GetUserById and the name-and-e-mail
			// lookup require; GestUserFusion finds only contacts where it is not 0.
			ApiEfficy.Contacts.Add(new User { K_CONTACT = "41", FIRSTNAME = "Ana", NAME = "Martin", EMAIL1 = "ana.martin@example.org", R_F_EP_STATUS = "Bénévole", F_VP_FDP_AREA = "Hauts-de-France", R_F_VP_FDP_MISSION = "Guide", R_F_VP_DELEGATION_ATT = "ASSO_NORD", F_MK_STATUS = 1 });
			ApiEfficy.Contacts.Add(new User { K_CONTACT = "42", FIRSTNAME = "Louis", NAME = "Bernard", EMAIL1 = "louis@example.org" });

			// Uses the same yyyy-MM-dd HH:mm:ss layout that GETDATE and DATEADD return, so
			// SQLite's text comparisons order these values by time.
			string old = DateTime.Now.AddYears(-2).ToString("yyyy-MM-dd HH:mm:ss"), recent = DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd HH:mm:ss");
			// ExecuteDataSet keeps one open in-memory connection, so these tables survive until
			// the inactive-account job reads them. PMemberOrganisation and Organisation stay
			// empty, and every ddate is NULL.
			BusinessCommon.ExecuteDataSet("CREATE TABLE ProjectMember (pm_id INT, member_id INT, project_id INT, disabled INT, cdate TEXT, ddate TEXT);"
				+ "CREATE TABLE Member (member_id INT, lastconn TEXT); CREATE TABLE PMemberOrganisation (pm_id INT, org_id INT); CREATE TABLE Organisation (org_id INT, parent_org INT);"
				+ $"INSERT INTO ProjectMember VALUES (10, 1, 1, 0, '{old}', NULL), (11, 2, 1, 0, '{old}', NULL), (12, 3, 1, 0, '{recent}', NULL), (13, 4, 1, 0, '{old}', NULL);"
				+ $"INSERT INTO Member VALUES (1, '{recent}'), (2, '{recent}'), (3, NULL), (4, '{old}');");
		}
	}
}
