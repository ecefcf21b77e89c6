/*
 * Supplies tag data for the current request context: the custom theme category tree, whose source
 * depends on whether a member, culture and project are set, and a tag id looked up by external id
 * in the current project.
 */
using Business;
using Entities;
using System.Collections.Generic;
using System.Linq;

namespace BusinessClient
{
    public class BusinessTagClient
    {

        public static IEnumerable<EntityTag> GetCustomThemesWithContents(string extProp="", string extPropValue = "")
        {
            List<EntityTag> customThemes = new List<EntityTag>();
            // If any context value is missing, or the member's MemberId is 0, the project-wide
            // tree from BusinessProject is used; otherwise the tree comes from the current project
            // member and culture.
            if (BusinessCommon.CurrentMember == null
                || BusinessCommon.CurrentMember?.MemberId == 0
                || BusinessCommon.CurrentCulture == null
                || BusinessCommon.CurrentProject == null
                )
            {
                customThemes = BusinessProject.GetCategoryTree(0, 0, 1, extProp, extPropValue).ToList();
            }
            else
            {
                customThemes = BusinessProjectMember.GetUsedCategoryTree(0, BusinessCommon.CurrentCulture, BusinessCommon.CurrentPMember.PMemberId, extProp, extPropValue);

            }
            return customThemes;
        }

        public static int GetTagId(string externalId)
        {
            // Returns 0 when no tag matches the external id.
            return BusinessTag.GetByExtId(BusinessCommon.CurrentProjectId, externalId, "")?.TagId ?? 0;
        }
    }
}
