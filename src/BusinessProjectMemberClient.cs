/*
 * Answers questions about the signed-in project member. Both methods return false when there is no
 * current member or its id isn't positive.
 */
using Business;
using kernel;
using kernel.Enums;
using System.Linq;

namespace BusinessClient
{
  public class BusinessProjectMemberClient
  {
    public static bool IsInOrganization(string externalId)
    {
      // ExtId is compared with exact, case-sensitive string equality.
      return BusinessCommon.CurrentPMember?.PMemberId > 0 && BusinessCommon.CurrentPMember.Organizations.Any(x => x.ExtId == externalId);
    }

    public static bool IsDisabledByEfficy()
    {
      // Reads the member without the cache and also requires the property to be exactly "true".
      return BusinessCommon.CurrentPMember?.PMemberId > 0 && BusinessProjectMember.GetWithoutCache(BusinessCommon.CurrentPMember.PMemberId).IsDisabled
             && BusinessProjectMember.GetExtProp(BusinessCommon.CurrentPMember.PMemberId, BusinessConstantsClient.ExtentedProperties.ProjectMember.DisabledByEfficy) == "true";
    }
  }
}
