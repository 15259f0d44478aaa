/*
 * Fetches the belote ranking over HTTP in a coroutine, parses the JSON reply into a
 * ClassementBelote and keeps the last accepted one. Actualiser starts a fetch, FetchHTMLTable
 * waits for the request and hands the outcome to Reception, and Notifier updates the optional Text
 * and raises Modifie. Chargement and requete carry the in-flight state that the enable, disable
 * and destroy callbacks act on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HTMLTableFetcher : MonoBehaviour
{
    public Text tableText;

    public const string Endpoint = "https://scores.example/classementBelote.php";
    /// <summary>
    /// Starts far in the past so the 60 second freshness test in Actualiser cannot block;
    /// InvaliderCache restores this value.
    /// </summary>
    private float dernierSucces = -10000f;
    private UnityWebRequest requete;
    private bool reprise;

    public ClassementBelote DernierClassement { get; private set; }
    public bool Chargement { get; private set; }
    public bool Erreur { get; private set; }
    public event System.Action Modifie;

    public void InvaliderCache() => dernierSucces = -10000f;

    public void Actualiser(bool forcer = false)
    {
        // A fetch starts only when nothing is loading and the call is forced, no ranking is held
        // yet, or the last success is at least 60 seconds old.
        if (Chargement || (!forcer && DernierClassement != null &&
            Time.realtimeSinceStartup - dernierSucces < 60f)) return;
        Chargement = true; Erreur = false; Notifier();
        StartCoroutine(FetchHTMLTable());
    }

    private void Notifier()
    {
        if (tableText != null)
        {
            tableText.supportRichText = false;
            tableText.text = DernierClassement == null ? (Erreur ? "Scores indisponibles." : "Chargement des scores…")
                : "Classements du jour, de la semaine et de l’année disponibles.";
        }
        Modifie?.Invoke();
    }
    IEnumerator FetchHTMLTable()
    {
        using UnityWebRequest request = UnityWebRequest.Get(Endpoint);
        // requete is kept while the request is pending so OnDestroy and OnDisable can abort it.
        requete = request; request.timeout = 15;
        yield return request.SendWebRequest();
        requete = null;
        Reception(request.result == UnityWebRequest.Result.Success, request.responseCode, request.downloadHandler.text);
    }

    private void Reception(bool transportReussi, long codeHttp, string json)
    {
        bool succes = false;
        // A failed transport, a non-200 code, or a reply over 131072 characters skips parsing.
        // Parsing can also fail with an ArgumentException from JsonUtility or Valider. In each of
        // these cases the previous DernierClassement is kept and only Erreur is set.
        if (transportReussi && codeHttp == 200 && json != null && json.Length <= 131072)
        {
            try
            {
                ClassementBelote data = JsonUtility.FromJson<ClassementBelote>(json);
                ClassementBelote.Valider(data); DernierClassement = data;
                dernierSucces = Time.realtimeSinceStartup; succes = true;
            }
            catch (System.ArgumentException) { }
        }
        Chargement = false; Erreur = !succes; Notifier();
    }
    private void OnDestroy() { if (requete != null) { requete.Abort(); requete.Dispose(); requete = null; } }
    // Deactivation stops the coroutine: the request is dropped, and sent again on reactivation.
    private void OnDisable() { if (Chargement) { OnDestroy(); Chargement = false; reprise = true; } }
    private void OnEnable() { if (reprise) { reprise = false; Actualiser(true); } }
}
