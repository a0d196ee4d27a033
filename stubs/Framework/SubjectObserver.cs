// Stand-in for the studio framework's SubjectObserver: a Subject that also observes other subjects (those in m_SubjectsList from Start on, and any it registers with).
using System.Collections.Generic;
using UnityEngine;

public class SubjectObserver : Subject, IObserver
{
    // Subjects this object observes from Start on (set in the inspector).
    [SerializeField]
    protected List<Subject> m_SubjectsList;

    protected virtual void Start()
    {
        if (m_SubjectsList != null)
        {
            foreach (Subject subject in m_SubjectsList)
            {
                if (subject != null)
                {
                    subject.RegisterObserver(this);
                }
            }
        }
    }

    public virtual void OnNotify(ISubject subject, object args)
    {
    }

    protected override void OnDestroy()
    {
        if (m_SubjectsList != null)
        {
            foreach (Subject subject in m_SubjectsList)
            {
                if (subject != null)
                {
                    subject.UnregisterObserver(this);
                }
            }
        }
        base.OnDestroy();
    }
}
