// Stand-in for the studio framework's SharingManager (e-mail and photo library): neither service exists here, so each request is kept and answered as failed (unavailable).
using System;
using System.Collections.Generic;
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

    // The requests received (outside the game's API, for tests).
    public readonly List<EmailData> SentEmails = new List<EmailData>();
    public readonly List<string> SavedImageNames = new List<string>();

    public void SendEmail(EmailData data)
    {
        SentEmails.Add(data);
        Answer();
    }

    public void SaveImageToLibrary(Texture2D image, string imageName)
    {
        SavedImageNames.Add(imageName);
        Answer();
    }

    private void Answer()
    {
        if (m_SharingResult != null)
        {
            sSharingDelegate answer = new sSharingDelegate();
            answer.result = SharingResultType.SHARING_FAILED;
            answer.description = eSharingDescription.UNAVAILABLE;
            m_SharingResult(answer);
        }
    }
}
