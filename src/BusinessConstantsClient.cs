/*
 * Groups string identifiers used by the client layer into nested classes that are never
 * instantiated. ExtentedProperties holds the names of extended properties kept on project members,
 * resources, contact forms, search settings and organizations. ExternalId holds the external-id
 * values that mark particular modalities, themes, organizations and member statuses. Every member
 * is a compile-time const except Themes.CustomThemes, so callers pass or compare these strings
 * directly.
 */
namespace BusinessClient
{
	public class BusinessConstantsClient
	{
		public class ExtentedProperties
		{
			/// <summary>
			/// Names of the extended properties stored for each project member. Most carry a SYS_
			/// prefix, but StatusVoulunteer and StatusEmploye are bare values, not property names.
			/// </summary>
			public class ProjectMember
			{
				public const string IsPrivateOwner = "SYS_IsPrivateOwner";
				public const string WorkInLocalAuthority = "SYS_WorkInLocalAuthority";
				public const string VolunteerOrEmployee = "SYS_VolunteerOrEmployee";
				public const string Region = "SYS_Region";
				public const string Department = "SYS_Department";
				public const string PostalCode = "SYS_PostalCode";
				public const string City = "SYS_City";
				public const string Registred = "SYS_Registred";
				public const string InteresetPatrimoine = "SYS_InteresetPatrimoine";
				public const string DelegationEmail = "SYS_DelegationEmail";
				public const string StartDateFondation = "SYS_StartDateFondation";
				public const string EndDateFondation = "SYS_EndDateFondation";
				public const string Contract = "SYS_Contract";
				public const string PrincipaleEquipement = "SYS_PrincipaleEquipement";
				public const string ProfessionalExperience = "SYS_ProfessionalExperience";
				public const string FondationJob = "SYS_FondationJob";
				public const string Phone = "SYS_Phone";
				public const string MobilePhone = "SYS_MobilePhone";
				public const string Thematic = "SYS_Thematic";
				public const string SecondaryThematic = "SYS_SECONDARY_Thematic";
				public const string Status = "SYS_Status";
				public const string StatusVoulunteer = "VOLUNTEER";
				public const string StatusEmploye = "EMPLOYE";
				public const string HideDasboardPopup = "SYS_HideDashboardPopup";
				public const string MissionArea = "SYS_MissionArea";
				public const string SecondaryMissionArea = "SYS_SecondaryMissionArea";
				public const string FdpSkills = "SYS_FdpSkills";
				public const string FdpSkillsEp = "SYS_FdpSkillsEp";
				public const string SecondaryFdpSkills = "SYS_SecondaryFdpSkills";
				public const string CareerArea = "SYS_CareerArea";
				/// <summary>
				/// BusinessProjectMemberClient.IsDisabledByEfficy reads this property. It counts as
				/// set only when the value is exactly "true" and the member is also flagged
				/// IsDisabled.
				/// </summary>
				public const string DisabledByEfficy = "SYS_DisabledByEfficy";
				public const string DisabledByEfficyFusion = "SYS_DisabledByEfficyFusion";
				public const string EfficyFusionTo = "SYS_EfficyFusionTo";
				public const string EfficyFusionList = "SYS_EfficyFusionList";
				public const string UserType = "SYS_USER_BRANCHE";
				public const string SecondaryFonction = "SYS_SECONDARY_JOB";
			}
			/// <summary>
			/// Names of the extended properties stored on a resource, looked up by the resource's
			/// IdeaId.
			/// </summary>
			public class Resource
			{
				public const string Accessible = "SYS_ACCESSIBLE";
				public const string OffredByThirdParty = "SYS_OFFREDBYTHIRDPARTY";
				public const string ShareOnSocialNetwork = "SYS_ShareOnSocialNetwork";
				public const string Branche = "SYS_BRANCHE";
				public const string VisibleToIndividuals = "SYS_VISIBLE_INDIVIDUALS";
				public const string VisibleToCommunities = "SYS_VISIBLE_COMMUNITIES";
				public const string FreeDescription = "SYS_FREE_DESCRIPTION";
				/// <summary>
				/// BusinessEventClient.SaveProjectMemberRegistration skips the
				/// accepted-registration email when this property on the event's resource equals
				/// "true". Emails for pending, cancelled and refused registrations are sent
				/// regardless.
				/// </summary>
				public const string DisableRegistationEmail = "SYS_DoNotSendRegistrationEmail";
			}
			public class ContactForm
			{
				public const string Demand = "SYS_DEMAND";
			}
			/// <summary>
			/// Search-setting property names. Each of the first four keys has a matching _GUEST key
			/// further down, and WelcomeTextGuest has no non-guest counterpart.
			/// </summary>
			public class Search
			{
				public const string SearchQueries = "SYS_SEARCH_QUERIES";
				public const string SearchModalities = "SYS_SEARCH_MODALITIES";
				public const string SearchTags = "SYS_SEARCH_TAGS";
				public const string CoverImage = "SYS_COVER_IMAGE";
				public const string SearchQueriesGuest = "SYS_SEARCH_QUERIES_GUEST";
				public const string SearchModalitiesGuest = "SYS_SEARCH_MODALITIES_GUEST";
				public const string SearchTagsGuest = "SYS_SEARCH_TAGS_GUEST";
				public const string CoverImageGuest = "SYS_COVER_IMAGE_GUEST";
				public const string WelcomeTextGuest = "SYS_WELCOME_TEXT_GUEST";
			}

			public class Organization
			{
				public const string FA_AD_ID = "FA_AD_Id_List";
			}
		}

		/// <summary>
		/// Unlike the property names above, these strings are stored as external-id values and are
		/// compared against an entity's external id.
		/// </summary>
		public class ExternalId
		{
			public class Modality
			{
				public const string Decryption = "SYS_Decryption";
				public const string ExperienceSharing = "SYS_ExperienceSharing";
				public const string Article = "SYS_ARTICLE";
				public const string ThematicFile = "ETIPI_ThematicFile";
			}

			public class Themes
			{
				public const string Culture = "SYS_CULTURE";
				public const string Acteurs = "SYS_ACTEURS";
				public const string Projet = "SYS_PROJET";
				public const string Techniques = "SYS_TECHNIQUES";
				public const string Aides = "SYS_AIDES";
				public const string Communication = "SYS_COMMUNICATION";
				public const string Valorisation = "SYS_VALORISATION";

				/// <summary>
				/// Public, non-readonly static list of the seven theme ids above, in declaration
				/// order. It is one shared instance, so adding to it or reassigning it changes what
				/// every caller sees.
				/// </summary>
				public static System.Collections.Generic.List<string> CustomThemes = new System.Collections.Generic.List<string>
				{
					Culture,
					Acteurs,
					Projet,
					Techniques,
					Aides,
					Communication,
					Valorisation
				};
			}

			/// <summary>
			/// Organization external-id values. SIEGE is the only one without the ETIPI_ prefix.
			/// </summary>
			public class Organization
			{
				public const string External = "ETIPI_EXTERNAL";
				public const string ExternalCollectivite = "ETIPI_COLLECTIVITE";
				public const string ExternalParticuliers = "ETIPI_PARTICULIERS";
				public const string SIEGE = "SIEGE";
				public const string FONDATION = "ETIPI_FONDATION";
			}

			/// <summary>
			/// Uppercase status codes without a prefix. Volunteer equals
			/// ExtentedProperties.ProjectMember.StatusVoulunteer, but Employee and StatusEmploye
			/// are different strings, so the two constants can't be swapped.
			/// </summary>
			public class Status
			{
				public const string Employee = "EMPLOYEE";
				public const string Volunteer = "VOLUNTEER";
				public const string SkillsSponsorship = "SKILLSSPONSORSHIP";
				public const string Intern = "INTERN";
				public const string CivicService = "CIVICSERVICE";
				public const string Alternating = "ALTERNATING";
			}
		}
	}
}
