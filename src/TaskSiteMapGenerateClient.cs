/*
 * Runs sitemap generation for a domain as a batch step, under its own sub-log, and records any
 * exception in the log instead of rethrowing it.
 */
using Business;
using Business.Batch;
using System;

namespace BusinessClient
{
	public static class TaskSiteMapGenerateClient
	{
		public static BatchLog Execute(BatchLog log, string domainName)
		{
			// Initialization
			log.AddSubRepositoryLog("TaskSiteMapGenerate");

			try
			{
				SiteMapGeneratorClient siteMapGenerator = new SiteMapGeneratorClient(domainName);

				// Generate Sitemap
				siteMapGenerator.GenerateSiteMap();
			}
			catch (Exception exception)
			{
                log.Catch(exception);
            }

			return log;
		}
	}
}
