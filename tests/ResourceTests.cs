/*
 * Tests that saving a resource, or sending it to the portal, sets its two visibility extended
 * properties from its SYS_BRANCHE property. Each test resets the shared data and seeds resource
 * 100 in project 1 before it calls the post-process.
 */
using Business;
using BusinessClient;
using Entities;
using Services;
using Xunit;

namespace Tests
{
	public class ResourceTests
	{
		/// <summary>
		/// With no branch, both flags are "true". "particulier" keeps only individuals visible, and
		/// "collectivité" keeps only communities visible.
		/// </summary>
		[Theory]
		[InlineData(null, "true", "true")]
		[InlineData("particulier", "true", "false")]
		[InlineData("collectivité", "false", "true")]
		public void SaveSetsVisibilityFromTheBranch(string branch, string individuals, string communities)
		{
			Seed.Reset();
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 100, ProjectId = 1 });
			ServicesIdea.SetExtProp("SYS_BRANCHE", branch, 100);

			BusinessResource_PostProcess.Save<object>(BusinessResource.Get(100));

			Assert.Equal(individuals, ServicesIdea.GetExtProp("SYS_VISIBLE_INDIVIDUALS", 100));
			Assert.Equal(communities, ServicesIdea.GetExtProp("SYS_VISIBLE_COMMUNITIES", 100));
		}

		[Fact]
		public void SendToPortalSavesTheResourceOrFails()
		{
			Seed.Reset();
			PlatformData.Resources.Add(new EntityIdea { IdeaId = 100, ProjectId = 1 });
			ServicesIdea.SetExtProp("SYS_BRANCHE", "particulier", 100);

			Assert.Equal(1, BusinessResource_PostProcess.SendToPortal<object>(100));
			Assert.Equal("false", ServicesIdea.GetExtProp("SYS_VISIBLE_COMMUNITIES", 100));
			// Id 404 was never seeded, so the expected 0 checks the failure result.
			Assert.Equal(0, BusinessResource_PostProcess.SendToPortal<object>(404));
		}
	}
}
