/*
 * Builds a sitemap from the root URL. GenerateSiteMap crawls links into the inherited GlobalList,
 * then fixUrls drops or rewrites theme and resource pages based on the guestaccess extended
 * property, and the remaining links are converted and saved. fixUrls walks the list backwards so
 * that RemoveAt does not shift entries it has yet to visit. After that pass it removes excluded
 * URLs and duplicate links, keeping the first of each.
 */
using Business;
using System;
using System.Collections.Generic;
using System.Linq;
namespace BusinessClient
{
    public class SiteMapGeneratorClient : mltctrl.SiteMapGenerator
    {
        public SiteMapGeneratorClient(string rootUrl) : base(rootUrl)
        {
        }

        public void GenerateSiteMap()
        {
            // GlobalList is reset first so that a repeated call starts from an empty crawl, seeded
            // with the root link marked unprocessed.
            GlobalList = new List<HREFLink>();
            GetLinks(new List<HREFLink>() { new HREFLink() { link = RootUrl, Processed = false } });
            mltctrl.Urlset urlset = new mltctrl.Urlset();
            GlobalList.ToList().OrderBy(l=>l.link.Length);
            // This must run before conversion so that removed and rewritten links do not reach the
            // sitemap.
            fixUrls();
            urlset.url = UrlListToSiteMap(GlobalList).ToArray();
            SaveFile(urlset);
        }

        public void fixUrls()
        {
            for (int i = GlobalList.Count - 1; i >= 0; i--)
            {

                HREFLink url = GlobalList[i];
                #region themes/index/id
                // A theme page is kept only if the theme has at least one resource whose
                // guestaccess is "true"; for example, .../themes/index/12 with no such resource is
                // removed.
                if (url.link.ToLower().Contains("/themes/index/"))
                {
                    string[] splitUrl = url.link.Split('/');
                    int themeId;
                    // Only a numeric last segment is handled; other theme links are left
                    // unchanged.
                    if (int.TryParse(splitUrl[splitUrl.Length - 1], out themeId))
                    {
                        var resources = BusinessResource.GetAllByThemeId(themeId);
                        if (resources.Count() ==0 || resources.All(r=> BusinessResource.GetExtProp("guestaccess",r.IdeaId)!="true"))
                        {
                            GlobalList.RemoveAt(i);

                        }
                    }
                }
                #endregion

                #region resource/index/id
                // A resource page not open to guests is removed; otherwise its link becomes
                // RootUrl plus the resource's own Url.
                if (url.link.ToLower().Contains("/resource/index/"))
                {
                    string[] splitUrl = url.link.Split('/');
                    int resourceId;
                    if (int.TryParse(splitUrl[splitUrl.Length - 1], out resourceId))
                    {
                        var resource = BusinessResource.Get(resourceId, true);
                        if (BusinessResource.GetExtProp("guestaccess", resource.IdeaId) != "true")
                        {
                            GlobalList.RemoveAt(i);

                        }
                        else
                        {
                            url.link = RootUrl+resource.Url;
                            GlobalList[i]=url;
                        }
                    }
                }
                #endregion

                #region resource/{resourceId}/{slug}/
                if (url.link.ToLower().Contains("/resource/") 
                    && url.link.Split('/').Length == 6
                    && new System.Text.RegularExpressions.Regex("/resource/\\d+/").IsMatch(url.link)
                    && url.link.EndsWith("/"))
                    {
                    string[] splitUrl = url.link.Split('/');
                    int resourceId;
                    if (int.TryParse(splitUrl[splitUrl.Length - 2], out resourceId))
                    {
                        var resource = BusinessResource.Get(resourceId, true);
                        if (BusinessResource.GetExtProp("guestaccess", resource.IdeaId) != "true")
                        {
                            GlobalList.RemoveAt(i);

                        }
                        else
                        {
                            url.link = RootUrl + resource.Url;
                            GlobalList[i] = url;
                        }
                    }
                }
                #endregion

            }

            // Both sides are compared in lower case, so excluded paths match regardless of the
            // link's casing.
            List<string> excludedUrls = new List<string>() { "/presentation/contactform/create?type=2" };
            GlobalList.RemoveAll(url => excludedUrls.Any(excludedUrl => url.link.ToLower().Contains(excludedUrl)));
            // Rewriting to resource.Url can produce duplicates; grouping by exact link keeps the
            // first occurrence in list order.
            this.GlobalList = GlobalList.GroupBy(x => x.link).Select(t=>t.First()).ToList();
        }

    }
}
