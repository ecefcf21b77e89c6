/*
 * Keeps member accounts in step with a remote account API in both directions.
 * UpdateAccountInfoFromEfficy copies a remote user record into project-member extended properties,
 * organization membership and the member's name and email. On the way it may disable an expired
 * account and mail a password-reset link when the email changed. SendAccountInfosToEfficy goes the
 * other way: it searches the remote service by email and names, then updates the found account
 * through UpdateEfficyAccountInfos or creates one through CreateNewEfficyAccount, storing the
 * remote key as the member's external id. Remote calls are blocked on with .Result, and
 * WriteAlphaLog appends progress to one text file per day.
 */
using Business;
using Entities;
using kernel;
using kernel.Enums;
using SeedworkInfrastructure.Efficy;
using SeedworkInfrastructure.Efficy.Objects;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace BusinessClient
{
    public static class EfficyService
    {
        /// <summary>
        /// Returns 1 normally and 2 when the remote email differs from the stored one, which also
        /// triggers a reset mail. When the reloaded member, projectMember or user is null, nothing
        /// is written and 1 is returned.
        /// </summary>
        public static int UpdateAccountInfoFromEfficy(EntityMember member, EntityPMember projectMember, SeedworkInfrastructure.Efficy.Objects.User user)
        {
            // Reloads the member by id, so only MemberId of the passed object matters. Reassigning
            // the parameter does not change the caller's reference.
            member = BusinessMember.Get(member.MemberId);
            int modalType = 1;
            bool userIsAdoptant = false;
            if (member != null && projectMember != null && user != null)
            {     
                //check if user is volunteer
                if ((user.R_F_EP_STATUS == "" && !string.IsNullOrEmpty(user.F_VP_FDP_AREA))
                    || (user.R_F_EP_STATUS == "Bénévole"))
                {
                    // The comparisons are against the empty string, so a null status never counts
                    // as empty. For example, status "" with a mission area set gives VOLUNTEER,
                    // while status null falls to the adoptant branch.
                    BusinessProjectMember.SetExtProp("SYS_Status", "VOLUNTEER", projectMember.PMemberId);
                }
                else
                {
                    userIsAdoptant = true;
                    // Every status other than the two volunteer cases, null included, makes the
                    // user an adoptant; the rest of the method reads F_EP_* fields for adoptants
                    // and F_VP_/F_VC_* fields otherwise.
                    BusinessProjectMember.SetExtProp("SYS_Status",EfficyStatusMapper.GetByValue(user.R_F_EP_STATUS), projectMember.PMemberId);
                }

                //check account ending date
                if ((userIsAdoptant && (user.F_EP_D_END != null && user.F_EP_D_END <= DateTime.Now && user.F_EP_D_END > new DateTime(1900, 01, 01))) ||
                    (!userIsAdoptant && (user.F_VC_D_END != null && user.F_VC_D_END <= DateTime.Now && user.F_VC_D_END > new DateTime(1900, 01, 01))))
                {
                    // Expiry uses the end date of the user's own family: F_EP_D_END for adoptants,
                    // F_VC_D_END otherwise. Dates at or before 1900-01-01 count as no date. An
                    // adoptant whose F_EP_D_END was yesterday is logged as expired here.
                    var deactivationDate = userIsAdoptant && user.F_EP_D_END > new DateTime(1900, 01, 01) ? (DateTime)user.F_EP_D_END : (DateTime)user.F_VC_D_END;
                    WriteAlphaLog($"Account with ProjectMemberId :{projectMember.PMemberId} expired on: {deactivationDate.ToString("dd/MM/yyyy")}", false, null, HttpStatusCode.OK.ToString());
                    // Members holding the right tested by HasEtipiRight stay enabled even when
                    // expired; only the log line is written for them.
                    if (!BusinessCommon.HasEtipiRight(projectMember.PMemberId))
                    {
                        // Disabling does not stop the sync: every property, organization and
                        // identity update below still runs for the disabled member.
                        BusinessProjectMember.DisableByOther(projectMember.PMemberId, "SYS_DisabledByEfficy");
                        WriteAlphaLog($"Account with ProjectMemberId :{projectMember.PMemberId} Disabled", false, null, HttpStatusCode.OK.ToString());
                    }
                }
                
                
                //set config properties
                string associationId = string.Empty;
                // First throws InvalidOperationException when no IXPERT3 project exists. The
                // project supplies the organization scope, the reset-link domain and the email
                // template used below.
                EntityProject project = BusinessProject.GetAll().First(p => p.Kind == ProjectKind.IXPERT3);
                // A null remote value is written as an empty string, so a previously stored value
                // is cleared rather than kept.
                BusinessProjectMember.SetExtProp("SYS_Linkedin", user.LINKEDIN ?? "", projectMember.PMemberId);
                if (!string.IsNullOrEmpty(user.F_CIVILITY))
                {
                    //F_CIVILITY "1":"Monsieur" , otherwise "Madame"
                    BusinessProjectMember.SetExtProp("SYS_Gender", user.F_CIVILITY == "1" ? "Monsieur" : "Madame", projectMember.PMemberId);
                }

                // Both branches write SYS_JOB, SYS_StartDateFondation and SYS_EndDateFondation, so
                // a member whose status flips overwrites them with the other family's values. For
                // SYS_FdpSkillsEp only the first skill is kept: ";a;b;" trims to "a;b" and yields
                // "a". Split always returns at least one element, so an empty F_EP_SKILL stores
                // "".
                if (userIsAdoptant)
                {
                    //SYS_JOB = R_F_EP_JOBTITLE
                    BusinessProjectMember.SetExtProp("SYS_JOB", user.R_F_EP_JOBTITLE, projectMember.PMemberId);
                    //SYS_FdpSkillsEp = F_EP_SKILL
                    BusinessProjectMember.SetExtProp("SYS_FdpSkillsEp", user.F_EP_SKILL.Trim(new char[] { ';' }).Split(new char[] { ';' }).Length > 0 ? user.F_EP_SKILL.Trim(new char[] { ';' }).Split(new char[] { ';' })[0] : "", projectMember.PMemberId);
                    //SYS_StartDateFondation = F_EP_D_START
                    if (user.F_EP_D_START != null)
                    {
                        // Dates are stored as dd/MM/yyyy with the invariant culture, so day 5 of
                        // month 3 becomes "05/03/" plus the four-digit year. A null or
                        // 1900-or-earlier date clears the property.
                        if(user.F_EP_D_START.Value > new DateTime(1900, 01, 01))
                            BusinessProjectMember.SetExtProp("SYS_StartDateFondation", ((DateTime)user.F_EP_D_START).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), projectMember.PMemberId);
                        else
                            BusinessProjectMember.SetExtProp("SYS_StartDateFondation", "", projectMember.PMemberId);
                    }
                    else
                        BusinessProjectMember.SetExtProp("SYS_StartDateFondation", "", projectMember.PMemberId);
                    //SYS_EndDateFondation = F_EP_D_END
                    if (user.F_EP_D_END != null)
                    {
                        // Same clearing rule as the start date, using the adoptant end date that
                        // also drove the expiry check above.
                        if (user.F_EP_D_END.Value > new DateTime(1900, 01, 01))
                            BusinessProjectMember.SetExtProp("SYS_EndDateFondation", ((DateTime)user.F_EP_D_END).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), projectMember.PMemberId);
                        else
                            BusinessProjectMember.SetExtProp("SYS_EndDateFondation", "", projectMember.PMemberId);
                    }
                    else
                        BusinessProjectMember.SetExtProp("SYS_EndDateFondation", "", projectMember.PMemberId);
                    //associationId = R_F_EP_DELEGATION_ATT
                    associationId = !string.IsNullOrEmpty(user.R_F_EP_DELEGATION_ATT) ? user.R_F_EP_DELEGATION_ATT : "";
                }
                else
                {
                    //SYS_JOB = R_F_VP_FDP_MISSION
                    BusinessProjectMember.SetExtProp("SYS_JOB", user.R_F_VP_FDP_MISSION, projectMember.PMemberId);
                    //SYS_SECONDARY_JOB = R_F_VP_FDP_SECONDARY_MISSION
                    BusinessProjectMember.SetExtProp("SYS_SECONDARY_JOB", user.R_F_VP_FDP_SECONDARY_MISSION, projectMember.PMemberId);
                    //SYS_MissionArea = F_VP_FDP_AREA
                    BusinessProjectMember.SetExtProp("SYS_MissionArea", user.F_VP_FDP_AREA, projectMember.PMemberId);
                    //SYS_SecondaryMissionArea = F_VP_FDP_SECONDARY_AREA
                    BusinessProjectMember.SetExtProp("SYS_SecondaryMissionArea", user.F_VP_FDP_SECONDARY_AREA, projectMember.PMemberId);
                    //SYS_FdpSkills = F_VP_FDP_SKILLS
                    BusinessProjectMember.SetExtProp("SYS_FdpSkills", user.F_VP_FDP_SKILLS, projectMember.PMemberId);
                    //SYS_SecondaryFdpSkills = F_VP_FDP_SECONDARY_SKILLS
                    BusinessProjectMember.SetExtProp("SYS_SecondaryFdpSkills", user.F_VP_FDP_SECONDARY_SKILLS, projectMember.PMemberId);
                    //SYS_Thematic = R_F_VP_THEME
                    BusinessProjectMember.SetExtProp("SYS_Thematic", user.R_F_VP_THEME, projectMember.PMemberId);
                    //SYS_SECONDARY_Thematic = R_F_VP_SECONDARY_THEME
                    BusinessProjectMember.SetExtProp("SYS_SECONDARY_Thematic", user.R_F_VP_SECONDARY_THEME, projectMember.PMemberId);
                    //SYS_CareerArea = R_F_VP_CAREER_AREA
                    BusinessProjectMember.SetExtProp("SYS_CareerArea", user.R_F_VP_CAREER_AREA, projectMember.PMemberId);
                    //SYS_ProfessionalExperience = F_VP_CAREER_PROF
                    BusinessProjectMember.SetExtProp("SYS_ProfessionalExperience", user.F_VP_CAREER_PROF, projectMember.PMemberId);
                    //SYS_StartDateFondation = F_VC_D_START
                    if (user.F_VC_D_START != null)
                    {
                        // Volunteer start date comes from F_VC_D_START, under the same key and
                        // with the same format and clearing rule as the adoptant branch.
                        if (user.F_VC_D_START.Value > new DateTime(1900, 01, 01))
                            BusinessProjectMember.SetExtProp("SYS_StartDateFondation", ((DateTime)user.F_VC_D_START).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), projectMember.PMemberId);
                        else
                            BusinessProjectMember.SetExtProp("SYS_StartDateFondation", "", projectMember.PMemberId);
                    }
                    else
                        BusinessProjectMember.SetExtProp("SYS_StartDateFondation", "", projectMember.PMemberId);
                    //SYS_EndDateFondation = F_VC_D_END
                    if (user.F_VC_D_END != null)
                    {
                        // Volunteer end date comes from F_VC_D_END, the same field used for the
                        // volunteer expiry check.
                        if (user.F_VC_D_END.Value > new DateTime(1900, 01, 01))
                            BusinessProjectMember.SetExtProp("SYS_EndDateFondation", ((DateTime)user.F_VC_D_END).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), projectMember.PMemberId);
                        else
                            BusinessProjectMember.SetExtProp("SYS_EndDateFondation", "", projectMember.PMemberId);
                    }
                    else
                        BusinessProjectMember.SetExtProp("SYS_EndDateFondation", "", projectMember.PMemberId);
                    //associationId = R_F_VP_DELEGATION_ATT
                    associationId = !string.IsNullOrEmpty(user.R_F_VP_DELEGATION_ATT) ? user.R_F_VP_DELEGATION_ATT : "";
                }
                // When F_MK_STATUS is null the stored SYS_USER_BRANCHE is left as it was.
                // UpdateEfficyAccountInfos maps the text back, so a remote value of 3 is stored as
                // "les deux" and later sent back as "0".
                if (user.F_MK_STATUS != null)
                {
                    //SYS_USER_BRANCHE = F_MK_STATUS: 1:collectivité, 2:particulier, otherwise:les deux
                    string branche = user.F_MK_STATUS == 1 ? "collectivité" : user.F_MK_STATUS == 2 ? "particulier" : "les deux";
                    BusinessProjectMember.SetExtProp("SYS_USER_BRANCHE", branche ?? "", projectMember.PMemberId);

                }
                //SYS_MobilePhone = F_VC_PHONE, otherwise PHONE2
                if (user.F_VC_PHONE != "" || user.PHONE2 != "")
                {
                    // F_VC_PHONE wins unless it is exactly ""; then PHONE2 is used. When both are
                    // "" the stored mobile phone stays unchanged.
                    BusinessProjectMember.SetExtProp("SYS_MobilePhone", user.F_VC_PHONE != "" ? user.F_VC_PHONE : user.PHONE2, projectMember.PMemberId);
                }



                var userOrganizations = projectMember.Organizations;
                // associationId is the delegation field of the user's branch, or "" when unset. It
                // is looked up as an organization external id within the IXPERT3 project.
                var newOrganization = BusinessOrganization.GetByExtId(associationId, project.ProjectId, "");
                //if user affiliated to a known association
                if (newOrganization != null)
                {
                    // With a match, the member is removed from each organization it currently
                    // belongs to and then added to the matched one, so the association replaces
                    // earlier memberships. Without a match, memberships are left untouched.
                    foreach (EntityOrganization organization in userOrganizations)
                    {
                        BusinessOrganization.RemoveProjectMember(organization.OrganizationId, projectMember.PMemberId, true);
                    }
                    //add projectMember to association
                    BusinessOrganization.AddProjectMember(projectMember.PMemberId, newOrganization.OrganizationId, true);
                }


                //MAJ mail
                if (member.Email != user.EMAIL1)
                {
                    // Signals the caller that the email changed. This comparison must run before
                    // the member's Email is overwritten further down, or a change would never be
                    // detected.
                    modalType = 2;
                    // A 16-based salt with '=' and '+' stripped serves as the reset token, so it
                    // can sit in the query string of the link without encoding.
                    string rnd = mltctrl.Utils.GetSalt(16).Replace("=", "").Replace("+", "");
                    // The token is registered against the new address before the link carrying it
                    // is mailed.
                    Project.PasswordCreateRequest(user.EMAIL1, rnd);
                    // Parameters is a ';'-separated list: the reset link with e and k, then the
                    // email, then the full name appended below.
                    string tmpparam = project.Domain + "/password/?e=" + user.EMAIL1 + "&k=" + rnd + ";" + user.EMAIL1;
                    // The lookup runs before the member's email is updated, so it finds only
                    // another member already holding that address. With none, the null name
                    // concatenates as an empty string.
                    EntityMember efficyMember = BusinessMember.GetByEmail(user.EMAIL1);
                    tmpparam += ";" + efficyMember?.RevertedFullName;
                    // When the fr-FR RESET_PASSWORD template is missing, no mail is sent, but the
                    // method still returns 2.
                    EntityEmail emailResetPassword = BusinessEmail.Get(project.ProjectId, "RESET_PASSWORD", "fr-FR");
                    if (emailResetPassword != null)
                        BusinessEmail.SendBodyEmailAsyncStateless(new EntityEmailAsynchrone
                        {
                            To = user.EMAIL1,
                            Subject = emailResetPassword.Subject,
                            Body = emailResetPassword.Body,
                            Parameters = tmpparam,
                            Culture = "fr-FR",
                            ProjectId = project.ProjectId,
                        });
                }


                //update member infos
                member.FirstName = user.FIRSTNAME;
                // Name and email are overwritten on every run from the remote record, even when
                // unchanged.
                member.LastName = user.NAME;
                member.Email = user.EMAIL1;
                // The member row is saved after all extended properties and memberships, so a
                // failure here leaves those earlier writes in place.
                BusinessMember.Update(member);
                WriteAlphaLog($"ETIPI Account with MemberId :{member.MemberId} Updated", false, null, HttpStatusCode.OK.ToString());

            }

            return modalType;
        }

        /// <summary>
        /// Pushes local data to the remote account identified by userExtId: the stored SYS_Linkedin
        /// value, a guest profile link built from CfgVar.DOMAIN and the PMemberId, and the branch
        /// as a key. Returns false without calling the API when userExtId is not an integer, for
        /// example "abc"; "123" proceeds with key 123.
        /// </summary>
        public static bool UpdateEfficyAccountInfos(EntityPMember pMember, ApiEfficy efficyApi, string userExtId)
        {
            var efficyStatus = BusinessProjectMember.GetExtProp(pMember.PMemberId, "SYS_USER_BRANCHE");
            // Inverse of the mapping in UpdateAccountInfoFromEfficy: "collectivité" gives "1",
            // "particulier" gives "2", and anything else, empty included, gives "0".
            string efficyStatusKey = (efficyStatus == "collectivité" ? "1" : (efficyStatus == "particulier" ? "2" : "0"));
            var success = false;
            if (!int.TryParse(userExtId, out int extractedUserExtId))
                return success;
            Request request = new Request
            {
                userKey = extractedUserExtId,
                UserData = new UserData
                {
                    linkedin = BusinessProjectMember.GetExtProp(pMember.PMemberId, "SYS_Linkedin")
                },
                ExtProps = new ExtProps
                {
                    accountLink = CfgVar.DOMAIN + "profil/guest/" + pMember.PMemberId.ToString(),
                    status = efficyStatusKey
                }
            };
            WriteAlphaLog("Updating Efficy Account :" + Newtonsoft.Json.JsonConvert.SerializeObject(request), false, null, HttpStatusCode.OK.ToString());
            // The call is blocked on through .Result below; a faulted task surfaces there as an
            // AggregateException that propagates to the caller.
            Task<List<Response>> response = efficyApi.UpdateAccount(request);
            WriteAlphaLog("Updating Efficy Account Response:" + Newtonsoft.Json.JsonConvert.SerializeObject(response), false, null, HttpStatusCode.OK.ToString());
            // Only the first response element is examined; an empty list is treated as failure.
            var responseEfficy = response.Result.FirstOrDefault();
            if (responseEfficy != null)
            {
                success = true;
                // error is a nullable flag: null or false counts as success, true as failure.
                if (responseEfficy.error != null)
                {
                    success = !responseEfficy.error;
                    if (success)
                    {
                        WriteAlphaLog("Efficy Account with key :" + userExtId + " updated", false, null, HttpStatusCode.OK.ToString());
                    }
                    else
                    {
                        WriteAlphaLog(string.Format("Failed to update Efficy Account with key  :{0}  , Error: {1}", userExtId, Newtonsoft.Json.JsonConvert.SerializeObject(responseEfficy.error)), false, null, HttpStatusCode.InternalServerError.ToString());
                    }
                }
                else
                {
                    WriteAlphaLog("Efficy Account with key :" + userExtId + " updated", false, null, HttpStatusCode.OK.ToString());
                }

            }
            else
            {
                // Reached when the response list is empty.
                WriteAlphaLog("Failed to update Efficy Account with key :" + userExtId, false, null, HttpStatusCode.InternalServerError.ToString());
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Builds its own API client from the configured URL and key and logs it out on both normal
        /// and exception paths. Returns false without creating anything when the search result list
        /// is empty.
        /// </summary>
        public static bool SendAccountInfosToEfficy(EntityPMember pMember, string firstName, string lastName, string email,string gender,string userType)
        {
            bool success = false;
            ApiEfficy efficyApi = new ApiEfficy(BusinessConfigurationClient.EfficyApiUrl, BusinessConfigurationClient.EfficyApiKey);
            try
            {
                // Blocks on the search; the account is matched on email, first name and last name
                // together.
                List<Users> responseSearch = efficyApi.GetUserByEmailAndFirstNameAndLastName(email,firstName, lastName).Result;
                WriteAlphaLog("Searching Efficy Account with info :[firstName:" + firstName + ", lastName:" + lastName + ", email:" + email + "]  , response: " + Newtonsoft.Json.JsonConvert.SerializeObject(responseSearch), false, null, HttpStatusCode.OK.ToString());
                var queryResult = responseSearch.FirstOrDefault();
                
                if (queryResult != null)
                {
                    // The first user of the first query is taken as the match, and its K_CONTACT
                    // becomes the remote id.
                    if (queryResult.Query.FirstOrDefault().Result.User.Any())
                    {
                        string efficyId = queryResult.Query.FirstOrDefault().Result.User.FirstOrDefault().K_CONTACT;
                        // The external id is stored, for the consumer of the APIAppName
                        // application, before the update call, so the link persists even when that
                        // update fails.
                        BusinessConsumer.SetExternalId(BusinessConsumer.LoadFromAppName(ConfigurationManager.AppSettings["APIAppName"]).ConsumerId, pMember.MemberId, efficyId);
                        success = UpdateEfficyAccountInfos(pMember, efficyApi, efficyId); 
                    }
                    else
                    {
                        WriteAlphaLog(" Efficy Account with info  :[firstName:"+firstName+" ,lastName:"+lastName+", email:"+email+"] not found", false, null, HttpStatusCode.OK.ToString());
                        // No matching user: a new remote account is created, and on success
                        // CreateNewEfficyAccount stores its key.
                        success = CreateNewEfficyAccount(pMember, firstName, lastName, email, gender,userType, efficyApi);
                    }
                }
                efficyApi.Logout();
                return success;
            }
            catch (Exception ex)
            {
                // efficyApi is assigned before the try, so logout runs here as well; the exception
                // is then logged and rethrown unchanged.
                if (efficyApi != null)
                {
                    efficyApi.Logout();
                }
                WriteAlphaLog("unknown error", true, ex, HttpStatusCode.InternalServerError.ToString());
                throw;
            }
        }

        /// <summary>
        /// Unlike the update path, userType is sent as the status as given, with no branch mapping.
        /// The SYS_Linkedin value is read from the in-memory ExtendedProperties, so it is null when
        /// that key is absent.
        /// </summary>
        public static bool CreateNewEfficyAccount(EntityPMember pMember, string firstName, string lastName, string email, string gender, string userType, ApiEfficy efficyApi)
        {
            bool success;
            Request request = new Request
            {
                UserData = new UserData
                {
                    firstName = firstName,
                    lastName = lastName,
                    email = email,
                    gender = gender,
                    linkedin = pMember.ExtendedProperties.FirstOrDefault(x => x.Key == "SYS_Linkedin")?.Value
                },
                ExtProps = new ExtProps
                {
                    accountLink = CfgVar.DOMAIN + "profil/guest/" + pMember.PMemberId.ToString(),
                    status = userType
                }
            };

            
            WriteAlphaLog("Creating Efficy Account :" + Newtonsoft.Json.JsonConvert.SerializeObject(request), false, null, HttpStatusCode.OK.ToString());
            // Blocks on the create call and keeps only the first response element.
            var response = efficyApi.CreateAccount(request).Result.FirstOrDefault();
            WriteAlphaLog("Creating Efficy Account response :" + Newtonsoft.Json.JsonConvert.SerializeObject(response), false, null, HttpStatusCode.OK.ToString());
            if (response != null)
            {
                success = true;
                // Same rule as the update path: a null error means success, true means failure.
                if (response.error != null)
                {
                    success = !response.error;
                }

                if (!success)
                {
                    WriteAlphaLog(string.Format("Failed to update Efficy Account with info  :[firstName:{0}, lastName:{1}, email:{2}]  , Error: {3}", firstName, lastName, email, Newtonsoft.Json.JsonConvert.SerializeObject(response.error)), false, null, HttpStatusCode.InternalServerError.ToString());
                }
            }
            else
            {
                success = false;
                WriteAlphaLog("Failed to create Efficy Account", false, null, HttpStatusCode.OK.ToString());

            }
            // response.key is read only when success is true, which implies a non-null response.
            if (success)
            {
                string efficyId = response.key.ToString();
                // The consumer id comes from BusinessCommon.Consumer, falling back to
                // CfgVar.ConsumerId when it is null. This differs from the APIAppName lookup used
                // when an existing account is found.
                BusinessConsumer.SetExternalId(BusinessCommon.Consumer == null ? CfgVar.ConsumerId : BusinessCommon.Consumer.ConsumerId, pMember.MemberId, efficyId);
                WriteAlphaLog("Efficy Account with key :" + efficyId + " created", false, null, HttpStatusCode.OK.ToString());
            }
            return success;
        }

        /// <summary>
        /// isError requires a non-null ex, since its Message and StackTrace are read. Otherwise the
        /// status text is written, which callers fill with an HttpStatusCode name such as "OK".
        /// </summary>
        public static void WriteAlphaLog(string Action, bool isError = false, Exception ex = null, string status="")
        {
            string message = "Date : " + DateTime.Now.ToString() + "| ";
            if (isError)
            {
                message += "Action : " + Action + Environment.NewLine;
                message += "Message : " + ex.Message + Environment.NewLine;
                // The line labelled InnerException carries ex.StackTrace.
                message += "InnerException : " + ex.StackTrace + Environment.NewLine;
            }
            else
            {
                message += "Action : " + Action + Environment.NewLine;
                message += "Status : " + status + Environment.NewLine;
            }
            // The file name holds the current day as dd_MM_yyyy under the LogsEfficyPath setting,
            // so each day's entries accumulate in one file joined with a backslash.
            mltctrl.Utils.WriteFile($"{ConfigurationManager.AppSettings["LogsEfficyPath"]}\\{DateTime.Now.ToString("dd_MM_yyyy")}.txt", message);
        }

    }
}
