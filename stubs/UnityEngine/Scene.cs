// Stand-in for the engine's scene and player loop: object registry, life cycle, coroutines, Invoke, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        [ThreadStatic] internal static GameObject s_Constructing;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> s_Methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        // ---------- registry ----------

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static List<GameObject> AllGameObjects()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject go in s_Objects) if (!go.m_Destroyed) l.Add(go);
            return l;
        }

        internal static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.m_Transform.m_Parent != null) continue;
                try { DestroyImmediate(go); } catch (Exception) { } // a failing OnDestroy must not leave the old scene behind
            }
            s_Objects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
        }

        // A prefab asset: out of the scene lists; its root counts as active but never in the hierarchy.
        internal static void MakeAsset(GameObject go)
        {
            if (go.m_Transform.m_Parent != null) go.m_Transform.SetParent(null, true);
            foreach (GameObject g in Subtree(go, true))
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    Deactivate(c);
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
                    s_Components.Remove(c);
                    c.OnRemoved();
                }
                g.m_IsAsset = true;
                s_Objects.Remove(g);
            }
            go.m_ActiveSelf = true;
        }

        // ---------- components ----------

        internal static Component CreateComponent(Type type, GameObject go)
        {
            GameObject prev = s_Constructing;
            s_Constructing = go;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                FillSerializedDefaults(c);
                return c;
            }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            finally { s_Constructing = prev; }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: cannot add " + type);
            if (type == typeof(Transform)) return go.m_Transform;
            Component c = CreateComponent(type, go);
            go.m_Components.Add(c);
            if (!go.m_IsAsset) s_Components.Add(c);
            c.OnAttached();
            // Required components come after the new one is attached, so two that require each other end.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null && !req.IsAbstract) AddComponent(go, req);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }

        static bool IsEnabled(Component c)
        {
            Behaviour b = c as Behaviour;
            return b == null || b.m_Enabled;
        }

        // Awake (once) then OnEnable, for a component whose object is active in the hierarchy.
        static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
                if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            }
            if (IsEnabled(c) && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = false;
                Send(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Activate(b); else Deactivate(b);
        }

        // Called after a change of activeSelf or parent: runs Awake/OnEnable or OnDisable on the subtree.
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (GameObject g in Subtree(go, true))
            {
                if (now && !g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (now) Activate(c);
                    else
                    {
                        Deactivate(c);
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null) StopCoroutines(mb, x => true);
                    }
                }
            }
        }

        // The object and its descendants, depth first (inactive ones too when includeInactive).
        internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            List<GameObject> l = new List<GameObject>();
            AddSubtree(go.m_Transform, includeInactive, l);
            return l;
        }

        static void AddSubtree(Transform t, bool includeInactive, List<GameObject> l)
        {
            if (t.m_Destroyed || (!includeInactive && !ActiveChain(t))) return;
            l.Add(t.m_GameObject);
            foreach (Transform c in t.m_Children.ToArray()) AddSubtree(c, includeInactive, l);
        }

        // Active itself and all its parents (a prefab asset counts as active here, as Unity's searches treat it).
        static bool ActiveChain(Transform t)
        {
            for (; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
            return true;
        }

        internal static List<Component> Collect(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly)
        {
            List<Component> l = new List<Component>();
            List<GameObject> gos = children ? Subtree(go, includeInactive) : new List<GameObject> { go };
            foreach (GameObject g in gos)
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        l.Add(c);
                        if (firstOnly) return l;
                    }
            return l;
        }

        internal static T[] ToArray<T>(List<Component> l)
        {
            T[] a = new T[l.Count];
            for (int i = 0; i < l.Count; i++) a[i] = (T)(object)l[i];
            return a;
        }

        internal static Array ToArray(Type type, List<Component> l)
        {
            Array a = Array.CreateInstance(type, l.Count);
            for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
            return a;
        }

        internal static List<Object> FindObjects(Type type)
        {
            List<Object> l = new List<Object>();
            if (type == typeof(GameObject) || type == typeof(Object))
                foreach (GameObject go in s_Objects) if (!go.m_Destroyed && go.activeInHierarchy) l.Add(go);
            foreach (Component c in s_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) l.Add(c);
            return l;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in s_Objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (slash < 0) { if (go.name == name || (name.StartsWith("/") && go.m_Transform.m_Parent == null && go.name == first)) return go; continue; }
                if (go.name != first || (name.StartsWith("/") && go.m_Transform.m_Parent != null)) continue;
                Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // ---------- messages ----------

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = new KeyValuePair<Type, string>(type, name + "/" + argCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
                if (found != null) break;
            }
            s_Methods[key] = found;
            return found;
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // A life cycle message (no arguments) to a script component. Start may be a coroutine.
        static void Send(Component c, string message)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            MethodInfo m = FindMethod(c.GetType(), message, 0);
            if (m == null) return;
            // An exception from the message is caught neither here nor in RunFrame, so it ends the
            // frame and the scripts after it miss their call. Unity logs such an exception and
            // goes on with the next script.
            object r = Call(m, c, null);
            IEnumerator e = r as IEnumerator;
            if (e != null && !c.m_Destroyed) StartCoroutine(mb, e, null);
        }

        internal static bool SendMessage(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool any = false;
            if (!go.m_Destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || c.m_Destroyed) continue;
                    MethodInfo m = FindMethod(c.GetType(), methodName, 1);
                    if (m != null && (value == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                    {
                        any = true;
                        object r = Call(m, c, new[] { value });
                        if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, null);
                        continue;
                    }
                    m = FindMethod(c.GetType(), methodName, 0);
                    if (m != null)
                    {
                        any = true;
                        object r = Call(m, c, null);
                        if (r is IEnumerator) StartCoroutine(mb, (IEnumerator)r, null);
                    }
                }
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            return any;
        }

        // ---------- frame loop ----------

        internal static void RunFrame()
        {
            // FixedUpdate as many times as fixed steps fit into the time that passed.
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time && Time.fixedDeltaTime > 0f)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    foreach (Component c in s_Components.ToArray())
                        if (c.m_Started && Runs(c)) Send(c, "FixedUpdate");
                }
                finally { Time.s_InFixedStep = false; }
            }
            // Start for scripts that are active and enabled and have not started yet.
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Started || !(c is MonoBehaviour) || !Runs(c)) continue;
                c.m_Started = true;
                Send(c, "Start");
            }
            foreach (Component c in s_Components.ToArray())
                if (c.m_Started && Runs(c)) Send(c, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || c.m_GameObject.m_Destroyed) continue;
                if (!(c is MonoBehaviour) && IsEnabled(c) && c.m_GameObject.activeInHierarchy) c.EngineUpdate(Time.deltaTime);
            }
            foreach (Component c in s_Components.ToArray())
                if (c.m_Started && Runs(c)) Send(c, "LateUpdate");
            ProcessDestroys();
            RunCoroutines(true);
            ProcessDestroys();
        }

        static bool Runs(Component c)
        {
            return !c.m_Destroyed && c.m_OnEnableCalled && ((Behaviour)c).m_Enabled && c.m_GameObject.activeInHierarchy;
        }

        // ---------- coroutines ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_LastStepFrame = Time.frameCount;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch { Finish(c); throw; }
            if (c.m_Done) return; // stopped from inside
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            c.m_WaitingOn = null;
            if (y is WaitForSeconds) { c.m_WaitKind = 1; c.m_ResumeAt = Time.time + ((WaitForSeconds)y).m_Seconds; }
            else if (y is WaitForEndOfFrame) c.m_WaitKind = 2;
            else if (y is Coroutine) { c.m_WaitKind = 3; c.m_WaitingOn = (Coroutine)y; }
            else if (y is IEnumerator)
            {
                Coroutine child = StartCoroutine(c.m_Owner, (IEnumerator)y, null);
                if (child == null) { c.m_WaitKind = 0; return; }
                child.m_Parent = c;
                c.m_WaitKind = 3;
                c.m_WaitingOn = child;
                if (child.m_Done && !c.m_Done) Step(c);
            }
            else c.m_WaitKind = 0;
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
            // Resume, in the same frame, the routines that waited on this one.
            foreach (Coroutine w in s_Coroutines.ToArray())
                if (!w.m_Done && w.m_WaitKind == 3 && w.m_WaitingOn == c) Step(w);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { Stop(c); continue; }
                bool due;
                if (endOfFrame) due = c.m_WaitKind == 2;
                else if (c.m_WaitKind == 0) due = c.m_LastStepFrame < Time.frameCount;
                else if (c.m_WaitKind == 1) due = c.m_LastStepFrame < Time.frameCount && Time.time >= c.m_ResumeAt;
                else if (c.m_WaitKind == 3) due = c.m_WaitingOn.m_Done && c.m_LastStepFrame < Time.frameCount;
                else due = false;
                if (due) Step(c);
            }
        }

        static void Stop(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            s_Coroutines.Remove(c);
            // A nested enumerator run for this routine stops with it.
            foreach (Coroutine k in s_Coroutines.ToArray())
                if (k.m_Parent == c) Stop(k);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && match(c)) Stop(c);
        }

        // ---------- Invoke ----------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.owner == (object)owner && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.time < e.at) continue;
                if (e.repeat > 0f) e.at += e.repeat; else s_Invokes.Remove(e);
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); continue; }
                object r = Call(m, e.owner, null);
                if (r is IEnumerator && e.owner.m_GameObject.activeInHierarchy) StartCoroutine(e.owner, (IEnumerator)r, null);
            }
        }

        // ---------- Destroy ----------

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            foreach (var p in s_PendingDestroy) if (ReferenceEquals(p.Key, obj)) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                int idx = s_PendingDestroy.FindIndex(p => Time.time >= p.Value);
                if (idx < 0) return;
                Object o = s_PendingDestroy[idx].Key;
                s_PendingDestroy.RemoveAt(idx);
                DestroyImmediate(o);
            }
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            Transform tr = obj as Transform;
            if (tr != null) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = Subtree(go, true);
            // Messages first (parents before children), then detach and mark destroyed.
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed) DestroyComponent(c);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            try
            {
                Deactivate(c);
                if (mb != null && c.m_Awoken) Send(c, "OnDestroy");
            }
            finally
            {
                if (mb != null) { StopCoroutines(mb, x => true); CancelInvoke(mb, null); }
                c.m_Destroyed = true;
                s_Components.Remove(c);
                c.OnRemoved();
            }
        }

        // ---------- Instantiate ----------

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            if (srcGo == null) srcGo = srcComp.m_GameObject;

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<GameObject> srcAll = Subtree(srcGo, true);
            // 1. objects and transforms, inactive at first so nothing wakes up before all is copied.
            foreach (GameObject s in srcAll)
            {
                GameObject d = new GameObject(s == srcGo ? s.name + "(Clone)" : s.name, true);
                d.m_ActiveSelf = false;
                d.tag = s.tag;
                d.layer = s.layer;
                d.hideFlags = s.hideFlags;
                map[s] = d;
                map[s.m_Transform] = d.m_Transform;
                d.m_Transform.localPosition = s.m_Transform.localPosition;
                d.m_Transform.localRotation = s.m_Transform.localRotation;
                d.m_Transform.localScale = s.m_Transform.localScale;
                if (s != srcGo)
                {
                    Transform dp = (Transform)map[s.m_Transform.m_Parent];
                    d.m_Transform.m_Parent = dp;
                    dp.m_Children.Add(d.m_Transform);
                }
            }
            // 2. components (created first, fields copied once every target exists).
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            foreach (GameObject s in srcAll)
            {
                GameObject d = (GameObject)map[s];
                foreach (Component sc in s.m_Components)
                {
                    if (sc is Transform || sc.m_Destroyed) continue;
                    Component dc = CreateComponent(sc.GetType(), d);
                    d.m_Components.Add(dc);
                    s_Components.Add(dc);
                    map[sc] = dc;
                    pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
                }
            }
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
                Behaviour sb = p.Key as Behaviour;
                if (sb != null) ((Behaviour)p.Value).m_Enabled = sb.m_Enabled;
                p.Value.OnAttached();
            }
            // 3. place the root.
            GameObject root = (GameObject)map[srcGo];
            root.m_IsPrefabInstanceRoot = srcGo.m_IsAsset;
            Transform rt = root.m_Transform;
            if (parent != null)
            {
                if (position.HasValue || worldSpace)
                {
                    Vector3 wp = position.HasValue ? position.Value : srcGo.m_Transform.position;
                    Quaternion wr = rotation.HasValue ? rotation.Value : srcGo.m_Transform.rotation;
                    rt.m_Parent = parent; parent.m_Children.Add(rt);
                    rt.position = wp; rt.rotation = wr;
                }
                else { rt.m_Parent = parent; parent.m_Children.Add(rt); }
            }
            else
            {
                rt.localPosition = position.HasValue ? position.Value : srcGo.m_Transform.position;
                rt.localRotation = rotation.HasValue ? rotation.Value : srcGo.m_Transform.rotation;
            }
            // 4. restore active flags, then wake the copy up.
            foreach (GameObject s in srcAll) if (s != srcGo) ((GameObject)map[s]).m_ActiveSelf = s.m_ActiveSelf;
            if (srcGo.m_ActiveSelf) root.SetActive(true);
            return srcComp != null ? map[srcComp] : root;
        }

        static readonly Type[] s_EngineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && Array.IndexOf(s_EngineBases, t) < 0; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, t)) continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
                }
        }

        // As Unity's serializer does for a new script, serialized strings, arrays and lists are never null.
        static void FillSerializedDefaults(Component c)
        {
            for (Type t = c.GetType(); t != null && Array.IndexOf(s_EngineBases, t) < 0; t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine") continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, t) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        // Unity copies serialized fields: public or [SerializeField], not [NonSerialized]. The engine's own
        // built-in components (cameras, colliders...) keep all their state.
        static bool IsSerialized(FieldInfo f, Type declaring)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (declaring.Assembly == typeof(Object).Assembly && declaring.Namespace == "UnityEngine") return true;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object uo = v as Object;
            if (!ReferenceEquals(uo, null))
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 7) return v;
            if (t.IsArray)
            {
                Array a = (Array)v;
                // A multidimensional array gets a shallow copy here. Unity does not serialize such
                // arrays, so its clone does not carry them over.
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList src = (IList)v;
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object o in src) n.Add(CloneValue(o, map, depth + 1));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
            {
                object n = Activator.CreateInstance(t);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly) f.SetValue(n, CloneValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            // A value of a class without [Serializable], or of a System type such as a dictionary,
            // ends up shared between the original and the copy. Unity does not serialize such
            // fields, so its clone keeps what the script's own field initializer gave.
            return v;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
