/*
 * Contact-form model that adds a demand drop-down, whose value becomes the email subject, and an
 * uploader.
 */
using Models.Areas.Shared;

namespace BusinessClient
{
	public class EditorForContactFormClient : Models.Areas.Presentation.EditorFor.EditorForContactForm
	{
		public VMDropDownList Demand { get; set; }
		public VMFineUploader Attachments { get; set; }
	}
}
