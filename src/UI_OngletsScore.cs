/*
 * Builds a tabbed score panel at runtime on top of an existing UI_PanelScore, with one view for
 * the current game's scores, one for online rankings and one for the last trick played. Creer
 * attaches the component once, and Initialiser moves the panel's existing score widgets into the
 * game view, then creates the ranking view, the trick view and the tab buttons. AfficherVue
 * switches which view is active. The ranking view is refilled whenever the HTMLTableFetcher raises
 * Modifie, and the trick view is re-checked each LateUpdate while it is shown.
 * ConfigurerMultijoueur hides the online tab and takes trick data and player names from supplied
 * callbacks.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public sealed class UI_OngletsScore:MonoBehaviour{
	Text titreJour,titreSemaine,titreAnnee,statut;
	/// <summary>
	/// Ranking slots 0–2 hold the day's top three, 3–5 the week's top three, and 6 the single
	/// yearly best. The four trick arrays hold one row per card, in play order.
	/// </summary>
	readonly Text[]noms=new Text[7],ecarts=new Text[7],rangs=new Text[7],joueursPli=new Text[4],cartesPli=new Text[4];
	Button ongletPartie,ongletLigne,ongletPli,actualiser;
	Text textePartie,titrePli,atoutPli,gagnantPli,aucunPli;
	Game_Principale jeu;
	UI_PanelScore panneauScore;
	/// <summary>
	/// This is the trick last drawn. AfficherDernierPli compares it by reference, so the view is
	/// rebuilt only when a different object comes back.
	/// </summary>
	ReleveDernierPli pliAffiche;
	/// <summary>
	/// This is the Continue button's position after layout. It is restored in the online view and
	/// centred horizontally in the others.
	/// </summary>
	Vector2 positionContinuer;
	/// <summary>
	/// This is non-null only in multiplayer mode, where it replaces the local game as the trick
	/// source and blocks the online tab.
	/// </summary>
	Func<ReleveDernierPli>dernierPliEnLigne;
	Func<int,string>nomEnLigne;
	Font police;
	public bool EnLigne{get;private set;}
	public bool DernierPliAffiche{get;private set;}
	public HTMLTableFetcher Lecteur{get;private set;}
	public GameObject Partie{get;private set;}
	public GameObject Classements{get;private set;}
	public GameObject DetailDernierPli{get;private set;}

	/// <summary>
	/// If the panel already carries the component it is returned as is, so repeated calls never
	/// build the tabs twice.
	/// </summary>
	public static UI_OngletsScore Creer(UI_PanelScore panneau){
		UI_OngletsScore onglets=panneau.GetComponent<UI_OngletsScore>();
		if(onglets!=null)return onglets;
		onglets=panneau.gameObject.AddComponent<UI_OngletsScore>();
		onglets.Initialiser(panneau);
		return onglets;
	}
	/// <summary>
	/// Anchors and pivot are at the parent's centre, so x and y are offsets from that centre.
	/// </summary>
	RectTransform Rect(Transform parent,string nom,float x,float y,float w,float h){var go=new GameObject(nom,typeof(RectTransform));go.transform.SetParent(parent,false);RectTransform r=go.GetComponent<RectTransform>();r.pivot=r.anchorMax=r.anchorMin=new Vector2(.5f,.5f);r.anchoredPosition=new Vector2(x,y);r.sizeDelta=new Vector2(w,h);return r;}
	/// <summary>
	/// Rich text is off, so player names and scores are shown literally.
	/// </summary>
	Text Texte(Transform parent,string nom,string contenu,float x,float y,float w,float h,int taille,TextAnchor align=TextAnchor.MiddleCenter){Text t=Rect(parent,nom,x,y,w,h).gameObject.AddComponent<Text>();t.font=police;t.fontSize=taille;t.color=Color.white;t.alignment=align;t.text=contenu;t.supportRichText=false;t.raycastTarget=false;t.horizontalOverflow=HorizontalWrapMode.Wrap;t.verticalOverflow=VerticalWrapMode.Truncate;return t;}
	/// <summary>
	/// Every tab button sits at y=141 along the top of the panel, 36 high, with a label 20 narrower
	/// than the button.
	/// </summary>
	Button BoutonTexte(string nom,string contenu,float x,float w,out Text texte){RectTransform r=Rect(transform,nom,x,141,w,36);var image=r.gameObject.AddComponent<Image>();image.color=new Color(.04f,.08f,.04f,.65f);Button b=r.gameObject.AddComponent<Button>();b.targetGraphic=image;texte=Texte(r,"Label",contenu,0,0,w-20,32,22);return b;}

	void Initialiser(UI_PanelScore panneau){
		police=panneau.ZoneTexteNous.font;
		panneauScore=panneau;
		GameObject sceneJeu=GameObject.Find("SceneJeu");
		if(sceneJeu!=null)jeu=sceneJeu.GetComponent<Game_Principale>();
		// The game view is scaled to 90% so the relocated score columns fit under the tabs.
		RectTransform vuePartie=Rect(transform,"ScoresPartie",0,-20,1000,650);
		Partie=vuePartie.gameObject;vuePartie.localScale=new Vector3(.9f,.9f,1);
		foreach(string nom in new[]{"TextNous","TextEux","TitreDetails","Scroll View Nous","Scroll View Eux","Scroll View Details"}){
			// Widgets the panel lacks are skipped. Names containing "Details" go to x=238 with
			// width 390; names ending in "Nous" go to x=-330 and the rest to x=-86, both with
			// width 230. Vertical positions are kept.
			RectTransform original=transform.Find(nom)as RectTransform;if(original==null)continue;original.SetParent(vuePartie,false);bool details=nom.Contains("Details");float x=details?238:(nom.EndsWith("Nous")?-330:-86);original.anchoredPosition=new Vector2(x,original.anchoredPosition.y);original.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,details?390:230);
		}
		foreach(Text zone in new[]{panneau.ZoneTexteNous,panneau.ZoneTexteEux}){zone.horizontalOverflow=HorizontalWrapMode.Overflow;}
		RectTransform vueEnLigne=Rect(transform,"ScoresEnLigne",0,0,880,280);Classements=vueEnLigne.gameObject;
		titreJour=Texte(vueEnLigne,"TitreJour","Les 3 meilleurs du jour",-220,91,410,32,23);
		titreSemaine=Texte(vueEnLigne,"TitreSemaine","Les 3 meilleurs de la semaine",220,91,410,32,23);
		titreAnnee=Texte(vueEnLigne,"TitreAnnee","Le meilleur de l’année",0,-64,840,30,22);
		foreach(var titre in new[]{titreJour,titreSemaine,titreAnnee})titre.color=new Color(1,.82f,.4f,1);
		// Rows 0–2 go in the left column (x=-220) and rows 3–5 in the right column (x=220),
		// stepping down 35 from y=53, so i=4 lands at y=53-35=18. Row 6 is the wide yearly row at
		// y=-98.
		for(int i=0;i<7;i++){bool actuel=i==6;float colonne=i<3?-220:220;float y=actuel?-98:53-i%3*35;rangs[i]=Texte(vueEnLigne,"Rang"+i,"",actuel?-405:colonne-185,y,40,32,21,TextAnchor.MiddleLeft);noms[i]=Texte(vueEnLigne,"Pseudo"+i,"",actuel?-70:colonne-35,y,actuel?570:250,32,21,TextAnchor.MiddleLeft);noms[i].resizeTextForBestFit=false;ecarts[i]=Texte(vueEnLigne,"Ecart"+i,"",actuel?367:colonne+147,y,116,32,22,TextAnchor.MiddleRight);ecarts[i].horizontalOverflow=HorizontalWrapMode.Overflow;}
		statut=Texte(vueEnLigne,"Statut","",0,-128,840,22,16);
		RectTransform vuePli=Rect(transform,"DernierPli",0,0,880,280);DetailDernierPli=vuePli.gameObject;
		titrePli=Texte(vuePli,"TitrePli","",0,96,840,32,23);titrePli.color=new Color(1,.82f,.4f,1);
		atoutPli=Texte(vuePli,"AtoutPli","",0,66,840,24,18);
		aucunPli=Texte(vuePli,"AucunPli","Aucun pli terminé dans cette manche.",0,0,840,60,23);
		// The four trick rows step down 34 from y=30, so the last one sits at y=-72.
		for(int i=0;i<4;i++){float y=30-i*34;joueursPli[i]=Texte(vuePli,"Joueur"+i,"",-225,y,350,32,22,TextAnchor.MiddleLeft);cartesPli[i]=Texte(vuePli,"Carte"+i,"",185,y,430,32,24,TextAnchor.MiddleLeft);}
		gagnantPli=Texte(vuePli,"GagnantPli","",0,-119,840,30,21);gagnantPli.color=new Color(1,.82f,.4f,1);
		ongletPartie=BoutonTexte("OngletPartie","Partie en cours",-280,240,out textePartie);
		ongletLigne=BoutonTexte("OngletEnLigne","Scores en ligne",-20,240,out _);
		ongletPli=BoutonTexte("OngletDernierPli","Dernier pli",220,210,out _);
		actualiser=BoutonTexte("ActualiserClassement","Actualiser",0,208,out Text texteActualiser);
		// The refresh button shares the action row with Continue and then copies Continue's sprite
		// so the two match.
		UI_StyleBelote.PlacerActions(transform,panneau.OriginalScale.x,-213,new[]{"Button-Continue","ActualiserClassement"});
		RectTransform continuer=(RectTransform)transform.Find("Button-Continue");positionContinuer=continuer.anchoredPosition;
		Image styleActions=transform.Find("Button-Continue").GetComponent<Button>().targetGraphic as Image;((Image)actualiser.targetGraphic).sprite=styleActions.sprite;actualiser.targetGraphic.color=Color.white;
		UI_StyleBelote.TailleBouton(actualiser,panneau.OriginalScale.x);actualiser.gameObject.AddComponent<UI_SurvolBouton>();texteActualiser.rectTransform.sizeDelta=new Vector2(200,38);
		// An existing fetcher is reused if one is present, and OnDestroy removes the Modifie
		// handler.
		Lecteur=GetComponent<HTMLTableFetcher>();if(Lecteur==null)Lecteur=gameObject.AddComponent<HTMLTableFetcher>();Lecteur.Modifie+=AfficherDonnees;
		// The refresh button forces a reload (true), while opening the tab only requests one
		// (false).
		ongletPartie.onClick.AddListener(OuvrirPartie);ongletLigne.onClick.AddListener(OuvrirEnLigne);ongletPli.onClick.AddListener(OuvrirDernierPli);actualiser.onClick.AddListener(()=>Lecteur.Actualiser(true));
		OuvrirPartie();
	}
	internal void ConfigurerMultijoueur(Func<ReleveDernierPli>dernierPli,Func<int,string>nom){
		// In multiplayer mode the online tab is hidden and the other two tabs move closer together
		// to fill the gap.
		dernierPliEnLigne=dernierPli;nomEnLigne=nom;bool actif=dernierPli!=null;ongletLigne.gameObject.SetActive(!actif);
		textePartie.text=actif?"Manches et score":"Partie en cours";
		ongletPartie.transform.GetComponent<RectTransform>().anchoredPosition=new Vector2(actif?-126:-280,141);
		ongletPli.transform.GetComponent<RectTransform>().anchoredPosition=new Vector2(actif?120:220,141);
		OuvrirPartie();
	}
	public void OuvrirPartie(){AfficherVue(false,false);}
	/// <summary>
	/// This does nothing in multiplayer mode. It draws any cached ranking first, then asks for a
	/// non-forced refresh, whose result arrives through Modifie.
	/// </summary>
	public void OuvrirEnLigne(){if(dernierPliEnLigne!=null)return;AfficherVue(true,false);AfficherDonnees();Lecteur.Actualiser(false);}
	/// <summary>
	/// Passing true redraws even when the same trick object is still current.
	/// </summary>
	public void OuvrirDernierPli(){AfficherVue(false,true);AfficherDernierPli(true);}
	/// <summary>
	/// Exactly one of the three views is active at a time. Continue returns to its captured
	/// position only in the online view, where it shares the row with Actualiser.
	/// </summary>
	void AfficherVue(bool enLigne,bool dernier){EnLigne=enLigne;DernierPliAffiche=dernier;Partie.SetActive(!enLigne&&!dernier);Classements.SetActive(enLigne);DetailDernierPli.SetActive(dernier);actualiser.gameObject.SetActive(enLigne);((RectTransform)transform.Find("Button-Continue")).anchoredPosition=enLigne?positionContinuer:new Vector2(0,positionContinuer.y);Selection();Canvas.ForceUpdateCanvases();}
	void Selection(){bool parties=!EnLigne&&!DernierPliAffiche;UI_StyleBelote.Onglet(ongletPartie,parties);UI_StyleBelote.Onglet(ongletLigne,EnLigne);UI_StyleBelote.Onglet(ongletPli,DernierPliAffiche);}
	/// <summary>
	/// This polls every frame while the trick tab is open and the panel is visible. The reference
	/// check inside leaves the UI untouched until a new trick object appears.
	/// </summary>
	void LateUpdate(){if(DernierPliAffiche&&panneauScore.visible)AfficherDernierPli(false);}
	/// <summary>
	/// Players 1 and 3 count as "Nous"; any other number counts as "Eux".
	/// </summary>
	static string Camp(int joueur){return joueur==1||joueur==3?"Nous":"Eux";}
	/// <summary>
	/// The multiplayer callback, when set, overrides the local game. Rows start at the trick's
	/// first player and advance with ReglesIA.Suivant in the trick's direction, so rows follow play
	/// order, and the winner's row is gold. With no trick, the rows are hidden and the "none"
	/// message is shown.
	/// </summary>
	void AfficherDernierPli(bool forcer){ReleveDernierPli pli;pli=jeu==null?null:jeu.DernierPli;if(dernierPliEnLigne!=null)pli=dernierPliEnLigne();if(!forcer&&pliAffiche==pli)return;pliAffiche=pli;aucunPli.gameObject.SetActive(pli==null);titrePli.text=pli==null?"":"Manche n° "+pli.Manche+" — Pli n° "+pli.Numero;atoutPli.text=pli==null?"":"Atout : "+Belote.CoulStr(pli.Atout)+" · Dans l’ordre de jeu";gagnantPli.text=pli==null?"":"Pli remporté par "+Nom(pli.Gagnant,"le joueur ")+" ("+Camp(pli.Gagnant)+")";int courant=pli==null?1:pli.PremierJoueur;for(int i=0;i<4;i++){joueursPli[i].gameObject.SetActive(pli!=null);cartesPli[i].gameObject.SetActive(pli!=null);if(pli==null)continue;joueursPli[i].text=(i+1)+". "+Nom(courant)+" ("+Camp(courant)+")";cartesPli[i].text=Belote.CarteStr(pli.CarteDuJoueur(courant));joueursPli[i].color=courant==pli.Gagnant?new Color(1,.82f,.4f,1):Color.white;courant=ReglesIA.Suivant(courant,pli.Sens);}}
	/// <summary>
	/// Without the multiplayer callback, the name is the prefix plus the player number, for example
	/// "Joueur 2".
	/// </summary>
	string Nom(int joueur,string prefixe="Joueur "){return nomEnLigne==null?prefixe+joueur:nomEnLigne(joueur);}
	/// <summary>
	/// An unreadable date yields an empty string, which leaves a gap in the title instead of
	/// failing.
	/// </summary>
	string JourMois(string date){DateTime jour;if(!ClassementBelote.Date(date,out jour))return "";return jour.ToString("dd/MM",CultureInfo.InvariantCulture);}
	void AfficherDonnees(){
		actualiser.interactable=!Lecteur.Chargement;
		// Until a first ranking arrives, only the status line changes: it shows an error message
		// after a failed fetch and a loading message otherwise.
		var donnees=Lecteur.DernierClassement;if(donnees==null){statut.text=Lecteur.Erreur?"Scores temporairement indisponibles. Cliquez sur Actualiser pour réessayer.":"Chargement des classements…";return;}
		// The year title uses the first four characters of the year's start date.
		titreJour.text="Jour ("+JourMois(donnees.jour.debut)+") — Top 3";titreSemaine.text="Semaine ("+JourMois(donnees.semaine.debut)+"–"+JourMois(donnees.semaine.fin)+") — Top 3";titreAnnee.text="Meilleur de "+donnees.annee.debut.Substring(0,4);
		Lignes(donnees.jour.scores,0,3);Lignes(donnees.semaine.scores,3,3);Lignes(donnees.annee.scores,6,1);
		// If genere_a cannot be parsed, genere keeps its default value, and that value is what the
		// status line shows.
		DateTimeOffset genere;DateTimeOffset.TryParse(donnees.genere_a,CultureInfo.InvariantCulture,DateTimeStyles.None,out genere);
		// The prefix is checked in order: error, then loading, then up to date. Earlier data
		// therefore stays on screen with a note while a refresh runs or fails.
		statut.text=(Lecteur.Erreur?"Actualisation impossible — dernier relevé : ":Lecteur.Chargement?"Actualisation… Relevé précédent : ":"Mis à jour : ")+genere.ToString("dd/MM HH:mm",CultureInfo.InvariantCulture)+" (Paris) · Classement par écart de points";
	}
	/// <summary>
	/// This fills nombre slots starting at debut. Slots past the end of the list are blanked,
	/// except that the first slot reads "Aucun score" when the list is empty. The yearly slot
	/// allows 48 name characters and the others 24. Differences are signed, so 12 shows "+12", -5
	/// shows "-5" and 0 shows "0".
	/// </summary>
	void Lignes(EntreeClassement[] lignes,int debut,int nombre){for(int i=0;i<nombre;i++){int ligne=debut+i;bool rempli=i<lignes.Length;rangs[ligne].text=rempli?(i+1)+".":"";noms[ligne].text=rempli?ClassementBelote.NomCourt(lignes[i].nom,debut==6?48:24):i==0?"Aucun score":"";ecarts[ligne].text=rempli?lignes[i].difference.ToString("+0;-0;0",CultureInfo.InvariantCulture):"";}}
	void OnDestroy(){if(Lecteur!=null)Lecteur.Modifie-=AfficherDonnees;}
}
