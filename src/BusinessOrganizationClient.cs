/*
 * Finds an organization by external id within a project, then returns it together with its
 * children, using the current culture. An unknown external id yields an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Business;
using Entities;

namespace BusinessClient
{

  public class BusinessOrganizationClient
  {
    public static IEnumerable<EntityOrganization> GetOrganizationAndChildrensByExternalId(string externalId, int projectId)
    {
      var entities = new List<EntityOrganization>();
      var organizationSiege = BusinessOrganization.GetByExtId(externalId, projectId, BusinessCommon.CurrentCulture);
      if (organizationSiege != null)
      {
        entities = BusinessOrganization.GetChildren(organizationSiege.OrganizationId, BusinessCommon.CurrentCulture);
        // The parent is appended only if GetChildren didn't already return it, so it never appears
        // twice.
        if (!entities.Any(x => x.OrganizationId == organizationSiege.OrganizationId))
        {
          entities.Add(organizationSiege);
        }
      }

      return entities;
    }

  }
}
