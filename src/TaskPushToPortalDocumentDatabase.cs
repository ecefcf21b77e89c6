/*
 * Batch task that sends every document-type resource of the hub project to the first portal
 * project. It stops with a critical log entry when the hub, the portal or either root project
 * member is missing. Each resource is sent with the portal's root member; a null result from
 * SendToPortal is logged as an error and the loop moves on to the next resource.
 */
using Business;
using Business.Batch;
using Business.Helpers;
using Entities;
using kernel.Enums;
using System;
using System.Linq;

namespace BusinessClient
{
    public static class TaskPushToPortalDocumentDatabase
    {
        public static Business.Batch.BatchLog Execute(Business.Batch.BatchLog log)
        {
            log.AddSubRepositoryLog($"TaskPushToPortalDocumentDatabase");
            EntityProject hub = BusinessProject.GetHub();
            EntityProject portal = BusinessProject.GetPortals().FirstOrDefault();
            if (hub == null || portal == null)
            {
                log.Append("hub or portal project not found", LogLevel.Critical);
                return log;
            }
            EntityPMember hubRootMember = BusinessProjectMember.Get(hub.ProjectId, 1);
            EntityPMember portalRootMember = BusinessProjectMember.Get(portal.ProjectId, 1);
            if (hubRootMember == null || portalRootMember == null)
            {
                log.Append("hub or portal root project member not found", LogLevel.Critical);
                return log;
            }
            // Resources whose Modality is null fail the type check and are skipped.
            foreach (EntityIdea resource in BusinessResource.GetAll(hub.ProjectId).Where(x => x.Modality?.Type == TagType.Document))
            {
                if (BusinessResource.SendToPortal(resource.IdeaId, portal.ProjectId, portalRootMember, true) != null)
                {
                    log.Append($"resource {resource.IdeaId} pushed to portal", LogLevel.Information);
                }
                else
                {
                    log.Append($"error on resource {resource.IdeaId} pushed to portal", LogLevel.Error);
                }
            }
            return log;
        }

    }
}
