/*
 * Base spoon-bowl with empty virtual hooks; BowlAndSpoon calls OnScoopAnimation when the scoop
 * event arrives.
 */
using UnityEngine;

public class SpoonBowl : MonoBehaviour
{
    public virtual void Copy()
    {
        
    }

    public virtual void Reset()
    {

    }

    public virtual void OnScoopAnimation()
    {

    }
}
