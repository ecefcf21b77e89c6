/*
 * Rebuilds a project member's group-driven organization memberships from a list of external group
 * ids. It first removes the member from every organization that carries an FA_AD_Id_List property
 * or is the waiting organization. It then adds the member to one organization per matching id, or
 * to the waiting organization when the list is empty.
 */
using Entities;
using System.Collections.Generic;
using System.Linq;
using Business;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Saml2;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace BusinessClient
{
    public static class SSO
    {
        public static void UpdateAccount(EntityPMember projectMember, List<string> groupIds)
        {
            EntityOrganization waitingOrg = BusinessOrganization.GetByExtId("ETIPI_WAITINGORGANIZATION", projectMember.ProjectId, "");
            foreach (EntityOrganization org in projectMember.Organizations)
            {
                // Only mapped organizations and the waiting organization are cleared, so
                // memberships in other organizations stay unchanged.
                if (!string.IsNullOrEmpty(BusinessOrganization.GetExtProp("FA_AD_Id_List", org.OrganizationId)) || org.ExtId == "ETIPI_WAITINGORGANIZATION")
                    BusinessOrganization.RemoveProjectMember(org.OrganizationId, projectMember.PMemberId, false);
            }
            if (groupIds.Any())
            {
                foreach (string adId in groupIds)
                {
                    // Only the first organization whose list matches the id is used; ids with no
                    // match add nothing.
                    EntityOrganization org = BusinessOrganization.GetOrganizationsByExtProp("FA_AD_Id_List", adId, true).FirstOrDefault();
                    if (org != null)
                        BusinessOrganization.AddProjectMember(projectMember.PMemberId, org.OrganizationId, false);
                }
            }
            else
                BusinessOrganization.AddProjectMember(projectMember.PMemberId, waitingOrg.OrganizationId, false);
        }
    }
}
