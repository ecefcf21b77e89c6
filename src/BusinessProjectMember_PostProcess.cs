/*
 * Post-processing hooks for a client project's members. Registration stores form answers as
 * extended properties, derives a branch, adds a job list value and joins organizations, then
 * leaves the account disabled. The other hooks sync a member with a remote CRM through ApiEfficy,
 * and each is guarded by FeaturesManager.ThirdPartyServices.IsEfficyEnabled, giving a neutral
 * result when that flag is off. UpdateEfficyMember links a local member to a remote contact, or
 * relinks it, follows merged contacts and disables local accounts that were superseded. ApiEfficy
 * calls block on .Result, and Logout is also called from the catch blocks.
 */
using Business;
using ComponentPro.Saml2;
using kernel;
using kernel.Enums;
using Models.Areas.Presentation.EditorFor;
using SeedworkInfrastructure.Efficy;
using SeedworkInfrastructure.Efficy.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using ClassExtProp = Entities.ClassExtProp;
using EntityConsumer = Entities.EntityConsumer;
using EntityMember = Entities.EntityMember;
using EntityPMember = Entities.EntityPMember;
using EntityProject = Entities.EntityProject;

namespace BusinessClient
{
    public static class BusinessProjectMember_PostProcess
    {
        /// <summary>
        /// Runs the property, mail and organization steps only when PMemberId is positive. Any
        /// exception there is logged and swallowed, so the account is still disabled and the same
        /// entity is returned.
        /// </summary>
        public static EntityPMember Register<T>(EntityPMember projectMember, EditorForRegister model)
        {
            if (projectMember.PMemberId > 0)
            {
                try
                {
                    // Each answer is stored as a string extended property. A missing form field
                    // passes null as the value.
                    BusinessProjectMember.SetExtProp("SYS_IsPrivateOwner", model.PrivateOwner?.Value.ToString(), projectMember.PMemberId);
                    BusinessProjectMember.SetExtProp("SYS_WorkInLocalAuthority", model.WorkInLocalAuthority?.Value.ToString(), projectMember.PMemberId);
                    BusinessProjectMember.SetExtProp("SYS_VolunteerOrEmployee", model.VolunteerOrEmployee?.Value.ToString(), projectMember.PMemberId);
                    BusinessProjectMember.SetExtProp("SYS_PostalCode", model.PostalCode?.Value?.ToString(), projectMember.PMemberId);
                    BusinessProjectMember.SetExtProp("SYS_City", model.City?.Value?.ToString(), projectMember.PMemberId);
                    // Set on every registration that reaches this point, whatever the answers
                    // were.
                    BusinessProjectMember.SetExtProp("SYS_Registred", "true", projectMember.PMemberId);

                    // Send mail for account validation
                    if (!Business.Features.Codes.Emails.EmailSendValidationByDigit)
                    {
                        BusinessEmail.SendActivationForProjectMember(projectMember.PMemberId, BusinessCommon.CurrentCulture, null, null);
                    }

                    // Update branch
                    bool.TryParse(model.PrivateOwner?.Value.ToString(), out bool privateOwner);
                    bool.TryParse(model.WorkInLocalAuthority?.Value.ToString(), out bool workInLocalAuthority);

                    // If both answers are true the value is "les deux", and if one is true it gets
                    // its own value. If neither is true no branch property is set.
                    // PostActivateAccountBusinessLogic reads this property back later.
                    if (privateOwner && workInLocalAuthority)
                    {
                        BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", "les deux", projectMember.PMemberId);
                    }
                    else if (privateOwner)
                    {
                        BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", "particulier", projectMember.PMemberId);
                    }
                    else if (workInLocalAuthority)
                    {
                        BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", "collectivité", projectMember.PMemberId);
                    }

                    // Add New Job Value
                    AddJobValue(model);

                    // Add to organizations
                    AddToOrganizations(model, projectMember);
                }
                catch (Exception exception)
                {
                    // Failures are only logged, so a partly registered member can remain, and the
                    // disable step below still runs.
                    BusinessElmah.Log(exception);
                }
            }

            // Disable accout
            BusinessProjectMember.DisableOrEnable(true, projectMember.PMemberId);

            return projectMember;
        }

        /// <summary>
        /// Adds the member to up to three organizations, one for each true answer, with false as
        /// the last AddProjectMember argument. The delegation comes from the id picked in the form.
        /// The other two organizations are looked up by fixed external ids inside model.ProjectId.
        /// Any lookup that returns null is skipped without error.
        /// </summary>
        static void AddToOrganizations(EditorForRegister model, EntityPMember projectMember)
        {
            // VolunteerOrEmployee map DelegationOrganiation
            bool.TryParse(model.VolunteerOrEmployee?.Value.ToString(), out bool volunteerOrEmployee);

            if (volunteerOrEmployee)
            {
                // An absent or non-numeric delegation id parses to 0 before the lookup.
                int.TryParse(model.Delegation?.Value?.ToString(), out int organizationDelegationId);
                Entities.EntityOrganization delegationOrganization = BusinessOrganization.Get(organizationDelegationId);

                if (delegationOrganization != null)
                {
                    BusinessOrganization.AddProjectMember(projectMember.PMemberId, delegationOrganization.OrganizationId, false);
                }
            }

            // WorkInLocalAuthority map organization "JALTAREL_Collectivité"
            bool.TryParse(model.WorkInLocalAuthority?.Value.ToString(), out bool workInLocalAuthority);

            if (workInLocalAuthority)
            {
                Entities.EntityOrganization organizationLocalAuthority = BusinessOrganization.GetByExtId("JALTAREL_COLLECTIVITE", model.ProjectId);

                if (organizationLocalAuthority != null)
                {
                    BusinessOrganization.AddProjectMember(projectMember.PMemberId, organizationLocalAuthority.OrganizationId, false);
                }
            }

            // PrivateOwner map organization "JALTAREL_Particuliers"
            bool.TryParse(model.PrivateOwner?.Value.ToString(), out bool privateOwner);

            if (privateOwner)
            {
                Entities.EntityOrganization organizationPrivateOwner = BusinessOrganization.GetByExtId("JALTAREL_PARTICULIERS", model.ProjectId);

                if (organizationPrivateOwner != null)
                {
                    BusinessOrganization.AddProjectMember(projectMember.PMemberId, organizationPrivateOwner.OrganizationId, false);
                }
            }
        }

        /// <summary>
        /// Adds the free-text job answer to the project's SYS_JOB value list when no existing value
        /// equals it exactly, using case-sensitive string equality. A current-culture translation
        /// is added only when AddValue returns a positive id. Nothing happens for an empty answer
        /// or when the project has no SYS_JOB definition.
        /// </summary>
        public static void AddJobValue(EditorForRegister model)
        {
            if (!string.IsNullOrEmpty(model.Job?.Value))
            {
                Entities.EntityExtPropDef extPropDef = BusinessExtPropDef.GetByKey(model.ProjectId, "SYS_JOB");

                if (extPropDef != null)
                {
                    bool job = BusinessExtPropDefValue.GetValues(extPropDef.ExtPropDefId, true).Any(x => x.Value == model.Job?.Value);

                    if (!job)
                    {
                        int valueId = BusinessExtPropDefValue.AddValue(extPropDef.ExtPropDefId, model.Job?.Value);

                        if (valueId > 0)
                        {
                            BusinessExtPropDefValue.AddTranslation(BusinessCommon.CurrentCulture, model.Job?.Value, valueId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the name, email, a gender code and a branch code to the CRM and returns 1. It
        /// returns -1 when the integration is off or no member is found for the id.
        /// </summary>
        public static int PostActivateAccountBusinessLogic<T>(int projectMemberId)
        {
            if (FeaturesManager.ThirdPartyServices.IsEfficyEnabled == true)
            {
                EntityPMember projectMember = BusinessProjectMember.Get(projectMemberId);

                if (projectMember != null)
                {
                    string gender = BusinessProjectMember.GetExtProp(projectMemberId, "SYS_Gender");
                    // An empty gender gives an empty code, "Monsieur" gives "1" and any other text
                    // gives "2".
                    string genderValue = string.IsNullOrEmpty(gender) ? string.Empty : gender == "Monsieur" ? "1" : "2";

                    string branch = BusinessProjectMember.GetExtProp(projectMemberId, "SYS_USER_BRANCHE");
                    // Only exact matches count: "collectivité" gives "1" and "particulier" gives
                    // "2", while "les deux" or a missing value both give "0".
                    string branchValue = branch == "collectivité" ? "1" : branch == "particulier" ? "2" : "0";

                    EfficyService.SendAccountInfosToEfficy(projectMember, projectMember.FirstName, projectMember.LastName, projectMember.Email, genderValue, branchValue);

                    return 1;
                }
            }

            // -1 if BusinessLogic postprocess fails.
            return -1;
        }

        /// <summary>
        /// Returns 0 when the integration is off. With a stored remote contact id it refreshes the
        /// member from that contact. Without one it searches by email, first name and last name,
        /// then stores the contact id it finds.
        /// </summary>
        public static int UpdateEfficyMember<T>(int memberId)
        {
            if (FeaturesManager.ThirdPartyServices.IsEfficyEnabled == true)
            {
                int postResult = 0;

                EntityMember user = BusinessMember.Get(memberId);
                // First throws if no project of this kind exists. Its ProjectId is used for every
                // project-member lookup below.
                EntityProject project = BusinessProject.GetAll().First(p => p.Kind == ProjectKind.Jaltarel);
                EntityPMember pMember = BusinessProjectMember.Get(project.ProjectId, memberId);

                // An empty or non-numeric ApiConsumerExtId leaves 0, which sends control to the
                // search branch further down.
                _ = int.TryParse(user.ApiConsumerExtId, out int apiConsumerExtId);

                // Falls back to the configured consumer when no current consumer is set. This id
                // is used by the relinking steps.
                int consumerId = BusinessCommon.Consumer == null ? kernel.CfgVar.ConsumerId : BusinessCommon.Consumer.ConsumerId;

                ApiEfficy apiEfficy = new ApiEfficy(BusinessConfigurationClient.EfficyApiUrl, BusinessConfigurationClient.EfficyApiKey);

                if (apiConsumerExtId > 0)
                {
                    EfficyService.WriteAlphaLog($" Member Id {memberId}");
                    EfficyService.WriteAlphaLog($" API Consumer ID {user.ApiConsumerExtId}");
                    try
                    {
                        // Looks up the stored contact id. Responses nest Query, Result and User,
                        // and only the first entry of each is read. An empty response list leaves
                        // postResult at 0.
                        List<Users> apiConsumerResponse = apiEfficy.GetUserById(apiConsumerExtId).Result;
                        if (apiConsumerResponse.FirstOrDefault() != null)
                        {
                            if (apiConsumerResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.Any())
                            {
                                User efficyUser = apiConsumerResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.FirstOrDefault();
                                // Contact found: the local account is updated from the remote
                                // record, and that method's result is returned.
                                postResult = EfficyService.UpdateAccountInfoFromEfficy(user, pMember, efficyUser);
                            }
                            else
                            {
                                // The stored id is unknown remotely, so the code asks whether that
                                // contact was merged into another one.
                                EfficyService.WriteAlphaLog($" Efficy Account with info  :[key:{user.ApiConsumerExtId}] not found");
                                List<Users> apiFusionResponse = apiEfficy.GestUserFusion(apiConsumerExtId).Result;
                                if (apiFusionResponse.FirstOrDefault() != null && apiFusionResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.Any())
                                {
                                    // new_code_contact is the id of the contact that survived the
                                    // merge.
                                    int newKContact = apiFusionResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.First().new_code_contact;
                                    EfficyService.WriteAlphaLog($" Efficy Account with info  :[key:{user.ApiConsumerExtId}] is fusioned to :{newKContact}");

                                    List<Users> apiNewResponse = apiEfficy.GetUserById(newKContact).Result;

                                    if (apiNewResponse.FirstOrDefault() != null && apiNewResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.Any())
                                    {
                                        EfficyService.WriteAlphaLog($"apiNewResponse.Count :{apiNewResponse.Count}");

                                        // Finds the local member already linked to the surviving
                                        // contact for this consumer. That older account is retired
                                        // below.
                                        int oldUserMemberid = Services.ServicesConsumer.GetMemberIdFromExtId(newKContact.ToString(), consumerId);
                                        EfficyService.WriteAlphaLog($" oldUserMemberId  :{oldUserMemberid}");

                                        // When null there is no local account for that contact in
                                        // the project, so nothing is retired, but the relinking
                                        // below still happens.
                                        EntityPMember oldProjectMember = BusinessProjectMember.Get(project.ProjectId, oldUserMemberid);
                                        if (oldProjectMember != null)
                                        {
                                            EntityMember oldUser = BusinessMember.Get(oldProjectMember.MemberId);
                                            oldUser.Email = "Fusioned_" + oldUser.Email;
                                            _ = BusinessMember.Update(oldUser);

                                            BusinessProjectMember.SetExtProp("SYS_DisabledByEfficyFusion", "true", oldProjectMember.PMemberId);
                                            BusinessProjectMember.DisableOrEnable(true, oldProjectMember.PMemberId);
                                            // Links both ways: the old account points to the
                                            // current PMemberId, and the current account gets the
                                            // old PMemberId followed by ";" in
                                            // SYS_EfficyFusionList.
                                            BusinessProjectMember.SetExtProp("SYS_EfficyFusionTo", pMember.PMemberId.ToString(), oldProjectMember.PMemberId);
                                            BusinessProjectMember.SetExtProp("SYS_EfficyFusionList", oldProjectMember.PMemberId + ";", pMember.PMemberId);
                                            EfficyService.WriteAlphaLog($"Account with ProjectMemberId :{oldProjectMember.PMemberId} Disabled");
                                        }

                                        User efficyNewUser = apiNewResponse.FirstOrDefault().Query.FirstOrDefault().Result.User.FirstOrDefault();
                                        EfficyService.WriteAlphaLog($" Efficy newAccount with info  :[key:{efficyNewUser.K_CONTACT}] email :{efficyNewUser.EMAIL1}  firstName :{efficyNewUser.FIRSTNAME} lastName :{efficyNewUser.NAME}");

                                        // The current member now carries the surviving contact id,
                                        // so later runs take the direct lookup path.
                                        Services.ServicesConsumer.SetExtId(consumerId, user.MemberId, newKContact.ToString());

                                        postResult = EfficyService.UpdateAccountInfoFromEfficy(user, pMember, efficyNewUser);
                                    }
                                }
                                else if (!BusinessCommon.HasJaltarelRight(pMember.PMemberId))
                                {
                                    BusinessProjectMember.DisableByOther(pMember.PMemberId, "SYS_DisabledByEfficy");
                                    EfficyService.WriteAlphaLog($"Account with ProjectMemberId :{pMember.PMemberId} Disabled");
                                }

                                // In this not-found branch the method reports 1 whatever happened
                                // above, including the result from UpdateAccountInfoFromEfficy.
                                postResult = 1;
                            }
                        }

                        apiEfficy.Logout();
                    }
                    catch (Exception exception)
                    {
                        apiEfficy?.Logout();
                        EfficyService.WriteAlphaLog("unknown error", true, exception, HttpStatusCode.InternalServerError.ToString());
                        // Any exception from the calls above is logged and gives 0.
                        postResult = 0;
                    }

                    return postResult;
                }
                else
                {
                    // No stored id, so the code searches by the member's email, first name and
                    // last name.
                    List<Users> userResponse = apiEfficy.GetUserByEmailAndFirstNameAndLastName(user.Email, user.FirstName, user.LastName).Result;
                    EfficyService.WriteAlphaLog($"Searching Efficy Account with info :[firstName:{user.FirstName}, lastName:{user.LastName}, email:{user.Email}]  , response: {Newtonsoft.Json.JsonConvert.SerializeObject(userResponse)}");
                    Users apiUserResponse = userResponse.FirstOrDefault();
                    // An empty result list skips both branches and returns 0 after Logout.
                    if (apiUserResponse != null)
                    {
                        if (apiUserResponse.Query.FirstOrDefault().Result.User.Any())
                        {
                            User efficyUser = apiUserResponse.Query.FirstOrDefault().Result.User.FirstOrDefault();
                            string apiConsumerIdResponse = efficyUser.K_CONTACT;
                            // set consumerExtId
                            BusinessConsumer.SetExternalId(BusinessConsumer.LoadFromAppName(System.Configuration.ConfigurationManager.AppSettings["APIAppName"]).ConsumerId, user.MemberId, apiConsumerIdResponse);
                            postResult = EfficyService.UpdateAccountInfoFromEfficy(user, pMember, efficyUser);
                        }
                        else
                        {
                            EfficyService.WriteAlphaLog($" Efficy Account with info  :[firstName:{user.FirstName} ,lastName:{user.LastName}, email:{user.Email}] not found");
                            return 0;
                        }
                    }

                    apiEfficy.Logout();
                    return postResult;
                }
            }

            return 0;
        }

        /// <summary>
        /// Pushes the local profile to the remote contact stored in the member's ApiConsumerExtId
        /// and returns the service's result. It returns false when the integration is off or on any
        /// exception.
        /// </summary>
        public static bool SaveProfil<T>(int projectMemberId)
        {
            if (FeaturesManager.ThirdPartyServices.IsEfficyEnabled == true)
            {
                ApiEfficy apiEfficy = new ApiEfficy(BusinessConfigurationClient.EfficyApiUrl, BusinessConfigurationClient.EfficyApiKey);
                try
                {
                    EntityPMember projectMember = BusinessProjectMember.Get(projectMemberId);
                    bool result = EfficyService.UpdateEfficyAccountInfos(projectMember, apiEfficy, projectMember.Member.ApiConsumerExtId);
                    apiEfficy.Logout();
                    return result;
                }
                catch (Exception exception)
                {
                    apiEfficy?.Logout();
                    EfficyService.WriteAlphaLog("unknown error", true, exception, HttpStatusCode.InternalServerError.ToString());
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Clears accountLink on the remote contact. Unlike the other hooks it rethrows after
        /// logging, so callers see the failure.
        /// </summary>
        public static void DisableByAdmin<T>(int projectMemberId)
        {
            // if Efficy
            if (FeaturesManager.ThirdPartyServices.IsEfficyEnabled == true)
            {
                ApiEfficy apiEfficy = new ApiEfficy(BusinessConfigurationClient.EfficyApiUrl, BusinessConfigurationClient.EfficyApiKey);

                try
                {
                    EntityPMember projectMember = BusinessProjectMember.Get(projectMemberId);

                    // An unparsable id leaves userKey at 0.
                    _ = int.TryParse(projectMember.Member.ApiConsumerExtId, out int apiConsumerExtId);

                    Request accountInfos = new Request()
                    {
                        userKey = apiConsumerExtId,
                        ExtProps = new ExtProps()
                        {
                            accountLink = string.Empty,
                        },
                    };

                    _ = apiEfficy.UpdateAccount(accountInfos).Result;
                    apiEfficy.Logout();
                }
                catch (Exception exception)
                {
                    apiEfficy?.Logout();
                    EfficyService.WriteAlphaLog("unknown error", true, exception, HttpStatusCode.InternalServerError.ToString());
                    throw;
                }
            }
        }

        public static void PostProcessAccountCreatedClient<T>(EntityPMember projectMember, Assertion assertion)
        {
        }
    }
}
