// Stand-in for the Efficy CRM client (SeedworkInfrastructure.Efficy): the CRM's contacts are kept in memory, no network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SeedworkInfrastructure.Efficy.Objects;

namespace SeedworkInfrastructure.Efficy
{
	public class ApiEfficy
	{
		public static List<User> Contacts = new List<User>();

		public ApiEfficy(string url, string key)
		{
		}

		static Task<List<Users>> Answer(IEnumerable<User> matches)
		{
			Users users = new Users { Query = new List<UsersQuery> { new UsersQuery { Result = new UsersResult { User = matches.ToList() } } } };
			return Task.FromResult(new List<Users> { users });
		}

		public Task<List<Users>> GetUserByEmailAndFirstNameAndLastName(string email, string firstName, string lastName)
		{
			return Answer(Contacts.Where(x => x.new_code_contact == 0 && x.EMAIL1 == email && x.FIRSTNAME == firstName && x.NAME == lastName));
		}

		public Task<List<Users>> GetUserById(int key)
		{
			return Answer(Contacts.Where(x => x.new_code_contact == 0 && x.K_CONTACT == key.ToString()));
		}

		public Task<List<Users>> GestUserFusion(int key)
		{
			return Answer(Contacts.Where(x => x.new_code_contact != 0 && x.K_CONTACT == key.ToString()));
		}

		public Task<List<Response>> UpdateAccount(Request request)
		{
			User contact = Contacts.FirstOrDefault(x => x.K_CONTACT == request.userKey.ToString());
			if (contact != null)
			{
				if (request.UserData?.linkedin != null)
					contact.LINKEDIN = request.UserData.linkedin;
				if (request.ExtProps?.accountLink != null)
					contact.F_ACCOUNT_LINK = request.ExtProps.accountLink;
				if (int.TryParse(request.ExtProps?.status, out int status))
					contact.F_MK_STATUS = status;
			}
			return Task.FromResult(new List<Response> { new Response { key = request.userKey, error = contact == null } });
		}

		public Task<List<Response>> CreateAccount(Request request)
		{
			int key = Contacts.Select(x => int.Parse(x.K_CONTACT)).DefaultIfEmpty(0).Max() + 1;
			int.TryParse(request.ExtProps?.status, out int status);
			Contacts.Add(new User
			{
				K_CONTACT = key.ToString(),
				FIRSTNAME = request.UserData?.firstName,
				NAME = request.UserData?.lastName,
				EMAIL1 = request.UserData?.email,
				F_CIVILITY = request.UserData?.gender,
				LINKEDIN = request.UserData?.linkedin,
				F_ACCOUNT_LINK = request.ExtProps?.accountLink,
				F_MK_STATUS = status
			});
			return Task.FromResult(new List<Response> { new Response { key = key, error = false } });
		}

		public void Logout()
		{
		}
	}
}

namespace SeedworkInfrastructure.Efficy.Objects
{
	public class User
	{
		public string K_CONTACT { get; set; }
		public string EMAIL1 { get; set; }
		public string FIRSTNAME { get; set; }
		public string NAME { get; set; }
		public string LINKEDIN { get; set; }
		public string F_CIVILITY { get; set; }
		public string PHONE2 { get; set; }
		public string F_VC_PHONE { get; set; }
		public int? F_MK_STATUS { get; set; }
		public int new_code_contact { get; set; }
		public string F_ACCOUNT_LINK { get; set; }
		public string R_F_EP_STATUS { get; set; }
		public string R_F_EP_JOBTITLE { get; set; }
		public string R_F_EP_DELEGATION_ATT { get; set; }
		public string F_EP_SKILL { get; set; }
		public DateTime? F_EP_D_START { get; set; }
		public DateTime? F_EP_D_END { get; set; }
		public string R_F_VP_FDP_MISSION { get; set; }
		public string R_F_VP_FDP_SECONDARY_MISSION { get; set; }
		public string F_VP_FDP_AREA { get; set; }
		public string F_VP_FDP_SECONDARY_AREA { get; set; }
		public string F_VP_FDP_SKILLS { get; set; }
		public string F_VP_FDP_SECONDARY_SKILLS { get; set; }
		public string R_F_VP_THEME { get; set; }
		public string R_F_VP_SECONDARY_THEME { get; set; }
		public string R_F_VP_CAREER_AREA { get; set; }
		public string F_VP_CAREER_PROF { get; set; }
		public string R_F_VP_DELEGATION_ATT { get; set; }
		public DateTime? F_VC_D_START { get; set; }
		public DateTime? F_VC_D_END { get; set; }
	}

	public class Users
	{
		public List<UsersQuery> Query { get; set; }
	}

	public class UsersQuery
	{
		public UsersResult Result { get; set; }
	}

	public class UsersResult
	{
		public List<User> User { get; set; }
	}

	public class Request
	{
		public int userKey { get; set; }
		public UserData UserData { get; set; }
		public ExtProps ExtProps { get; set; }
	}

	public class UserData
	{
		public string firstName { get; set; }
		public string lastName { get; set; }
		public string email { get; set; }
		public string gender { get; set; }
		public string linkedin { get; set; }
	}

	public class ExtProps
	{
		public string accountLink { get; set; }
		public string status { get; set; }
	}

	public class Response
	{
		public int key { get; set; }
		public bool error { get; set; }
	}
}
