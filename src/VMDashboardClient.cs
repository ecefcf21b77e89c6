/*
 * Dashboard view model that adds search tags, modalities and queries. Each list starts empty
 * rather than null.
 */
using System;
using System.Collections.Generic;

namespace BusinessClient
{
	public class VMDashboardClient : Models.Areas.Presentation.VMDashboard
	{
		public List<Tuple<int, string>> SearchTags = new List<Tuple<int, string>>();
		public List<Tuple<int, string>> SearchModalities = new List<Tuple<int, string>>();
		public List<string> SearchQueries = new List<string>();
	}
}
