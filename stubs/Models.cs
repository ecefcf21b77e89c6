// Stand-in for the portal platform's view models (namespaces Models.Areas.*) and the SAML library's Assertion (ComponentPro.Saml2).
namespace Models.Areas.Shared
{
	public class VMDropDownList
	{
		public string Value { get; set; }
	}

	public class VMCheckBox
	{
		public bool Value { get; set; }
	}

	public class VMFineUploader
	{
	}
}

namespace Models.Areas.Presentation
{
	public class VMDashboard
	{
	}
}

namespace Models.Areas.Presentation.EditorFor
{
	using Models.Areas.Shared;

	public class EditorForContactForm
	{
		public VMDropDownList Message { get; set; }
		public VMDropDownList Gender { get; set; }
		public VMDropDownList FirstName { get; set; }
		public VMDropDownList LastName { get; set; }
		public VMDropDownList Email { get; set; }
		public int? ProjectId { get; set; }
	}

	public class EditorForRegister
	{
		public VMCheckBox PrivateOwner { get; set; }
		public VMCheckBox WorkInLocalAuthority { get; set; }
		public VMCheckBox VolunteerOrEmployee { get; set; }
		public VMDropDownList PostalCode { get; set; }
		public VMDropDownList City { get; set; }
		public VMDropDownList Delegation { get; set; }
		public VMDropDownList Job { get; set; }
		public int ProjectId { get; set; }
	}
}

namespace ComponentPro.Saml2
{
	public class Assertion
	{
	}
}
