/*
 * Wraps the sharing manager for two actions: emailing a photo as an HTML message with a PNG
 * attachment, and saving a photo to the device library. Each action subscribes a static callback
 * to the manager's result event before it starts. Each callback removes itself when it runs. The
 * email text and the attachment name are looked up from localization keys that the caller passes
 * in.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class SharingController
{
    const string IMAGE_NAME = "/StrawberryEmailBanner.png";

    public static void SendEmail(Texture2D photo, string emailAttachmentPath, string emailAttachmentName, string localizedKeyAttachmentName,
        string localizedKeyEmailSubject, string localizedKeyBodyPart1, string localizedKeyBodyPart2, string localizedKeyEmailUrl)
	{
		// A null photo makes the call do nothing, so no callback is registered and no email is
		// sent.
		if (photo != null)
		{
			// The texture is saved using this folder path under the temporary cache. The mailer
			// then gets the same path joined with the file name.
			string filepath = Path.Combine(Application.temporaryCachePath, emailAttachmentPath);
            ImageManager.SaveTextureToDisk(filepath, emailAttachmentName, photo);

			// Set email
			EmailData data = new EmailData ();
            data.AttachmentPath = Path.Combine(filepath, emailAttachmentName);
            data.AttachmentName = LocalizationManager.Instance.GetLocalizedString(localizedKeyAttachmentName);
            data.AttachmentMimeType = "image/png";
            data.Subject = LocalizationManager.Instance.GetLocalizedString(localizedKeyEmailSubject);
            data.Body = GetEmailBody(localizedKeyBodyPart1, localizedKeyBodyPart2, localizedKeyEmailUrl);
			data.IsHtml = true;

			// Register
			SharingManager.Instance.m_SharingResult += OnEmailSent;
			
			// Send
			SharingManager.Instance.SendEmail (data);
		}
	}
	
	public static void AddToPhotoLibrary(Texture2D photo, string localizedKeyAttachmentName)
	{
		// Register
		SharingManager.Instance.m_SharingResult += OnPictureSaved;
		// Send
        SharingManager.Instance.SaveImageToLibrary(photo, LocalizationManager.Instance.GetLocalizedString(localizedKeyAttachmentName));
	}
	
	// Callbacks
	// E-mail
	public static void OnEmailSent(SharingManager.sSharingDelegate result) 
	{
		// Unregister
		SharingManager.Instance.m_SharingResult -= OnEmailSent;
		
		if(result.result == SharingManager.SharingResultType.SHARING_SUCCESS)
        {
        }
        else if(result.description == SharingManager.eSharingDescription.CANCELLED)
        {
        }
		else
        {
        }
	}
	
	public static void OnPictureSaved(SharingManager.sSharingDelegate result)
	{
		// Unregister
		SharingManager.Instance.m_SharingResult -= OnPictureSaved;
		
		// Success shows a confirmation, a cancellation shows nothing, and any other failure shows
		// the restriction message.
		if(result.result == SharingManager.SharingResultType.SHARING_SUCCESS)
        {
            GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString("PHOTO_CONFIRMATION_TITLE"));
        }
        else if (result.description != SharingManager.eSharingDescription.CANCELLED)
        {
            GenericFunctions.ShowMessageBox(LocalizationManager.Instance.GetLocalizedString("PHOTOS_RESTRICTION_TEXT"));
        }
	}

    /// <summary>
    /// Joins the three localized strings with single spaces between them, so parts "A", "B" and "C"
    /// give "A B C".
    /// </summary>
    static string GetEmailBody(string localizedKeyBodyPart1, string localizedKeyBodyPart2, string localizedEmailUrl)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append(LocalizationManager.Instance.GetLocalizedString(localizedKeyBodyPart1));
        builder.Append(" ");
        builder.Append(LocalizationManager.Instance.GetLocalizedString(localizedKeyBodyPart2));
        builder.Append(" ");
        builder.Append(LocalizationManager.Instance.GetLocalizedString(localizedEmailUrl));

        return builder.ToString();
    }
}
