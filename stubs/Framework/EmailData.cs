// Stand-in for the studio framework's EmailData: the e-mail SharingManager is asked to send.
public class EmailData
{
    public string Subject;
    public string Body;
    public bool IsHtml;
    public string AttachmentPath;
    public string AttachmentName;
    public string AttachmentMimeType;
}
