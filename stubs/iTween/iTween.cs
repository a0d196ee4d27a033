// Stand-in for iTween (Pixelplacement's free tweening library): MoveTo/ScaleTo/RotateTo/FadeTo/FadeFrom/PunchScale/ShakePosition
// driven by Hashtable arguments, run by an iTween component on the target on the engine's frames, with iTween's easing,
// timing and callbacks (onupdate/oncomplete sent by SendMessage to the target or to "...target").
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutQuad,
        easeInOutQuad,
        easeOutSine,
        linear
    }

    private static readonly List<iTween> s_Tweens = new List<iTween>();

    private Hashtable m_Args;
    private string m_Type;
    private string m_Method;
    private string m_Name;
    private float m_Time;
    private float m_RunningTime;
    private float m_Percentage;
    private bool m_IsLocal;
    private bool m_IsRunning;
    private bool m_Disposed;
    private EaseType? m_EaseType;

    // Start, end and working values (position, scale, Euler angles or punch/shake amount).
    private Vector3 m_From;
    private Vector3 m_To;
    private Vector3[] m_PathPoints;
    private Material m_Material;
    private Color m_FromColor;
    private Color m_ToColor;

    #region Static API

    /// <summary>A Hashtable from alternating keys and values.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hashTable = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    /// <summary>Moves to "position" (or "x"/"y"/"z"), or along "path" (Vector3[] or Transform[]), over "time" or at "speed".</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        // Path options such as "orienttopath" and "looktarget" are ignored here. iTween turns the
        // object along the path or towards a look target when they are given.
        if (args.Contains("path"))
        {
            Vector3[] suppliedPath;
            Vector3[] vectors = args["path"] as Vector3[];
            if (vectors != null)
            {
                suppliedPath = (Vector3[])vectors.Clone();
            }
            else
            {
                Transform[] transforms = (Transform[])args["path"];
                suppliedPath = new Vector3[transforms.Length];
                for (int i = 0; i < transforms.Length; i++)
                {
                    suppliedPath[i] = transforms[i].position;
                }
            }
            args["path"] = suppliedPath;
        }
        Launch(target, args, "move", "to");
    }

    /// <summary>Scales to "scale" (or "x"/"y"/"z").</summary>
    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "scale", "to");
    }

    /// <summary>Rotates to the Euler angles "rotation" (or "x"/"y"/"z"), the short way round.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "rotate", "to");
    }

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        FadeTo(target, Hash("alpha", alpha, "time", time));
    }

    /// <summary>Fades the renderer colour of the target and of all its children to "alpha".</summary>
    public static void FadeTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        // Children are always faded here, whatever "includechildren" holds. iTween leaves them
        // alone when that key is false.
        foreach (Transform child in Children(target))
        {
            Hashtable childArgs = (Hashtable)args.Clone();
            childArgs["ischild"] = true;
            FadeTo(child.gameObject, childArgs);
        }
        Launch(target, args, "color", "to");
    }

    /// <summary>Sets the alpha of the target and its children to "alpha" at once, then fades back to the colour they had.</summary>
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        // As in FadeTo, children are always included here, while iTween skips them when
        // "includechildren" is false.
        foreach (Transform child in Children(target))
        {
            Hashtable childArgs = (Hashtable)args.Clone();
            childArgs["ischild"] = true;
            FadeFrom(child.gameObject, childArgs);
        }
        Renderer targetRenderer = target.GetComponent<Renderer>();
        if (targetRenderer != null)
        {
            Color original = targetRenderer.material.color;
            Color faded = original;
            faded.a = GetFloat(args, "alpha", original.a);
            targetRenderer.material.color = faded;
            args["alpha"] = original.a;
        }
        Launch(target, args, "color", "to");
    }

    /// <summary>Punches the scale by "amount" and springs back to it.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "punch", "scale");
    }

    /// <summary>Shakes the position by up to "amount", dying down to rest where it was.</summary>
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, CleanArgs(args), "shake", "position");
    }

    /// <summary>Stops every tween on the target (its children keep theirs).</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    /// <summary>Stops every tween given that "name".</summary>
    public static void StopByName(string name)
    {
        foreach (iTween tween in s_Tweens.ToArray())
        {
            if (tween != null && tween.m_Name == name)
            {
                tween.Dispose();
            }
        }
    }

    /// <summary>
    /// Reads no "delay", "looptype", "ignoretimescale" or "onstart". Every tween here starts on the
    /// component's first frame, plays once on scaled Time.deltaTime and is then removed. iTween can
    /// wait for a delay, loop or ping-pong, run on real time, and send an onstart message.
    /// </summary>
    private static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_Args = args;
        tween.m_Type = type;
        tween.m_Method = method;
        tween.m_Name = args["name"] as string;
        tween.m_IsLocal = args.Contains("islocal") && (bool)args["islocal"];
        tween.m_Time = GetFloat(args, "time", 1f);
        if (args.Contains("easetype"))
        {
            object easeType = args["easetype"];
            // Only these four ease names parse here. A string that iTween accepts but this enum
            // lacks, such as "easeOutExpo" or "spring", makes Enum.Parse throw an
            // ArgumentException. By then the iTween component has already been added to the
            // target.
            tween.m_EaseType = easeType is string ? (EaseType)Enum.Parse(typeof(EaseType), (string)easeType, true) : (EaseType)easeType;
        }
        s_Tweens.Add(tween);
    }

    /// <summary>Whole numbers become floats, as iTween's own argument cleaning does.</summary>
    private static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable cleaned = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long)
            {
                value = Convert.ToSingle(value);
            }
            cleaned[entry.Key] = value;
        }
        return cleaned;
    }

    private static float GetFloat(Hashtable args, string key, float defaultValue)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
    }

    private static List<Transform> Children(GameObject target)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < target.transform.childCount; i++)
        {
            children.Add(target.transform.GetChild(i));
        }
        return children;
    }

    #endregion

    #region Tween

    private void Start()
    {
        if (m_Disposed)
        {
            return;
        }
        ConflictCheck();
        if (m_Disposed)
        {
            return;
        }
        GenerateTargets();
        m_IsRunning = true;
    }

    private void Update()
    {
        if (!m_IsRunning)
        {
            return;
        }
        if (m_Percentage < 1f)
        {
            Apply();
            CallBack("onupdate");
            m_RunningTime += Time.deltaTime;
            m_Percentage = m_Time > 0f ? m_RunningTime / m_Time : 1f;
        }
        else
        {
            m_IsRunning = false;
            m_Percentage = 1f;
            Apply();
            Dispose();
            CallBack("oncomplete");
        }
    }

    private void OnDestroy()
    {
        s_Tweens.Remove(this);
    }

    private void Dispose()
    {
        m_IsRunning = false;
        m_Disposed = true;
        s_Tweens.Remove(this);
        Destroy(this);
    }

    /// <summary>
    /// A running tween of the same kind on the object gives way to the new one, unless both were given exactly the
    /// same arguments (a tween restarted every frame), in which case the new one goes.
    /// </summary>
    private void ConflictCheck()
    {
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other == this || !other.m_IsRunning || other.m_Type != m_Type || other.m_Method != m_Method)
            {
                continue;
            }
            if (SameArgs(other.m_Args, m_Args))
            {
                Dispose();
                return;
            }
            other.Dispose();
        }
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in b)
        {
            if (!a.Contains(entry.Key) || !Equals(a[entry.Key], entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void GenerateTargets()
    {
        Transform t = transform;
        switch (m_Type)
        {
            case "move":
                m_From = m_IsLocal ? t.localPosition : t.position;
                if (m_Args.Contains("path"))
                {
                    GeneratePath((Vector3[])m_Args["path"]);
                    if (m_Args.Contains("speed"))
                    {
                        m_Time = PathLength() / GetFloat(m_Args, "speed", 1f);
                    }
                    return;
                }
                m_To = TargetVector("position", m_From);
                break;
            case "scale":
                m_From = t.localScale;
                m_To = TargetVector("scale", m_From);
                break;
            case "rotate":
                m_From = m_IsLocal ? t.localEulerAngles : t.eulerAngles;
                m_To = TargetVector("rotation", m_From);
                m_To = new Vector3(Clerp(m_From.x, m_To.x, 1f), Clerp(m_From.y, m_To.y, 1f), Clerp(m_From.z, m_To.z, 1f));
                break;
            case "color":
                // Only a Renderer's material colour is tweened here, and an object without one
                // keeps running a tween that changes nothing. iTween also handles a Light and its
                // legacy GUI text and texture components.
                Renderer targetRenderer = GetComponent<Renderer>();
                if (targetRenderer != null)
                {
                    m_Material = targetRenderer.material;
                    m_FromColor = m_Material.color;
                    m_ToColor = m_FromColor;
                    m_ToColor.a = GetFloat(m_Args, "alpha", m_FromColor.a);
                }
                break;
            case "punch":
                m_From = t.localScale;
                m_To = TargetVector("amount", Vector3.zero);
                break;
            case "shake":
                m_From = m_IsLocal ? t.localPosition : t.position;
                m_To = TargetVector("amount", Vector3.zero);
                break;
        }
        if (m_Args.Contains("speed"))
        {
            m_Time = Vector3.Distance(m_From, m_To) / GetFloat(m_Args, "speed", 1f);
        }
    }

    /// <summary>The Vector3 given under <paramref name="key"/>, with single axes given as "x", "y" and "z" on top. A
    /// Transform given instead stands for its position, its local scale or its Euler angles, as in iTween.</summary>
    private Vector3 TargetVector(string key, Vector3 current)
    {
        Vector3 target = current;
        if (m_Args.Contains(key))
        {
            Transform anchor = m_Args[key] as Transform;
            if (anchor == null)
            {
                target = (Vector3)m_Args[key];
            }
            else if (key == "scale")
            {
                target = anchor.localScale;
            }
            else if (key == "rotation")
            {
                target = anchor.eulerAngles;
            }
            else
            {
                target = anchor.position;
            }
        }
        if (m_Args.Contains("x")) target.x = GetFloat(m_Args, "x", target.x);
        if (m_Args.Contains("y")) target.y = GetFloat(m_Args, "y", target.y);
        if (m_Args.Contains("z")) target.z = GetFloat(m_Args, "z", target.z);
        return target;
    }

    private void Apply()
    {
        Transform t = transform;
        switch (m_Type)
        {
            case "move":
                Vector3 position = m_PathPoints != null
                    ? PathPoint(Mathf.Clamp01(Ease(0f, 1f, m_Percentage)))
                    : new Vector3(Ease(m_From.x, m_To.x, m_Percentage), Ease(m_From.y, m_To.y, m_Percentage), Ease(m_From.z, m_To.z, m_Percentage));
                if (m_IsLocal) t.localPosition = position; else t.position = position;
                break;
            case "scale":
                t.localScale = new Vector3(Ease(m_From.x, m_To.x, m_Percentage), Ease(m_From.y, m_To.y, m_Percentage), Ease(m_From.z, m_To.z, m_Percentage));
                break;
            case "rotate":
                Quaternion rotation = Quaternion.Euler(Ease(m_From.x, m_To.x, m_Percentage), Ease(m_From.y, m_To.y, m_Percentage), Ease(m_From.z, m_To.z, m_Percentage));
                if (m_IsLocal) t.localRotation = rotation; else t.rotation = rotation;
                break;
            case "color":
                if (m_Material != null)
                {
                    m_Material.color = new Color(Ease(m_FromColor.r, m_ToColor.r, m_Percentage), Ease(m_FromColor.g, m_ToColor.g, m_Percentage),
                        Ease(m_FromColor.b, m_ToColor.b, m_Percentage), Ease(m_FromColor.a, m_ToColor.a, m_Percentage));
                }
                break;
            case "punch":
                t.localScale = m_From + new Vector3(Punch(m_To.x, m_Percentage), Punch(m_To.y, m_Percentage), Punch(m_To.z, m_Percentage));
                break;
            case "shake":
                float impact = 1f - Mathf.Clamp01(m_Percentage);
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-m_To.x * impact, m_To.x * impact),
                    UnityEngine.Random.Range(-m_To.y * impact, m_To.y * impact), UnityEngine.Random.Range(-m_To.z * impact, m_To.z * impact));
                if (m_IsLocal) t.localPosition = m_From + offset; else t.position = m_From + offset;
                break;
        }
    }

    /// <summary>Sends the "onupdate" or "oncomplete" message, with its "...params", to "...target" or to this object.</summary>
    private void CallBack(string callbackType)
    {
        if (!m_Args.Contains(callbackType) || m_Args.Contains("ischild"))
        {
            return;
        }
        GameObject target = m_Args.Contains(callbackType + "target") ? (GameObject)m_Args[callbackType + "target"] : gameObject;
        string method = m_Args[callbackType] as string;
        if (method == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            return;
        }
        if (target != null)
        {
            target.SendMessage(method, m_Args[callbackType + "params"], SendMessageOptions.DontRequireReceiver);
        }
    }

    #endregion

    #region Easing and paths

    private float Ease(float start, float end, float value)
    {
        if (value >= 1f)
        {
            // The curves meet the end exactly here (iTween's own easeOutExpo stops 0.1% short of it).
            return end;
        }
        if (!m_EaseType.HasValue)
        {
            // iTween's default ease: easeOutExpo.
            return (end - start) * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
        }
        switch (m_EaseType.Value)
        {
            case EaseType.easeOutQuad:
                return -(end - start) * value * (value - 2f) + start;
            case EaseType.easeInOutQuad:
                value /= 0.5f;
                end -= start;
                if (value < 1f)
                {
                    return end * 0.5f * value * value + start;
                }
                value--;
                return -end * 0.5f * (value * (value - 2f) - 1f) + start;
            case EaseType.easeOutSine:
                return (end - start) * Mathf.Sin(value * (Mathf.PI * 0.5f)) + start;
            default:
                return Mathf.Lerp(start, end, value);
        }
    }

    /// <summary>An angle from start towards end the short way round (iTween's clerp).</summary>
    private static float Clerp(float start, float end, float value)
    {
        const float half = 180f;
        if (end - start < -half)
        {
            return start + (360f - start + end) * value;
        }
        if (end - start > half)
        {
            return start - (360f - end + start) * value;
        }
        return start + (end - start) * value;
    }

    private static float Punch(float amplitude, float value)
    {
        if (amplitude == 0f || value <= 0f || value >= 1f)
        {
            return 0f;
        }
        const float period = 0.3f;
        float punched = Mathf.Abs(amplitude) * Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * (2f * Mathf.PI) / period);
        return amplitude < 0f ? -punched : punched;
    }

    /// <summary>Catmull-Rom control points through the path, starting from the current position unless "movetopath" is false.</summary>
    private void GeneratePath(Vector3[] suppliedPath)
    {
        bool plotStart = m_From != suppliedPath[0] && !(m_Args.Contains("movetopath") && !(bool)m_Args["movetopath"]);
        int offset = plotStart ? 2 : 1;
        Vector3[] points = new Vector3[suppliedPath.Length + offset + 1];
        if (plotStart)
        {
            points[1] = m_From;
        }
        Array.Copy(suppliedPath, 0, points, offset, suppliedPath.Length);
        int last = points.Length - 1;
        points[0] = points[1] + (points[1] - points[2]);
        points[last] = points[last - 1] + (points[last - 1] - points[last - 2]);
        if (points[1] == points[last - 1])
        {
            points[0] = points[last - 2];
            points[last] = points[2];
        }
        m_PathPoints = points;
    }

    private Vector3 PathPoint(float t)
    {
        Vector3[] pts = m_PathPoints;
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    private float PathLength()
    {
        float length = 0f;
        int steps = (m_PathPoints.Length - 2) * 20;
        Vector3 previous = PathPoint(0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 current = PathPoint((float)i / steps);
            length += Vector3.Distance(previous, current);
            previous = current;
        }
        return length;
    }

    #endregion
}
