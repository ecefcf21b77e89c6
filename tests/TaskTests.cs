/*
 * Runs the batch tasks against seeded data: the sitemap crawler against a local HTTP server, the
 * inactive-account task against SQL tables built for each test, and the hub-to-portal push.
 * Results are checked through the shared data, the written sitemap.xml, or the BatchLog lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Business;
using Business.Batch;
using BusinessClient;
using Entities;
using kernel.Enums;
using Xunit;

namespace Tests
{
	public class TaskTests
	{
		[Fact]
		public void SitemapKeepsGuestResourcesOnly()
		{
			Seed.Reset();
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 5, ThemeId = 1, Url = "/resource/5/guide/", ExtendedProperties = { new ClassExtProp { Key = "guestaccess", Value = "true" } } });
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 6, ThemeId = 1, Url = "/resource/6/prive/" });
			// The home page links to theme 1, to theme 2 (which has no page here) and to a contact
			// form. Theme 1 links to both resources by index and to resource 5's own Url.
			Dictionary<string, string> pages = new Dictionary<string, string>
			{
				["/"] = "<a href=\"/themes/index/1\"></a><a href=\"/themes/index/2\"></a><a href=\"/presentation/contactform/create?type=2\"></a>",
				["/themes/index/1"] = "<a href=\"/resource/index/5\"></a><a href=\"/resource/index/6\"></a><a href=\"/resource/5/guide/\"></a>"
			};
			HttpListener listener = Example.Site.Serve(pages, out string root);
			try
			{
				TaskSiteMapGenerateClient.Execute(new BatchLog(), root);
			}
			finally
			{
				listener.Stop();
			}

			XNamespace ns = "http://www.sitemaps.org/schemas/sitemap/0.9";
			IEnumerable<string> locs = XDocument.Load("sitemap.xml").Descendants(ns + "loc").Select(x => x.Value);
			// Only the root, theme 1 and resource 5's Url are expected. Resource 6 has no
			// guestaccess property, and theme 2, the contact form and the /resource/index links
			// are left out.
			Assert.Equal(new[] { root, root + "/resource/5/guide/", root + "/themes/index/1" }, locs.OrderBy(x => x));
		}

		static void SeedAccounts()
		{
			Seed.Reset();
			// The four tables the task queries are dropped and recreated. Organisation 51 gets
			// parent 50 and organisation 61 gets parent 60, which the organisation filter test
			// relies on.
			BusinessCommon.ExecuteDataSet("DROP TABLE IF EXISTS ProjectMember; DROP TABLE IF EXISTS Member; DROP TABLE IF EXISTS PMemberOrganisation; DROP TABLE IF EXISTS Organisation;"
				+ "CREATE TABLE ProjectMember (pm_id INT, member_id INT, project_id INT, disabled INT, cdate TEXT, ddate TEXT);"
				+ "CREATE TABLE Member (member_id INT, lastconn TEXT); CREATE TABLE PMemberOrganisation (pm_id INT, org_id INT); CREATE TABLE Organisation (org_id INT, parent_org INT);"
				+ "INSERT INTO Organisation VALUES (51, 50), (61, 60);");
		}

		static void Account(int id, int createdDaysAgo, int? connectedDaysAgo = null, int orgId = 0)
		{
			Seed.Member(id, id);
			// Turns a day count into a quoted timestamp that many days in the past, or into the
			// SQL literal NULL; for example, 400 gives a date more than a year ago.
			Func<int?, string> date = days => days == null ? "NULL" : "'" + DateTime.Now.AddDays(-days.Value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
			BusinessCommon.ExecuteDataSet($"INSERT INTO ProjectMember VALUES ({id}, {id}, 1, 0, {date(createdDaysAgo)}, NULL); INSERT INTO Member VALUES ({id}, {date(connectedDaysAgo)});"
				+ (orgId > 0 ? $"INSERT INTO PMemberOrganisation VALUES ({id}, {orgId});" : ""));
		}

		[Fact]
		public void DisablesInactiveAccounts()
		{
			// Account 1 is 400 days old and never connected, account 2 is new, and account 3 is
			// old but connected 10 days ago, so only account 1 is expected to be disabled.
			SeedAccounts();
			Account(1, 400);
			Account(2, 10);
			Account(3, 400, 10);

			TaskDisableInactifAccount.Execute(new BatchLog());

			Assert.Equal(new[] { true, false, false }, PlatformData.ProjectMembers.Select(x => x.IsDisabled));
			Assert.NotNull(BusinessProjectMember.GetExtProp(1, "SYS_DisabledNotActiveDate"));
		}

		[Fact]
		public void OrganisationFilterKeepsOtherAccounts()
		{
			SeedAccounts();
			Account(1, 400, orgId: 51);
			Account(2, 400, orgId: 61);

			// Filtering on organisation 50 reaches account 1 through its child organisation 51,
			// while account 2, under 61, stays enabled.
			TaskDisableInactifAccount.Execute(new BatchLog(), 50);

			Assert.Equal(new[] { true, false }, PlatformData.ProjectMembers.Select(x => x.IsDisabled));
		}

		[Fact]
		public void PushesHubDocumentsToThePortal()
		{
			Seed.Reset();
			PlatformData.Projects.Add(new EntityProject { ProjectId = 3, Kind = ProjectKind.Hub });
			PlatformData.Projects.Add(new EntityProject { ProjectId = 4, Kind = ProjectKind.Portal });
			Seed.Member(30, 1, 3);
			Seed.Member(40, 1, 4);
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 100, ProjectId = 3, Title = "Guide", Modality = new EntityTag { Type = TagType.Document } });
			// Only the Document-modality resource is expected in portal project 4; session
			// resource 101 stays out.
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 101, ProjectId = 3, Title = "Atelier", Modality = new EntityTag { Type = SystemTagType.Session } });

			BatchLog log = TaskPushToPortalDocumentDatabase.Execute(new BatchLog());

			Assert.Equal("Guide", BusinessResource.GetAll(4).Single().Title);
			Assert.Contains("Information: resource 100 pushed to portal", log.Lines);
		}

		[Fact]
		public void WithoutHubOrPortalLogsCritical()
		{
			Seed.Reset();

			BatchLog log = TaskPushToPortalDocumentDatabase.Execute(new BatchLog());

			Assert.Contains("Critical: hub or portal project not found", log.Lines);
		}
	}
}
