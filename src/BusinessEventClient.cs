/*
 * Creates or updates a project member's registration on an event and keeps related records
 * consistent. SaveProjectMemberRegistration loads the member, the existing registration and the
 * event, and picks a status from the event type when none is given. It creates the registration
 * when one is required, then applies the status through ServicesEvent.ManageRegistration and
 * records it as an assigned resource. On success it writes a trace entry and may send a status
 * email during a web request. With propagation set, it recurses once, up to a session programme or
 * down to SPOC sessions, always with propagation off, so the recursion stops there.
 */
using System.Linq;
using Business;
using Entities;
using kernel;
using kernel.Enums;
using Services;

namespace BusinessClient
{
	public static class BusinessEventClient
	{
		/// <summary>
		/// Defaults: assignerId 0 means the current member is the assigner. A null status lets the
		/// event type decide. IsStateless switches resource lookup and suppresses emails.
		/// updateLinkedSession only matters when propagating from a session to its programme.
		/// </summary>
		public static bool SaveProjectMemberRegistration(int projectMemberId, int eventId, bool? mandatory = null, string status = null, int assignerId = 0, bool propagation = false, bool? updateLinkedSession = false, bool IsStateless = false)
		{
			EntityPMember entityPMember = BusinessProjectMember.Get(projectMemberId);
			EntityMessage existingEventRegistration = ServicesPMember.GetEventReg(projectMemberId, eventId);
			// The member's own culture is preferred. It is used for any email sent below.
			string culture = string.IsNullOrWhiteSpace(entityPMember?.Culture) ? BusinessCommon.CurrentCulture : entityPMember.Culture;
			EntityEvent eventModel = BusinessEvent.Get(eventId);
			if (IsStateless && eventModel != null)
			{
				// Replaces the event's resource loader so lookups made through GetResource pass
				// the stateless flag.
				eventModel.GetResource = (x) => { return ServicesEvent.GetLinkedResource(x,IsStateless); };
			}

			// A brand-new PENDING request is turned into INCOMPLETE when registration is
			// redirected for the member's project and the EventIncompleteStatusEnabled feature is
			// on for it.
			if (existingEventRegistration == null && status == BusinessConstants.EventRegistrationStatus.PENDING && BusinessEvent.RedirectRegistration(eventId, entityPMember.ProjectId) && Business.Features.Instance.IsEnabled("EventIncompleteStatusEnabled", entityPMember.ProjectId))
				status = BusinessConstants.EventRegistrationStatus.INCOMPLETE;

			// Without an explicit assigner, the current member is recorded as assigner.
			if (assignerId == 0)
				assignerId = BusinessCommon.CurrentPMember.PMemberId;

			if (eventModel != null && eventModel.Resource != null)
			{
				bool statusChanged = false;

				bool isSpoc = false;
				// SPOC status selects the "promotion" trace category, adds the member to the SPOC
				// session, and enables downward propagation to child sessions.
				if (BusinessSpoc.IsSpoc(eventModel.Resource.IdeaId))
					isSpoc = true;

				// Ligne de présence non trouvée mais nécessaire
				if (existingEventRegistration == null && ServicesPMember.RequestEventRegistration(eventId, projectMemberId))
				{
					// Example: with no status given, an OPEN event yields ACCEPTED and a REQUEST
					// event yields PENDING. Any other type yields an empty string, which skips
					// creating the registration.
					if (string.IsNullOrWhiteSpace(status))
					{
						status = eventModel.EventType == BusinessConstants.EventType.OPEN ? BusinessConstants.EventRegistrationStatus.ACCEPTED : string.Empty;
						status = eventModel.EventType == BusinessConstants.EventType.REQUEST ? BusinessConstants.EventRegistrationStatus.PENDING : status;
					}

					if (!string.IsNullOrWhiteSpace(status))
					{
						ServicesPMember.UpdateEventRegistration(eventId, status, null, projectMemberId);
						BusinessAssignedResource.Save(assignerId, eventModel.Resource.IdeaId, eventId, status,parentResourceId:null,meetingId:null,projectMemberId, IsStateless:IsStateless );

						if (isSpoc)
						{
							BusinessSpoc.AddProjectMemberToSession(projectMemberId, eventId, IsStateless:IsStateless);
						}
                      
                      new TraceLogManager("registered", isSpoc ? "promotion" : "event", eventId,
								new
								{
									ProjectMemberId = projectMemberId,
									LastName = entityPMember.LastName,
									FirstName = entityPMember.FirstName,
									Email = entityPMember.Email,
									ExternalId = entityPMember.Member.ExternalId,
									TitleTag = eventModel.Resource.IdeaId,
									Title = eventModel.Resource.Title
								},
								false
								);

						// Re-reading makes the update block below run. statusChanged forces that
						// block even though the stored status now equals status, and suppresses
						// its second trace entry.
						existingEventRegistration = ServicesPMember.GetEventReg(projectMemberId, eventId);
						statusChanged = true;
					}
				}

				// The update runs when the stored and requested statuses differ (ignoring case),
				// when the registration was just created, or on any CANCELED request even if it is
				// already cancelled.
				if (existingEventRegistration != null)
				{
					// Ligne présence trouvée
					if (existingEventRegistration.Status?.ToUpper() != status?.ToUpper() || statusChanged || status?.ToUpper() == BusinessConstants.EventRegistrationStatus.CANCELED.ToUpper())
					{
						// Changement du status
						if (ServicesEvent.ManageRegistration(projectMemberId, status, eventId, assignerId))
						{
							// For a registration created above, this saves the assigned resource a
							// second time with the same values.
							BusinessAssignedResource.Save(assignerId, eventModel.Resource.IdeaId, eventId, status, parentResourceId:null, meetingId:null, projectMemberId, IsStateless);

							if (!statusChanged)
							{
								new TraceLogManager("registrationstatuschanged", isSpoc ? "promotion" : "event", eventId,
										new
										{
											Status = status,
											ProjectMemberId = projectMemberId,
											LastName = entityPMember.LastName,
											FirstName = entityPMember.FirstName,
											Email = entityPMember.Email,
											ExternalId = entityPMember.Member.ExternalId,
											TitleTag = eventModel.Resource.IdeaId,
											Title = eventModel.Resource.Title
										},
										false
										);
							}

							// Emails go out only during an HTTP request and never in stateless
							// mode.
							if (System.Web.HttpContext.Current != null && !IsStateless)
							{
								// The same flag feeds CheckSendEmailRegistration. When it is
								// false, a sent email is also recorded on the member below.
								bool deactiveParamEnableSendingEmailRegistration = Business.FeaturesManager.Emails.Presential.IsSendEmailRegistrationToLinkedSessionsEnabled;
								// on vérifie si la configuration isSendEmailRigistration est "true" et si l'email a été déjà envoyé ou non
								bool shouldSendEmailRegistration = BusinessEvent.CheckSendEmailRegistration(eventModel, entityPMember, deactiveParamEnableSendingEmailRegistration);

								bool isEmailSent = false;

								if (shouldSendEmailRegistration)
								{
									EntityEmailEvent emailEvent = new EntityEmailEvent() { Event = eventModel, ProjectMember = entityPMember, Language = culture, AssignerId = existingEventRegistration.AssignerId ?? 0 };
									// Only ACCEPTED, PENDING, CANCELED and REFUSED send an email,
									// so INCOMPLETE sends nothing. These comparisons are
									// case-sensitive, unlike the check that opened this block.
									if (status == BusinessConstants.EventRegistrationStatus.ACCEPTED)
									{
										if (BusinessResource.GetExtProp(BusinessConstantsClient.ExtentedProperties.Resource.DisableRegistationEmail, eventModel.Resource.IdeaId) != "true")
										{
											emailEvent.EmailEventType = BusinessConstants.Emails.EmailEventType.ACCEPTED;
											BusinessEmail.SendEmailEvent(emailEvent);
											isEmailSent = true;
										}
									}
									else if (status == BusinessConstants.EventRegistrationStatus.PENDING)
									{
                                        emailEvent.EmailEventType = BusinessConstants.Emails.EmailEventType.REQUEST;
                                        BusinessEmail.SendEmailEvent(emailEvent);
                                        isEmailSent = true;
                                    }
									else if (status == BusinessConstants.EventRegistrationStatus.CANCELED)
									{
										emailEvent.EmailEventType = BusinessConstants.Emails.EmailEventType.CANCELED;
										BusinessEmail.SendEmailEvent(emailEvent);
										isEmailSent = true;
									}
									else if (status == BusinessConstants.EventRegistrationStatus.REFUSED)
									{
										emailEvent.EmailEventType = BusinessConstants.Emails.EmailEventType.REFUSED;
										BusinessEmail.SendEmailEvent(emailEvent);
										isEmailSent = true;
									}
								}

								// Stores "true" under SYS_SessionEmailRegistration_ followed by
								// the event's MessageId, so the member is marked as already
								// emailed for this event.
								if (isEmailSent && !deactiveParamEnableSendingEmailRegistration)
								{
									// on écrit en BD qu'un email pour cet utilisateur a été envoyé
									BusinessProjectMember.SetExtProp("SYS_SessionEmailRegistration_" + eventModel.MessageId, "true", entityPMember.PMemberId
												   );
								}
							}
							if (propagation)
							{
								// A child event pushes its status up to its parent. A top-level
								// SPOC event that has sessions instead pushes its status down to
								// each session in the branch further below.
								if (eventModel.ParentId != null)
								{
								  
									// Upward propagation happens only when the parent's linked
									// resource has the Session modality type.
									if (BusinessResource.Get(ServicesEvent.GetLinkedIdea(eventModel.ParentId.Value).IdeaId).Modality.Type == SystemTagType.Session)
									{
										// Pour les sessions, le statut reporté sur le programme correspond au premier statut défini sur les sessions
										int nbEvents = 0;
										int nbEventsAccepted = 0;
									 
										// Counts the sibling sessions, including this one, on
										// which the member has a registration, and how many of
										// those are ACCEPTED.
										foreach (var _event in BusinessEvent.GetByParentId(eventModel.ParentId.Value))
										{
											EntityEventRegistration r = BusinessEvent.GetEventRegistrationByEvent(projectMemberId, _event.MessageId);
											if (r != null && r.MessageId > 0)
											{
												nbEvents++;
												if (r.Status == BusinessConstants.EventRegistrationStatus.ACCEPTED)
												{
													nbEventsAccepted++;
												}
											}
										}

										EntityEventRegistration existingRegistration = BusinessEvent.GetEventRegistrationByEvent(projectMemberId, eventModel.ParentId.Value);
										// Example: registered on this session only, the parent
										// takes its status. Across three sessions, an ACCEPTED one
										// makes the parent ACCEPTED. If none are accepted, the
										// parent becomes REFUSED unless it already is.
										if (existingRegistration?.Status != status && (nbEvents == 1 || (status == BusinessConstants.EventRegistrationStatus.ACCEPTED)))
										{
											SaveProjectMemberRegistration(projectMemberId, eventModel.ParentId.Value, status: status, assignerId: assignerId, propagation: false, updateLinkedSession: false, IsStateless: IsStateless);
										}
										else if (existingRegistration?.Status != BusinessConstants.EventRegistrationStatus.REFUSED && nbEventsAccepted == 0)
										{

											SaveProjectMemberRegistration(projectMemberId, eventModel.ParentId.Value, status: BusinessConstants.EventRegistrationStatus.REFUSED, assignerId: assignerId, propagation: false, updateLinkedSession: false, IsStateless: IsStateless);
										}

										// When requested, the same status is also copied to every
										// other session under the parent.
										if (updateLinkedSession != null && updateLinkedSession.Value)
											BusinessEvent.GetByParentId(eventModel.ParentId.Value).Where(x => x.MessageId != eventModel.MessageId).ToList().ForEach(
												x => SaveProjectMemberRegistration(projectMemberId, x.MessageId, status: status, assignerId: assignerId, propagation: false, updateLinkedSession: false, IsStateless: IsStateless));
									}
								}
								else if (BusinessEvent.GetByParentId(eventId).Any() && isSpoc)
								{
									// Pour les dispositifs et promotion, on met à jour les statuts des sessions
									BusinessEvent.GetByParentId(eventId).ForEach(
										x => SaveProjectMemberRegistration(projectMemberId, x.MessageId, status: status, assignerId: assignerId, propagation: false, updateLinkedSession: false, IsStateless: IsStateless));
								}
							}

							// Callback Client
							BusinessCommonClient.Instance.InvokeClientPostProcess(System.Reflection.MethodInfo.GetCurrentMethod(), eventModel, new System.Collections.Generic.List<object> { projectMemberId, status });

							// Reached only after ManageRegistration succeeded and the client
							// post-process hook received the member id and status.
							return true;
						}
					}
				}
			}

			// False when the event or its resource is missing, no registration exists or could be
			// created, the status needs no change, or ManageRegistration fails.
			return false;
		}
	}
}
