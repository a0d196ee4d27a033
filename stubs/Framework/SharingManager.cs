// Stand-in for the studio framework's SharingManager (e-mail and photo library), services not rebuilt here: each request is kept in a folder under Application.persistentDataPath (PhotoLibrary: the photo as PNG; Outbox: the e-mail as text beside a copy of its attachment) and answered as succeeded.
using System;
using System.IO;
using UnityEngine;

public class SharingManager : ManagerSingleton<SharingManager>
{
    public enum SharingResultType
    {
        SHARING_SUCCESS,
        SHARING_FAILED
    }

    public enum eSharingDescription
    {
        NONE,
        CANCELLED,
        UNAVAILABLE
    }

    public struct sSharingDelegate
    {
        public SharingResultType result;
        public eSharingDescription description;
    }

    // Raised with the answer to each request.
    public Action<sSharingDelegate> m_SharingResult;

    // Where the requests are kept (outside the game's API: for the host and tests).
    public static string PhotoLibraryFolder { get { return Path.Combine(Application.persistentDataPath, "PhotoLibrary"); } }
    public static string OutboxFolder { get { return Path.Combine(Application.persistentDataPath, "Outbox"); } }

    // Kept as Outbox/Mail_{n}.txt (subject, body, attachment name and type) and Outbox/Mail_{n}_{attachment file}.
    public void SendEmail(EmailData data)
    {
        string mail = Path.Combine(Directory.CreateDirectory(OutboxFolder).FullName, "Mail_" + Directory.GetFiles(OutboxFolder, "Mail_*.txt").Length);
        File.WriteAllText(mail + ".txt", "Subject: " + data.Subject + "\nAttachment: " + data.AttachmentName + " (" + data.AttachmentMimeType + ")\n\n" + data.Body);
        if (File.Exists(data.AttachmentPath))
        {
            File.Copy(data.AttachmentPath, mail + "_" + Path.GetFileName(data.AttachmentPath));
        }
        Answer();
    }

    // Kept as PhotoLibrary/{imageName}_{n}.png.
    public void SaveImageToLibrary(Texture2D image, string imageName)
    {
        string folder = Directory.CreateDirectory(PhotoLibraryFolder).FullName;
        File.WriteAllBytes(Path.Combine(folder, imageName + "_" + Directory.GetFiles(folder).Length + ".png"), image.EncodeToPNG());
        Answer();
    }

    private void Answer()
    {
        if (m_SharingResult != null)
        {
            sSharingDelegate answer = new sSharingDelegate();
            answer.result = SharingResultType.SHARING_SUCCESS;
            answer.description = eSharingDescription.NONE;
            m_SharingResult(answer);
        }
    }
}
