/*
 * Checks the status mapper's six entries and its lookups in both directions. The assembly
 * attribute turns off parallel test runs because tests share static data.
 */
using BusinessClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class StatusMapperTests
	{
		[Fact]
		public void MapsOldAndNewStatusNames()
		{
			Assert.Equal(6, EfficyStatusMapper.List().Count);
			Assert.Equal("EMPLOYEE", EfficyStatusMapper.GetByValue("Salarié"));
			Assert.Equal("Bénévole", EfficyStatusMapper.GetByKey("VOLUNTEER"));
		}
	}
}
