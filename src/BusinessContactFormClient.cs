/*
 * Sends the contact form to the configured admin address. Send first collects any uploaded files
 * from TempData and then joins the form fields into one delimited string. If a back-office
 * CONTACT_FORM email exists for the model's project and the current culture, it sends that body
 * asynchronously with the attachments. Otherwise it falls back to the file template named in
 * configuration, which receives the parameters but not the attachments.
 */
using Models.Areas.Presentation;
using kernel;
using System.Collections.Generic;
using Business;
using System.Web.Mvc;
using Entities;

namespace BusinessClient
{
  public class BusinessContactFormClient
  {
    //Nouveau code si l'EmailContactForm est définit comme modèle dans le back office
    public static bool Send(EditorForContactFormClient model, TempDataDictionary tempData)
    {
      // Keys are full paths (the temp storage directory plus the file name) and values are bare
      // file names. Dictionary.Add throws if two uploads share a file name.
      Dictionary<string, string> attachments = new Dictionary<string, string>();
      if (tempData != null && tempData["Attachments"] != null)
      {
        foreach (var x in (IEnumerable<BusinessFineUpload>)tempData["Attachments"])
        {
          attachments.Add(CfgVar.DOC_STORAGE_TEMPDIR + x.Filename, x.Filename);
        }
        // Clearing the entry stops a later request from attaching the same uploads again. It is
        // cleared even when the fallback branch later drops the attachments.
        tempData["Attachments"] = null;
      }
      // Values are joined in a fixed order: message, gender, first name, last name, email, demand.
      // A null field adds an empty segment, so the string always has five delimiters.
      var parameters = model.Message?.Value + BusinessConfigurationClient.DefaultSplitMailContactForm
                       + model.Gender?.Value + BusinessConfigurationClient.DefaultSplitMailContactForm
                       + model.FirstName?.Value + BusinessConfigurationClient.DefaultSplitMailContactForm
                       + model.LastName?.Value + BusinessConfigurationClient.DefaultSplitMailContactForm
                       + model.Email?.Value + BusinessConfigurationClient.DefaultSplitMailContactForm
                       + model.Demand?.Value;
      // A null ProjectId is looked up as project 0.
      EntityEmail emailModel = BusinessEmail.Get(model.ProjectId ?? 0, "CONTACT_FORM", BusinessCommon.CurrentCulture);
      if (emailModel != null)
      {
        BusinessEmail.SendBodyEmailAsync(new EntityEmailAsynchrone()
        {
          To = BusinessConfigurationClient.ADMIN_CONTACT_FORM_EMAIL,
          Subject = model?.Demand?.Value,
          Body = emailModel.Body,
          Parameters = parameters,
          Culture = BusinessCommon.CurrentCulture,
          DefaultSplit = BusinessConfigurationClient.DefaultSplitMailContactForm,
          Attachments = attachments
        });
      }
      else
      {
        BusinessEmail.SendEmail(BusinessConfigurationClient.ADMIN_CONTACT_FORM_EMAIL, BusinessConfigurationClient
                                .ADMIN_CONTACT_FORM_EMAIL_TEMPLATE,
                                parameters, BusinessCommon.CurrentCulture);
      }

      // Returns true on every path that doesn't throw, whichever email route was taken.
      return true;
    }
  }
}
