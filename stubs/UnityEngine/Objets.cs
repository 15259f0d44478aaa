// Stand-in for the Unity engine (not Unity): objects, components, the transform hierarchy, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum FindObjectsInactive { Include = 1 }
    public enum Space { Self = 1 }

    public class Object
    {
        internal bool detruit;
        internal string nom = "";

        /// <summary>
        /// Reading or writing the name of a destroyed object still works here, where Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public virtual string name { get => nom; set => nom = value; }

        internal static bool EstNul(Object o) => ReferenceEquals(o, null) || o.detruit;
        public static implicit operator bool(Object o) => !EstNul(o);
        public static bool operator ==(Object a, Object b)
        {
            bool na = EstNul(a), nb = EstNul(b);
            return na || nb ? na && nb : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && EstNul(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => nom;

        public static void Destroy(Object o) => Moteur.Detruire(o);

        /// <summary>
        /// Only components are matched, so asking for GameObject gives null here, unlike Unity,
        /// which can find GameObjects this way.
        /// </summary>
        public static T FindAnyObjectByType<T>() where T : Object
        {
            foreach (GameObject go in Moteur.ObjetsDeScene())
                if (go.activeInHierarchy)
                    foreach (Component c in go.composants)
                        if (c is T t) return t;
            return null;
        }

        /// <summary>
        /// Only components are matched, so GameObject gives an empty array, and there is no
        /// FindObjectsSortMode argument, which Unity's overloads require.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactifs) where T : Object
        {
            var trouves = new List<T>();
            foreach (GameObject go in Moteur.ObjetsDeScene())
                if (inactifs == FindObjectsInactive.Include || go.activeInHierarchy)
                    foreach (Component c in go.composants)
                        if (c is T t) trouves.Add(t);
            return trouves.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Copie.Instancier(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copie.Instancier(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
            => Copie.Instancier(original, parent, instantiateInWorldSpace);

        internal virtual Object Cloner() => (Object)MemberwiseClone();
    }

    public sealed class GameObject : Object
    {
        internal Transform t;
        internal readonly List<Component> composants = new List<Component>();
        internal bool actifPropre = true, vivant, ressource;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components) AjouterComposant(type);
        }

        internal GameObject(string name, bool enScene)
        {
            nom = name;
            Attacher(new Transform());
            if (enScene) Moteur.Enregistrer(this);
        }

        internal void Attacher(Component c)
        {
            c.go = this;
            if (c is Transform tr) { t = tr; composants.Insert(0, tr); }
            else composants.Add(c);
            if (c is MonoBehaviour mb) Moteur.Suivre(mb);
        }

        public Transform transform => t;
        public bool activeSelf => actifPropre;
        public bool activeInHierarchy => actifPropre && (t.parentT == null || t.parentT.go.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (actifPropre == value) return;
            actifPropre = value;
            Moteur.ActualiserHierarchie(this);
        }

        public T AddComponent<T>() where T : Component => (T)AjouterComposant(typeof(T));

        internal Component AjouterComposant(Type type)
        {
            if (type == typeof(Transform)) return t;
            if (type == typeof(RectTransform) || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) || type == typeof(Canvas))
                if (!(t is RectTransform)) t.Remplacer(new RectTransform());
            if (type == typeof(RectTransform)) return t;
            var c = (Component)Activator.CreateInstance(type, true);
            Attacher(c);
            if (c is MonoBehaviour mb) Moteur.Actualiser(mb);
            return c;
        }

        public T GetComponent<T>() => t.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => t.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => t.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => t.GetComponentsInChildren<T>(includeInactive);
        public bool TryGetComponent<T>(out T component) => t.TryGetComponent(out component);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            int recus = 0;
            foreach (Component c in composants.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.detruit) continue;
                MethodInfo m = Reflexion.Methode(mb.GetType(), methodName, value);
                if (m == null) continue;
                recus++;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                object retour;
                try { retour = m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); continue; }
                if (retour is IEnumerator routine) mb.StartCoroutine(routine);
            }
            if (recus == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string[] segments = name.Trim('/').Split('/');
            foreach (GameObject go in Moteur.ObjetsDeScene())
            {
                if (!go.activeInHierarchy || go.nom != segments[0]) continue;
                if (name.StartsWith("/") && go.t.parentT != null) continue;
                Transform trouve = segments.Length == 1 ? go.t : go.t.Find(string.Join("/", segments, 1, segments.Length - 1));
                if (trouve != null && trouve.go.activeInHierarchy) return trouve.go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.t;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>()
        {
            foreach (Component c in go.composants) if (c is T t && !c.detruit) return t;
            return default;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in go.composants)
                for (Type ty = c.GetType(); ty != null; ty = ty.BaseType)
                    if (ty.Name == type) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] tous = GetComponentsInChildren<T>(includeInactive);
            return tous.Length > 0 ? tous[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var trouves = new List<T>();
            foreach (Transform tr in transform.Descendance())
                if (includeInactive || tr.go.activeInHierarchy)
                    foreach (Component c in tr.go.composants)
                        if (c is T t && !c.detruit) trouves.Add(t);
            return trouves.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform tr = transform; tr != null; tr = tr.parentT)
                if (tr.go.activeInHierarchy || tr == transform)
                {
                    T t = tr.GetComponent<T>();
                    if (t != null) return t;
                }
            return default;
        }

        public void SendMessage(string methodName) => go.SendMessage(methodName);
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> enfants = new List<Transform>();
        internal Vector3 posLocale;
        internal Quaternion rotLocale = Quaternion.identity;
        internal Vector3 echelleLocale = Vector3.one;

        internal virtual Vector3 PositionLocale { get => posLocale; set => posLocale = value; }

        // Unity turns a Transform into a RectTransform when a UI component arrives.
        internal void Remplacer(Transform nouveau)
        {
            nouveau.go = go;
            nouveau.parentT = parentT;
            nouveau.posLocale = posLocale; nouveau.rotLocale = rotLocale; nouveau.echelleLocale = echelleLocale;
            nouveau.enfants.AddRange(enfants);
            foreach (Transform e in enfants) e.parentT = nouveau;
            if (parentT != null) parentT.enfants[parentT.enfants.IndexOf(this)] = nouveau;
            go.composants[0] = nouveau;
            go.t = nouveau;
            detruit = true;
        }

        internal IEnumerable<Transform> Descendance()
        {
            yield return this;
            foreach (Transform e in enfants.ToArray())
                foreach (Transform d in e.Descendance()) yield return d;
        }


        public Transform parent => parentT;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, echelle = lossyScale;
            Quaternion rot = rotation;
            bool avant = go.activeInHierarchy;
            if (parentT != null) parentT.enfants.Remove(this);
            parentT = p;
            if (p != null) p.enfants.Add(this);
            if (worldPositionStays)
            {
                rotLocale = p == null ? rot : Quaternion.Inverse(p.rotation) * rot;
                Vector3 pe = p == null ? Vector3.one : p.lossyScale;
                echelleLocale = new Vector3(Diviser(echelle.x, pe.x), Diviser(echelle.y, pe.y), Diviser(echelle.z, pe.z));
                position = pos;
            }
            if (avant != go.activeInHierarchy) Moteur.ActualiserHierarchie(go);
        }

        static float Diviser(float a, float b) => Math.Abs(b) < 1e-8f ? a : a / b;

        public Transform GetChild(int index) => enfants[index];

        public Transform Find(string n)
        {
            Transform courant = this;
            foreach (string segment in n.Split('/'))
            {
                Transform suivant = null;
                foreach (Transform e in courant.enfants) if (e.go.nom == segment) { suivant = e; break; }
                if (suivant == null) return null;
                courant = suivant;
            }
            return courant;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform tr = this; tr != null; tr = tr.parentT) if (tr == p) return true;
            return false;
        }

        public void SetAsFirstSibling() { if (parentT != null) { parentT.enfants.Remove(this); parentT.enfants.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentT != null) { parentT.enfants.Remove(this); parentT.enfants.Add(this); } }

        public Vector3 localPosition { get => PositionLocale; set => PositionLocale = value; }
        public Quaternion localRotation { get => rotLocale; set => rotLocale = value; }
        public Vector3 localScale { get => echelleLocale; set => echelleLocale = value; }

        public Vector3 position
        {
            get => parentT == null ? PositionLocale : parentT.TransformPoint(PositionLocale);
            set => PositionLocale = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? rotLocale : parentT.rotation * rotLocale;
            set => rotLocale = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 lossyScale => parentT == null ? echelleLocale : Vector3.Scale(parentT.lossyScale, echelleLocale);
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = PositionLocale + rotLocale * Vector3.Scale(echelleLocale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = rotLocale * Vector3.Scale(echelleLocale, v);
            return parentT == null ? r : parentT.TransformVector(r);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = (parentT == null ? p : parentT.InverseTransformPoint(p)) - PositionLocale;
            local = Quaternion.Inverse(rotLocale) * local;
            return new Vector3(Diviser(local.x, echelleLocale.x), Diviser(local.y, echelleLocale.y), Diviser(local.z, echelleLocale.z));
        }

        public void Translate(Vector3 translation, Space relativeTo)
            => position = position + (relativeTo == Space.Self ? rotation * translation : translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
    }

    public class Behaviour : Component
    {
        internal bool actif = true;
        public bool enabled
        {
            get => actif;
            set { if (actif == value) return; actif = value; if (this is MonoBehaviour mb) Moteur.Actualiser(mb); }
        }
        public bool isActiveAndEnabled => actif && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool eveille, active, demarre;

        public Coroutine StartCoroutine(IEnumerator routine) => Moteur.Demarrer(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Reflexion.Methode(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return r is IEnumerator e ? StartCoroutine(e) : null;
        }

        /// <summary>
        /// Only a Coroutine handle is accepted; Unity also has overloads taking the IEnumerator or
        /// the method name.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) Moteur.Arreter(routine); }
        public void StopAllCoroutines() => Moteur.ArreterTout(this);
        public void Invoke(string methodName, float time) => Moteur.Programmer(this, methodName, time);
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour proprietaire;
        internal readonly Stack<IEnumerator> pile = new Stack<IEnumerator>();
        internal object attente;
        internal float reveil;
        internal int image;
        internal bool fini;
    }

    public sealed class WaitForSeconds
    {
        internal float secondes;
        public WaitForSeconds(float seconds) { secondes = seconds; }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal float secondes;
        public WaitForSecondsRealtime(float time) { secondes = time; }
    }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    /// <summary>
    /// The header text is dropped here, while Unity's HeaderAttribute keeps it in its header field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    /// <summary>
    /// Only AfterSceneLoad exists here; Unity's enum also has BeforeSceneLoad and other stages, and
    /// its attribute also has a constructor without arguments that defaults to AfterSceneLoad.
    /// </summary>
    public enum RuntimeInitializeLoadType { AfterSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        internal RuntimeInitializeLoadType type;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { type = loadType; }
    }

    static class Reflexion
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags Drapeaux = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // With a value, a method of that name with one parameter that takes it, else one without parameter (the
        // value is dropped); without a value, a method without parameter.
        internal static MethodInfo Methode(Type type, string nom, object valeur)
        {
            MethodInfo sans = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Drapeaux))
                {
                    if (m.Name != nom) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (p.Length == 1 && valeur != null && p[0].ParameterType.IsInstanceOfType(valeur)) return m;
                    if (p.Length == 0 && sans == null) sans = m;
                }
            return sans;
        }

        // Unity's messages: a parameterless method of that name, public or not.
        internal static MethodInfo Message(Type type, string nom)
        {
            var cle = (type, nom);
            if (cache.TryGetValue(cle, out MethodInfo m)) return m;
            m = null;
            for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(nom, Drapeaux, null, Type.EmptyTypes, null);
            return cache[cle] = m;
        }
    }
}
