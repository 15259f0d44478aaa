// Stand-in for the iTween tween library (not iTween): the calls that the game's scripts make. Each tween is a
// component on its object that really moves or turns it over the given time, after the given delay.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds a tween component that waits out its delay, takes the start pose on its first
/// running frame, then eases to the target and removes itself.
/// </summary>
public sealed class iTween : MonoBehaviour
{
    string genre;
    bool local, relatif, demarre;
    float duree, delai, ecoule;
    string courbe;
    Vector3 depart, arrivee;
    Quaternion rotationDepart, rotationArrivee;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped here, whereas iTween's Hash logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Lancer(target, "move", args, false);
    public static void MoveBy(GameObject target, Hashtable args) => Lancer(target, "move", args, true);
    public static void RotateTo(GameObject target, Hashtable args) => Lancer(target, "rotate", args, false);
    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));

    public static void Stop(GameObject target) => Stop(target, null);

    // "move", "rotate", "scale"... as iTween names its kinds of tween; null stops them all.
    public static void Stop(GameObject target, string type)
    {
        foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
            if (tween.transform == target.transform && (type == null || tween.genre == type.ToLowerInvariant()))
            {
                tween.enabled = false;
                Destroy(tween);
            }
    }

    static void Lancer(GameObject cible, string genre, Hashtable args, bool relatif)
    {
        iTween tween = cible.AddComponent<iTween>();
        tween.genre = genre;
        tween.relatif = relatif;
        tween.local = args["islocal"] is bool l && l;
        tween.duree = Nombre(args["time"], 1f);
        tween.delai = Nombre(args["delay"], 0f);
        tween.courbe = (args["easetype"] as string ?? "easeOutExpo").ToLowerInvariant();
        Vector3 valeur = args["position"] is Vector3 p ? p : args["rotation"] is Vector3 r ? r : Vector3.zero;
        if (relatif) valeur = new Vector3(Nombre(args["x"], 0f), Nombre(args["y"], 0f), Nombre(args["z"], 0f));
        tween.arrivee = valeur;
    }

    static float Nombre(object valeur, float parDefaut) => valeur == null ? parDefaut : Convert.ToSingle(valeur);

    void Update()
    {
        if (delai > 0f) { delai -= Time.deltaTime; return; }
        if (!demarre) Commencer();
        ecoule += Time.deltaTime;
        float t = duree <= 0f ? 1f : Mathf.Clamp01(ecoule / duree);
        Appliquer(Courbe(t));
        if (t >= 1f) { enabled = false; Destroy(this); }
    }

    void Commencer()
    {
        demarre = true;
        if (genre == "rotate")
        {
            rotationDepart = local ? transform.localRotation : transform.rotation;
            rotationArrivee = Quaternion.Euler(arrivee.x, arrivee.y, arrivee.z);
            return;
        }
        depart = local ? transform.localPosition : transform.position;
        // MoveBy moves along the object's own axes, as iTween does by default.
        if (relatif) { arrivee = depart + (local ? transform.localRotation : transform.rotation) * arrivee; }
    }

    void Appliquer(float f)
    {
        if (genre == "rotate")
        {
            Quaternion q = Quaternion.Slerp(rotationDepart, rotationArrivee, f);
            if (local) transform.localRotation = q; else transform.rotation = q;
            return;
        }
        Vector3 p = depart + (arrivee - depart) * f;
        if (local) transform.localPosition = p; else transform.position = p;
    }

    float Courbe(float t)
    {
        // Only linear and easeInBack differ here; any other ease name, such as easeInOutQuad,
        // gives easeOutExpo, unlike iTween.
        switch (courbe)
        {
            case "linear": return t;
            case "easeinback": return t * t * (2.70158f * t - 1.70158f);
            default: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        }
    }
}
