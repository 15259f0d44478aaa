/*
 * Shows the outcome of a finished game and lets the player post its point gap to an online
 * leaderboard. Afficher and AfficherErreur first cancel any pending send, then fill the texts and
 * open the window. Publier builds the form from the pseudonym, marks the result as sending and
 * starts Envoyer, which posts it, records the outcome and invalidates the leaderboard tables
 * below. Resultat and requete are shared by these paths, and ActualiserBoutons follows each change
 * of sending state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Confirmation volontaire d'un classement en points.
/// </summary>
public class UI_PublicationScore : MonoBehaviour
{
    public ResultatScoreEnLigne Resultat { get; private set; }
    public GameObject fenetre;
    public Text bilan;
    public Text message;
    public InputField pseudo;
    public Button publier;
    public Button fermer;
    private UnityWebRequest requete;

    public bool Visible => fenetre != null && fenetre.activeSelf;

    private void Awake()
    {
        Transform panneau = fermer.transform.parent;
        // The scale is read before the layout helpers run and is handed to both of them.
        float échelle = panneau.localScale.x;
        UI_StyleBelote.Dimensionner(panneau, 1000f, 735f);
        UI_StyleBelote.PlacerActions(panneau, échelle, -210f, fermer.name, publier.name);
        UI_StyleBelote.NormaliserFenetre(panneau, échelle);
        fenetre.SetActive(false);
        publier.onClick.AddListener(Publier);
        fermer.onClick.AddListener(Fermer);
        pseudo.onEndEdit.AddListener(delegate { SauverPseudo(); });
    }

    private void SauverPseudo()
    {
        PlayerPrefs.SetString("ScoresEnLigne_Pseudo", pseudo.text.Trim());
        PlayerPrefs.Save();
    }

    public void Afficher(ResultatScoreEnLigne resultat)
    {
        Abandonner();
        // Format "+0;-0;0" gives positive gaps a sign: 120 shows "+120", -35 shows "-35", zero
        // shows "0".
        Resultat = resultat; bilan.text = "Votre équipe (J1 et J3) : " + resultat.Score
            + " points\nIA N2 (J2 et J4) : " + resultat.ScoreAdversaires
            + " points\nÉcart pour le classement : " + resultat.Difference.ToString("+0;-0;0");
        message.text = "Le classement utilise l'écart de points. Vous pouvez le publier.";
        Ouvrir();
        ActualiserBoutons();
    }
    public void AfficherErreur(string erreur)
    {
        Abandonner();
        bilan.text = "Partie en 5 000 points terminée"; message.text = erreur; Ouvrir();
        ActualiserBoutons();
    }
    private void Ouvrir()
    {
        // Score panels below this object, inactive ones included, are hidden so that only this
        // dialog shows.
        foreach (UI_PanelScore panneau in GetComponentsInChildren<UI_PanelScore>(true)) panneau.HidePanel();
        pseudo.text = PlayerPrefs.GetString("ScoresEnLigne_Pseudo", "");
        UI_FenetreAnimee.OuvrirDialogue(fenetre);
    }
    private void ActualiserBoutons()
    {
        // Publishing needs a result that is neither published nor being sent; closing is blocked
        // during a send, and the pseudonym is locked during a send or once published.
        bool envoi = Resultat != null && Resultat.EnvoiEnCours;
        publier.interactable = Resultat != null && !Resultat.Publie && !envoi; fermer.interactable = !envoi;
        pseudo.interactable = !envoi && (Resultat == null || !Resultat.Publie);
    }
    public void Fermer()
    {
        // Closing is refused while a send runs.
        if (Resultat != null && Resultat.EnvoiEnCours) return;
        SauverPseudo();
        fenetre.SetActive(false);
    }
    public void Abandonner()
    {
        // The request is aborted and the coroutine stopped before the result is told the send
        // failed, so Envoyer cannot report on it afterwards.
        if (requete != null) { requete.Abort(); requete.Dispose(); requete = null; }
        StopAllCoroutines(); if (Resultat != null) Resultat.TerminerEnvoi(false); Resultat = null;
        if (fenetre != null) fenetre.SetActive(false);
    }
    public void Publier()
    {
        if (Resultat == null || Resultat.EnvoiEnCours || Resultat.Publie) return;
        // An ArgumentException from Champs is taken as a missing pseudonym, and nothing is sent.
        Dictionary<string, string> champs; try { champs = Resultat.Champs(pseudo.text); }
        catch (ArgumentException) { message.text = "Saisissez votre pseudo avant de publier."; return; }
        if (!Resultat.CommencerEnvoi()) return;
        SauverPseudo(); ActualiserBoutons(); message.text = "Publication en cours…"; StartCoroutine(Envoyer(champs));
    }
    private IEnumerator Envoyer(Dictionary<string, string> champs)
    {
        using (UnityWebRequest request = CreerRequete(champs))
        {
            // The request is kept in requete so that Abandonner can abort it mid-flight.
            requete = request; yield return request.SendWebRequest();
            // ReponseValide gets the transfer outcome, the status code and the body text, which is
            // null when there is no download handler.
            bool réussi = ResultatScoreEnLigne.ReponseValide(request.result
                == UnityWebRequest.Result.Success, request.responseCode, request.downloadHandler == null ? null : request.downloadHandler.text);
            Resultat.TerminerEnvoi(réussi); requete = null;
            // Cached leaderboard tables are invalidated only after a confirmed post.
            if (réussi) foreach (HTMLTableFetcher tableau in GetComponentsInChildren<HTMLTableFetcher>(true)) tableau.InvaliderCache();
            message.text = réussi ? "Score publié ! L'écart de " + Resultat.Difference.ToString("+0;-0;0")
                + " points a été inscrit." : "Publication non confirmée. Vérifiez votre connexion et le classement avant de réessayer.";
            ActualiserBoutons();
        }
    }
    /// <summary>Création de la requête d'envoi du score.</summary>
    public static UnityWebRequest CreerRequete(Dictionary<string, string> champs)
    {
        UnityWebRequest requête = UnityWebRequest.Post(ResultatScoreEnLigne.Endpoint, champs);
        // The timeout is 20 seconds, and a redirect limit of 0 stops any redirect from being
        // followed.
        requête.timeout = 20; requête.redirectLimit = 0; return requête;
    }
    private void OnDestroy() { Abandonner(); }
}
