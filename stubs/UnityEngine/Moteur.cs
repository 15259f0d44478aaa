// Stand-in for the Unity engine (not Unity): the frame runner that the host example and the tests drive, in place of
// the player loop and the loaded scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Moteur
    {
        static readonly List<GameObject> objets = new List<GameObject>();
        static readonly List<MonoBehaviour> comportements = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string nom, float quand)> invocations = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> aDetruire = new List<Object>();
        internal static readonly Dictionary<string, Object> ressources = new Dictionary<string, Object>();
        static readonly Stopwatch horloge = Stopwatch.StartNew();
        static bool sceneChargee;
        static int image;
        static double prochaineImage;
        internal static float moletteCourante, moletteEnAttente;
        internal static bool relacheCourant, relacheEnAttente;

        public static bool TempsReel;
        public static float PasImage = 1f / 60f;
        public static int LargeurEcran = 1920, HauteurEcran = 1080;
        public static string FichierPreferences = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "belote-preferences.json");
        public static string DossierDonnees = System.IO.Path.Combine(Environment.CurrentDirectory, "Assets");
        public static readonly Dictionary<string, string> Adresses = new Dictionary<string, string>();
        public static Vector2 PositionSouris;
        public static Collider ColliderSousPointeur;
        public static bool QuitterDemande { get; private set; }
        public static Action<string> Journal = ligne => Console.Error.WriteLine(ligne);
        public static Action<string> OuvertureUrl = url => Console.WriteLine("OpenURL " + url);

        public static void Reinitialiser()
        {
            objets.Clear(); comportements.Clear(); coroutines.Clear(); invocations.Clear(); aDetruire.Clear(); ressources.Clear();
            sceneChargee = false; QuitterDemande = false; image = 0;
            moletteCourante = moletteEnAttente = 0; relacheCourant = relacheEnAttente = false;
            PositionSouris = Vector2.zero; ColliderSousPointeur = null;
            Time.Reinitialiser();
            PlayerPrefs.Oublier();
            RenderSettings.skybox = null;
            AudioListener.pause = false;
        }

        public static void EnregistrerRessource(string chemin, Object objet)
        {
            ressources[chemin] = objet;
            if (objet is GameObject go)
                foreach (Transform t in go.t.Descendance()) { t.go.ressource = true; t.go.vivant = false; }
        }

        public static void ChargerScene()
        {
            sceneChargee = true;
            List<GameObject> scene = ObjetsDeScene().ToList();
            foreach (GameObject go in scene) go.vivant = true;
            foreach (GameObject go in scene)
                foreach (Component c in go.composants.ToArray())
                    if (c is MonoBehaviour mb) Actualiser(mb);
            // Only methods in an assembly named Assembly-CSharp are run here, while Unity also
            // runs RuntimeInitializeOnLoadMethod methods found in other script assemblies.
            Assembly jeu = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Assembly-CSharp");
            if (jeu == null) return;
            foreach (Type type in jeu.GetTypes())
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attribut = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attribut != null && attribut.type == RuntimeInitializeLoadType.AfterSceneLoad) Appeler(null, m);
                }
        }

        public static void Image()
        {
            if (TempsReel)
            {
                double attente = prochaineImage - horloge.Elapsed.TotalSeconds;
                if (attente > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(attente));
                prochaineImage = Math.Max(prochaineImage, horloge.Elapsed.TotalSeconds - PasImage) + PasImage;
            }
            image++;
            Time.Avancer(PasImage);
            moletteCourante = moletteEnAttente; moletteEnAttente = 0;
            relacheCourant = relacheEnAttente; relacheEnAttente = false;

            foreach (MonoBehaviour mb in comportements.ToArray())
                if (mb.active && !mb.demarre && !mb.detruit) { mb.demarre = true; Appeler(mb, "Start"); }
            foreach (MonoBehaviour mb in comportements.ToArray())
                if (mb.active && mb.demarre && !mb.detruit) Appeler(mb, "Update");

            foreach (var inv in invocations.ToArray())
                if (Time.time >= inv.quand)
                {
                    invocations.Remove(inv);
                    if (!inv.mb.detruit) Appeler(inv.mb, inv.nom);
                }

            foreach (Coroutine c in coroutines.ToArray())
                if (!c.fini && c.image < image && Pret(c)) Pas(c);
            coroutines.RemoveAll(c => c.fini);

            foreach (MonoBehaviour mb in comportements.ToArray())
                if (mb.active && mb.demarre && !mb.detruit) Appeler(mb, "LateUpdate");

            while (aDetruire.Count > 0)
            {
                Object o = aDetruire[0];
                aDetruire.RemoveAt(0);
                DetruireMaintenant(o);
            }
        }

        public static void Avancer(float secondes)
        {
            float fin = Time.unscaledTime + secondes;
            while (Time.unscaledTime < fin && !QuitterDemande) Image();
        }

        public static bool Jusqua(Func<bool> condition, float secondesMax)
        {
            float fin = Time.unscaledTime + secondesMax;
            while (!condition() && Time.unscaledTime < fin && !QuitterDemande) Image();
            return condition();
        }

        public static void Molette(float delta) => moletteEnAttente += delta;
        public static void RelacherBoutonGauche() => relacheEnAttente = true;

        public static bool Cliquer(Selectable element)
        {
            if (element == null || !element.gameObject.activeInHierarchy || !element.IsInteractable()) return false;
            if (!(element is Button) && !(element is Toggle)) return false;
            // As in Unity's event system, an exception in a handler is logged and the game goes on.
            try
            {
                if (element is Button bouton) bouton.onClick.Invoquer();
                else ((Toggle)element).isOn = !((Toggle)element).isOn;
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        public static void Saisir(InputField champ, string texte)
        {
            champ.text = texte;
            try { champ.onEndEdit.Invoquer(texte); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static Material Materiau(string nom) => new Material(nom);

        // A blank sprite of that size, as an imported texture would give.
        public static Sprite Vignette(string nom, int largeur, int hauteur)
            => new Sprite { nom = nom, tex = new Texture2D(largeur, hauteur, TextureFormat.RGB24, false), zone = new Rect(0f, 0f, largeur, hauteur) };

        // ---- what the stand-in's own classes call ----

        internal static IEnumerable<GameObject> ObjetsDeScene() => objets.Where(go => !go.detruit && !go.ressource).ToArray();

        internal static void Enregistrer(GameObject go) { objets.Add(go); go.vivant = sceneChargee; }

        internal static void Suivre(MonoBehaviour mb) => comportements.Add(mb);

        // Awake once the object is live and active; OnEnable/OnDisable as the behaviour comes in and out of play.
        internal static void Actualiser(MonoBehaviour mb)
        {
            if (mb.detruit || mb.go == null) return;
            if (!mb.eveille && mb.go.vivant && mb.go.activeInHierarchy) { mb.eveille = true; Appeler(mb, "Awake"); }
            bool doit = !mb.detruit && mb.eveille && mb.actif && mb.go.vivant && mb.go.activeInHierarchy;
            if (doit && !mb.active) { mb.active = true; Appeler(mb, "OnEnable"); }
            else if (!doit && mb.active) { mb.active = false; Appeler(mb, "OnDisable"); }
        }

        internal static void ActualiserHierarchie(GameObject go)
        {
            foreach (Transform t in go.t.Descendance().ToArray())
                foreach (Component c in t.go.composants.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        Actualiser(mb);
                        if (!t.go.activeInHierarchy) ArreterTout(mb);
                    }
        }

        // A copy made by Instantiate comes into play once all its components are filled.
        internal static void Vivifier(GameObject racine)
        {
            foreach (Transform t in racine.t.Descendance()) { Enregistrer(t.go); }
            foreach (Transform t in racine.t.Descendance().ToArray())
                foreach (Component c in t.go.composants.ToArray())
                    if (c is MonoBehaviour mb) Actualiser(mb);
        }

        static void Appeler(MonoBehaviour mb, string nom)
        {
            MethodInfo m = Reflexion.Message(mb.GetType(), nom);
            if (m != null) Appeler(mb, m);
        }

        static void Appeler(MonoBehaviour mb, MethodInfo m)
        {
            object retour;
            try { retour = m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (retour is IEnumerator routine && mb != null) mb.StartCoroutine(routine);
        }

        internal static Coroutine Demarrer(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { proprietaire = mb };
            c.pile.Push(routine);
            coroutines.Add(c);
            Pas(c);
            return c;
        }

        static void Pas(Coroutine c)
        {
            while (!c.fini)
            {
                if (c.pile.Count == 0) { c.fini = true; return; }
                IEnumerator e = c.pile.Peek();
                bool suite;
                try { suite = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Arreter(c); return; }
                if (c.fini) return;
                if (!suite) { c.pile.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator sous) { c.pile.Push(sous); continue; }
                c.attente = y; c.image = image;
                if (y is WaitForSeconds w) c.reveil = Time.time + w.secondes;
                else if (y is WaitForSecondsRealtime r) c.reveil = Time.realtimeSinceStartup + r.secondes;
                return;
            }
        }

        static bool Pret(Coroutine c)
        {
            switch (c.attente)
            {
                case WaitForSeconds _: return Time.time >= c.reveil;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= c.reveil;
                case Coroutine autre: return autre.fini;
                case AsyncOperation op: return op.isDone;
                // Any other yielded object, null included, resumes on the next frame here, without
                // the special timing Unity gives to instructions such as WaitForEndOfFrame.
                default: return true;
            }
        }

        // Stopping a coroutine disposes its iterators, which runs their finally blocks.
        internal static void Arreter(Coroutine c)
        {
            if (c.fini) return;
            c.fini = true;
            while (c.pile.Count > 0)
            {
                try { (c.pile.Pop() as IDisposable)?.Dispose(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        internal static void ArreterTout(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.proprietaire == mb) Arreter(c);
        }

        internal static void Programmer(MonoBehaviour mb, string nom, float delai) => invocations.Add((mb, nom, Time.time + delai));

        /// <summary>
        /// A Transform passed here is queued and later dropped without any message, while Unity
        /// refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void Detruire(Object o)
        {
            if (Object.EstNul(o)) return;
            if (o is GameObject || o is Component) { if (!aDetruire.Contains(o)) aDetruire.Add(o); }
            else o.detruit = true;
        }

        static void DetruireMaintenant(Object o)
        {
            if (o.detruit) return;
            if (o is GameObject go)
            {
                Transform[] tous = go.t.Descendance().ToArray();
                var mbs = tous.SelectMany(t => t.go.composants.OfType<MonoBehaviour>()).ToArray();
                foreach (MonoBehaviour mb in mbs)
                {
                    if (mb.active) { mb.active = false; Appeler(mb, "OnDisable"); }
                    ArreterTout(mb);
                }
                foreach (MonoBehaviour mb in mbs) if (mb.eveille) Appeler(mb, "OnDestroy");
                foreach (Transform t in tous)
                {
                    t.go.detruit = true;
                    foreach (Component c in t.go.composants) c.detruit = true;
                    objets.Remove(t.go);
                }
                foreach (MonoBehaviour mb in mbs) comportements.Remove(mb);
                go.t.parentT?.enfants.Remove(go.t);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.active) { mb.active = false; Appeler(mb, "OnDisable"); }
                    ArreterTout(mb);
                    if (mb.eveille) Appeler(mb, "OnDestroy");
                    comportements.Remove(mb);
                }
                c.detruit = true;
                c.go.composants.Remove(c);
            }
        }

        internal static void Quitter()
        {
            foreach (MonoBehaviour mb in comportements.ToArray()) if (mb.eveille && !mb.detruit) Appeler(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitterDemande = true;
        }
    }
}
