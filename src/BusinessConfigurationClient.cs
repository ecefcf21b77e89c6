/*
 * Exposes client-level settings as static read-only properties. Each getter calls
 * CfgVar.GetSettingValue_string on every read, passing the setting name and a default value.
 */
using kernel;

namespace BusinessClient
{
	public class BusinessConfigurationClient : Business.BusinessConfiguration
	{
		public static string ADMIN_CONTACT_FORM_EMAIL { get { return CfgVar.GetSettingValue_string("ADMIN_CONTACT_FORM_EMAIL", "contact@portal.example"); } }
		public static string ADMIN_CONTACT_FORM_EMAIL_TEMPLATE { get { return CfgVar.GetSettingValue_string("ADMIN_CONTACT_FORM_EMAIL_TEMPLATE", "ADMIN_CONTACT_FORM_EMAIL.xml"); } }
		/// <summary>
		/// BusinessContactFormClient.Send puts this delimiter between the contact-form field values
		/// and also passes it to the email as DefaultSplit.
		/// </summary>
		public static string DefaultSplitMailContactForm { get { return CfgVar.GetSettingValue_string("DefaultSplitMailContactForm", "#_#_#_#"); } }
		public static string EfficyApiUrl { get { return CfgVar.GetSettingValue_string("EfficyApiUrl", "https://crm.example/crm/json"); } }
		public static string EfficyApiKey { get { return CfgVar.GetSettingValue_string("EfficyApiKey", "YOUR_EFFICY_API_KEY"); } }
	}
}
