// Stand-in for the portal platform's control library (namespace mltctrl): utilities and the sitemap crawler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace mltctrl
{
	public class Utils
	{
		public static string GetSalt(int size)
		{
			byte[] bytes = new byte[size];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(bytes);
			return Convert.ToBase64String(bytes);
		}

		// Appends the text; a '\' in the path is taken as the directory separator, kept under the working directory.
		public static void WriteFile(string path, string text)
		{
			path = path.Replace('\\', '/').TrimStart('/');
			string directory = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
				Directory.CreateDirectory(directory);
			File.AppendAllText(path, text);
		}
	}

	public class Url
	{
		public string loc { get; set; }
	}

	[XmlRoot("urlset", Namespace = "http://www.sitemaps.org/schemas/sitemap/0.9")]
	public class Urlset
	{
		[XmlElement("url")]
		public Url[] url { get; set; }
	}

	public class SiteMapGenerator
	{
		public class HREFLink
		{
			public string link { get; set; }
			public bool Processed { get; set; }
		}

		public string RootUrl { get; set; }
		public List<HREFLink> GlobalList { get; set; } = new List<HREFLink>();

		public SiteMapGenerator(string rootUrl)
		{
			RootUrl = rootUrl;
		}

		// Fetches each unprocessed page and goes on with the new links under RootUrl that it holds.
		public void GetLinks(List<HREFLink> links)
		{
			List<HREFLink> found = new List<HREFLink>();
			foreach (HREFLink page in links.Where(x => !x.Processed))
			{
				page.Processed = true;
				if (!GlobalList.Any(x => x.link == page.link))
					GlobalList.Add(page);
				string html;
				try
				{
					using (WebClient client = new WebClient())
						html = client.DownloadString(page.link);
				}
				catch (WebException)
				{
					continue;
				}
				foreach (Match match in Regex.Matches(html, "href=\"([^\"#]+)\""))
				{
					string link = new Uri(new Uri(page.link), WebUtility.HtmlDecode(match.Groups[1].Value)).AbsoluteUri;
					if (link.StartsWith(RootUrl) && !GlobalList.Any(x => x.link == link))
					{
						HREFLink next = new HREFLink { link = link };
						GlobalList.Add(next);
						found.Add(next);
					}
				}
			}
			if (found.Any())
				GetLinks(found);
		}

		public List<Url> UrlListToSiteMap(List<HREFLink> list)
		{
			return list.Select(x => new Url { loc = x.link }).ToList();
		}

		public void SaveFile(Urlset urlset)
		{
			using (StreamWriter writer = new StreamWriter("sitemap.xml"))
				new XmlSerializer(typeof(Urlset)).Serialize(writer, urlset);
		}
	}
}
