/*
 * Derives two visibility flags for a resource from its SYS_BRANCHE extended property, and lets a
 * resource be saved again by id so that the flags are recomputed.
 */
using Business;
using Entities;
using Services;

namespace BusinessClient
{
    public class BusinessResource_PostProcess
    {
        /// <summary>
        /// Save resource
        /// </summary>
        /// <typeparam name="T">Area.Controller</typeparam>
        /// <param name="resource">Entity resource</param>
        public static EntityIdea Save<T>(EntityIdea resource)
        {
            // A missing or empty branch makes the resource visible to both groups. "particulier"
            // makes it visible to individuals only and "collectivité" to communities only. Any
            // other value, such as "les deux", leaves both flags unchanged.
            string branches = ServicesIdea.GetExtProp("SYS_BRANCHE", resource.IdeaId);

            if (string.IsNullOrEmpty(branches))
            {
                ServicesIdea.SetExtProp("SYS_VISIBLE_INDIVIDUALS", "true", resource.IdeaId);
                ServicesIdea.SetExtProp("SYS_VISIBLE_COMMUNITIES", "true", resource.IdeaId);
            }
            else
            {
                if (branches == "particulier")
                {
                    ServicesIdea.SetExtProp("SYS_VISIBLE_INDIVIDUALS", "true", resource.IdeaId);
                    ServicesIdea.SetExtProp("SYS_VISIBLE_COMMUNITIES", "false", resource.IdeaId);
                }
                if (branches == "collectivité")
                {
                    ServicesIdea.SetExtProp("SYS_VISIBLE_INDIVIDUALS", "false", resource.IdeaId);
                    ServicesIdea.SetExtProp("SYS_VISIBLE_COMMUNITIES", "true", resource.IdeaId);
                }
            }
            return resource;
        }

        /// <summary>
        /// Send Idea To Portal
        /// </summary>
        /// <typeparam name="T">Area.Controller</typeparam>
        /// <param name="IdeaId">IdeaId</param>

        public static int SendToPortal<T>(int IdeaId)
        {
            try
            {
                // Reloads the resource and applies Save again. Any exception, including a failed
                // load, returns 0 instead of 1.
                BusinessResource_PostProcess.Save<T>(BusinessResource.Get(IdeaId,true));

                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
    }
}
