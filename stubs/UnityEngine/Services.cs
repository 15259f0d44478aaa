// Stand-in for the Unity engine (not Unity): time, application, log, preferences, JSON, resources and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Stays equal to unscaledTime, so it only moves when the host advances time; Unity's
        /// realtimeSinceStartup follows the real clock, even while the game is paused.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        internal static void Avancer(float pas)
        {
            unscaledDeltaTime = pas; unscaledTime += pas;
            deltaTime = pas * timeScale; time += deltaTime;
        }

        internal static void Reinitialiser() { timeScale = 1f; deltaTime = time = unscaledDeltaTime = unscaledTime = 0f; }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed string here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version => "3.0.0";
        /// <summary>
        /// Always true here; Unity reports whether the player window has focus.
        /// </summary>
        public static bool isFocused => true;
        public static string dataPath => Moteur.DossierDonnees;
        public static string streamingAssetsPath => Path.Combine(Moteur.DossierDonnees, "StreamingAssets");
        public static string persistentDataPath => Path.GetDirectoryName(Path.GetFullPath(Moteur.FichierPreferences));
        public static void OpenURL(string url) => Moteur.OuvertureUrl(url);
        public static void Quit() => Moteur.Quitter();
    }

    public static class Debug
    {
        public static void Log(object message) => Moteur.Journal(Convert.ToString(message));
        public static void LogWarning(object message) => Moteur.Journal("[Avertissement] " + message);
        public static void LogError(object message) => Moteur.Journal("[Erreur] " + message);
        internal static void LogException(Exception e) => Moteur.Journal("[Exception] " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    // Kept in one JSON file whose path is Moteur.FichierPreferences; written by Save and on quit.
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> valeurs;
        static string fichierLu;

        static Dictionary<string, JsonElement> Valeurs()
        {
            if (valeurs != null && fichierLu == Moteur.FichierPreferences) return valeurs;
            fichierLu = Moteur.FichierPreferences;
            valeurs = new Dictionary<string, JsonElement>();
            try
            {
                if (File.Exists(fichierLu))
                    valeurs = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(fichierLu)) ?? valeurs;
            }
            catch (Exception e) when (e is IOException || e is JsonException) { Debug.LogWarning("PlayerPrefs illisibles: " + e.Message); }
            return valeurs;
        }

        internal static void Oublier() { valeurs = null; fichierLu = null; }

        public static int GetInt(string key, int defaultValue)
            => Valeurs().TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        public static string GetString(string key, string defaultValue)
            => Valeurs().TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetInt(string key, int value) => Valeurs()[key] = JsonSerializer.SerializeToElement(value);
        public static void SetString(string key, string value) => Valeurs()[key] = JsonSerializer.SerializeToElement(value);

        public static void Save()
        {
            var donnees = Valeurs();
            string dossier = Path.GetDirectoryName(Path.GetFullPath(Moteur.FichierPreferences));
            Directory.CreateDirectory(dossier);
            File.WriteAllText(Moteur.FichierPreferences, JsonSerializer.Serialize(donnees));
        }
    }

    // Fills the public and [SerializeField] fields of a [Serializable] class, as Unity's JsonUtility.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return default;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json);
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                return (T)Lire(doc.RootElement, typeof(T));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static object Lire(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt32());
            if (type.IsPrimitive || type == typeof(decimal))
                return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), type) : Activator.CreateInstance(type);
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var liste = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray()) liste.Add(Lire(x, element));
                if (!type.IsArray) return liste;
                Array tableau = Array.CreateInstance(element, liste.Count);
                liste.CopyTo(tableau, 0);
                return tableau;
            }
            if (e.ValueKind != JsonValueKind.Object) return type.IsValueType ? Activator.CreateInstance(type) : null;
            object o = Activator.CreateInstance(type, true);
            // Nested class fields are filled whether or not their type carries [Serializable],
            // unlike Unity, which leaves out fields of custom classes that lack that attribute.
            foreach (FieldInfo f in Copie.ChampsSerialises(type))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(o, Lire(v, f.FieldType));
            return o;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
            => Moteur.ressources.TryGetValue(path, out Object o) ? o as T : null;
    }

    // Instantiate: a copy of the hierarchy and of the components' serialised fields, references inside the copy remapped.
    static class Copie
    {
        internal static IEnumerable<FieldInfo> ChampsSerialises(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static IEnumerable<FieldInfo> ChampsCopies(Type type)
        {
            if (type.Assembly != typeof(Copie).Assembly) return ChampsSerialises(type);
            var champs = new List<FieldInfo>();
            for (Type t = type; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                champs.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return champs;
        }

        internal static T Instancier<T>(T original, Transform parent, bool espaceMonde) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return (T)original.Cloner();
            var table = new Dictionary<Object, Object>();
            GameObject copie = CopierObjet(source, null, table);
            copie.nom = source.nom + "(Clone)";
            Transform t = copie.t;
            if (parent == null || espaceMonde) { t.position = source.t.position; t.rotation = source.t.rotation; }
            if (parent != null) t.SetParent(parent, espaceMonde);
            foreach (var paire in table.ToArray())
                if (paire.Key is Component c && !(c is Transform)) CopierChamps(c, (Component)paire.Value, table);
            Moteur.Vivifier(copie);
            return (T)table[original];
        }

        static GameObject CopierObjet(GameObject source, Transform parent, Dictionary<Object, Object> table)
        {
            var copie = new GameObject(source.nom, false) { actifPropre = source.actifPropre };
            table[source] = copie;
            if (source.t is RectTransform) copie.t.Remplacer(new RectTransform());
            table[source.t] = copie.t;
            foreach (FieldInfo f in ChampsCopies(source.t.GetType()))
                if (f.Name != nameof(Transform.parentT) && f.Name != nameof(Transform.enfants)) f.SetValue(copie.t, f.GetValue(source.t));
            if (parent != null) { copie.t.parentT = parent; parent.enfants.Add(copie.t); }
            foreach (Component c in source.composants)
            {
                if (c is Transform || c.detruit) continue;
                var nouveau = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)nouveau).actif = b.actif;
                copie.Attacher(nouveau);
                table[c] = nouveau;
            }
            foreach (Transform enfant in source.t.enfants) CopierObjet(enfant.go, copie.t, table);
            return copie;
        }

        static void CopierChamps(Component source, Component cible, Dictionary<Object, Object> table)
        {
            foreach (FieldInfo f in ChampsCopies(source.GetType()))
                f.SetValue(cible, Valeur(f.GetValue(source), table));
        }

        static object Valeur(object v, Dictionary<Object, Object> table)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return table.TryGetValue(o, out Object copie) ? copie : o;
                // An event field gets a new, empty event, so listeners set on the original are not
                // carried over; Unity's Instantiate copies the persistent listeners of a
                // UnityEvent.
                case Events.UnityEvent _: return Activator.CreateInstance(v.GetType());
                case Array tableau:
                    Array nouveau = (Array)tableau.Clone();
                    for (int i = 0; i < nouveau.Length; i++) nouveau.SetValue(Valeur(tableau.GetValue(i), table), i);
                    return nouveau;
                case IList liste when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copieListe = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in liste) copieListe.Add(Valeur(x, table));
                    return copieListe;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>)) return Activator.CreateInstance(type);
            if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copie = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in ChampsSerialises(type)) f.SetValue(copie, Valeur(f.GetValue(v), table));
                return copie;
            }
            // Any other value is shared by reference, so a public field holding a Dictionary, or
            // an instance of a class without [Serializable], points at the same object in the
            // original and the clone; Unity does not serialize such fields, and its clone keeps
            // whatever its own field initializer gives.
            return v;
        }
    }
}
