/*
 * Runs a registration dialog that checks a typed name and code against a value derived from the
 * name, and stores a matching pair in PlayerPrefs. Start lays out the window closed, locates the
 * fields and status text, then LicenceChargement checks any saved pair and sets the static
 * registered flag. ButtonModalClickEnregistrement normalizes the name, validates it, saves the
 * pair, updates the Canvas's UI_Interface and closes the window after four seconds. ShowPanel and
 * HidePanel animate the window through UI_FenetreAnimee, and OnPointerClick opens a web page and
 * then minimizes the window through user32.
 */
using System;
using UnityEngine;
using UnityEngine.UI; // pour accéder à UnityEngine.UI.Button
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Runtime.InteropServices;
using System.Globalization;

[Serializable]
public class UI_PanelEnregistrement:MonoBehaviour{
	public bool ModalButtonClicked;
	GameObject PanelEnregistrement;
	public  bool             visible;
	public Vector3 OriginalScale;
	public GameObject TexteEnreg;
	public GameObject InputNom;
	public GameObject InputCode;
	/// <summary>
	/// The flag is static, so other code can read it without a reference to the panel.
	/// </summary>
	public static bool registered;
    const Int32 SW_MINIMIZE = 6; // minimize windows
    /// <summary>
    /// These are Windows-only imports, used to minimize the active window.
    /// </summary>
    [DllImport("user32.dll")]private static extern bool ShowWindow(IntPtr hwnd, Int32 nCmdShow);
    [DllImport("user32.dll")] private static extern IntPtr GetActiveWindow();

	public virtual void Start(){
		PanelEnregistrement=transform.gameObject;
        OriginalScale = PanelEnregistrement.transform.localScale;
		UI_StyleBelote.Dimensionner(transform,1000,715);
		UI_StyleBelote.PlacerActions(transform,OriginalScale.x,-195,"Button-Ferme","Button-Enregistrer");
		UI_StyleBelote.NormaliserFenetre(transform,OriginalScale.x);
		UI_FenetreAnimee.InitialiserFermee(PanelEnregistrement);
		visible=false;
		// Find the game object TexteEnregReussi
		TexteEnreg = GameObject.Find("TextEnregReussi");

		// Find the game objects : Input-Nom et Input-Code
		InputNom = transform.Find("InputField-Nom").gameObject;  
        InputCode = transform.Find("InputField-Code").gameObject;
		// Both fields get 10 px of horizontal and 3 px of vertical padding, and their text is
		// left-aligned.
		AjusterChamp(InputNom.GetComponent<InputField>());AjusterChamp(InputCode.GetComponent<InputField>());

		LicenceChargement();

	}
	static void AjusterChamp(InputField champ){
		foreach(Text texte in new[]{champ.textComponent,champ.placeholder as Text}){texte.rectTransform.offsetMin=new Vector2(10,3);texte.rectTransform.offsetMax=new Vector2(-10,-3);texte.alignment=TextAnchor.MiddleLeft;texte.raycastTarget=false;}
	}

	public virtual void ButtonModalClickEnregistrement()
	{
		string str_Reussi = "Enregistrement reussi !";
		string str_Perdu = "Mauvais code ou mauvais nom ! ";
		string str_Nom;
		string str_Licence;

		// Retrieve pseudo, code entered
		InputField UsernameField = InputNom.GetComponent<InputField>();
		str_Nom = UsernameField.text;
		str_Licence = InputCode.GetComponent<InputField>().text;
		// The name is uppercased under French rules with accents removed, then written back to the
		// field so the user sees the form that was checked and saved.
		str_Nom = str_Nom.ToUpper(new CultureInfo("fr-FR", false));
		//Enleve tous les accents du nom
		str_Nom = SansAccent(str_Nom);
		UsernameField.text = str_Nom;
		Text TextComponent = TexteEnreg.GetComponent<Text>();

		if(LicencePersonnelleValide(str_Nom,str_Licence)){
			TextComponent.text = str_Reussi;
			registered = true;
			LicenceSauvegarde(str_Nom,str_Licence);

			// Update the display in the main panel : nom répertorié + j'ai payé
			GameObject cs = GameObject.Find ("Canvas");
			UI_Interface lscript = cs.GetComponent<UI_Interface> ();
			lscript.ActualiseEnregistrement ();
			// Invoke works by method name here. After a success the window closes four seconds
			// later, which leaves time to read the message.
			Invoke("FermeFenetre",4);
		}
		else TextComponent.text = str_Perdu;
	}


	public virtual void LicenceChargement(){
		// Load licence if previously stored
		string str_nom = PlayerPrefs.GetString("nom","Entrez votre nom");
		string str_licence = PlayerPrefs.GetString("licence","000000000000");
		// When nothing was saved, the default pair is checked like any other pair.
		if(LicencePersonnelleValide(str_nom,str_licence)){
			registered=true;InputNom.GetComponent<InputField>().text = str_nom;InputCode.GetComponent<InputField>().text = str_licence;TexteEnreg.GetComponent<Text>().text = "Utilisateur enregistré";
		}
		else
			registered = false;
		UI_Interface lscript = GameObject.Find ("Canvas").GetComponent<UI_Interface> ();
		if(lscript != null)
			lscript.ActualiseEnregistrement ();
	}

	/// <summary>
	/// Blank inputs, one fixed code and the normalized name "LICENCE FREEWARE" are rejected.
	/// Otherwise the trimmed code must equal Crypte of the name as given or of its normalized form,
	/// so either spelling passes.
	/// </summary>
	public static bool LicencePersonnelleValide(string nom,string licence){
		if(string.IsNullOrWhiteSpace(nom)||string.IsNullOrWhiteSpace(licence))return false;licence=licence.Trim();
		if(licence=="443270356537")return false;
		string locale=SansAccent(nom.ToUpper(new CultureInfo("fr-FR",false)));
		if(locale.Trim()=="LICENCE FREEWARE")return false;
		return licence==Crypte(nom)||licence==Crypte(locale);
	}

	public virtual void LicenceSauvegarde(string str_nom, string str_licence){
		PlayerPrefs.SetString("nom",str_nom);
		PlayerPrefs.SetString("licence",str_licence);PlayerPrefs.Save();
	}

	public virtual void FermeFenetre()
	{
		ModalButtonClicked = true;
		HidePanel();
	}

	/// <summary>
	/// The name is padded with 12 spaces when shorter than 12, and its first 12 characters give
	/// digit i = (char×(i+2) + keychar×(i+4)/5) mod 10, with integer division applied first. mel is
	/// the identity, so digit i lands at index i-1. Index 5 is then overwritten from the possibly
	/// padded length; a 5-character name becomes length 17, giving (17+24)%10=1.
	/// </summary>
	public static string Crypte(string name)
	{
		string str_clef="CLE_LICENCE_";
		string str_licence;
		int[]mel={0,1,2,3,4,5,6,7,8,9,10,11,12};
		if(name.Length<12)name+="            ";
		str_licence=name.Substring(0,12);
		var encrypt=new string[12];
		for(int i=1;i<13;i++){
			char car1=str_licence[i-1];
			int Num2=str_clef[i-1];
			char car3=Convert.ToChar(((car1*(i+2))+((Num2*(i+4))/5))%10+48);
			encrypt[mel[i]-1]=car3.ToString();
		}
		int nn=((name.Length+24)%10)+48;
		encrypt[5]=((char)nn).ToString();
		return string.Join("",encrypt);

	}

	/// <summary>
	/// Each listed accented letter is replaced by the plain letter at the same position, and
	/// unlisted characters stay as they are.
	/// </summary>
	static string SansAccent(string S){return MyStrTr(S,"àáâãäçèéêëìíîïñòóôõöùúûüýÿÀÁÂÃÄÇÈÉÊËÌÍÎÏÑÒÓÔÕÖÙÚÛÜÝ","aaaaaceeeeiiiinooooouuuuyyAAAAACEEEEIIIINOOOOOUUUUY");}
	static string MyStrTr(string source,string frm,string to){
		char[] chars=source.ToCharArray(),temp=frm.ToCharArray(),retplc=to.ToCharArray();
		// These flags stop a character from being replaced twice when a replacement letter also
		// appears in frm.
		bool[] replaced=new bool[chars.Length];
		for(int i=0;i<chars.Length;i++)replaced[i]=false;
		for(int i=0;i<temp.Length;i++){
			for(int j=0;j<chars.Length;j++){
				if(!replaced[j]&&chars[j]==temp[i]){chars[j]=retplc[i];replaced[j]=true;}
			}
		}
		return new string(chars);
	}

	public virtual void HidePanel()
	{
		// The window animates only when it is open, so repeated hides have no visible effect.
		if(visible)UI_FenetreAnimee.Fermer(PanelEnregistrement);
		visible=false;
	}

	public virtual void ShowPanel()
	{
		// This clears the flag that FermeFenetre sets.
		ModalButtonClicked=false;
		if(!visible)UI_FenetreAnimee.Ouvrir(PanelEnregistrement,OriginalScale);
		visible=true;
	}

	public void OnPointerClick()
	{
		Application.OpenURL("http://www.editeur-jeux.example");
		MinimizeWindow();
	}
	void MinimizeWindow()
	{
		MinimizeUnityWindow();
	}

	void MinimizeUnityWindow()
	{
		ShowWindow(GetActiveWindow(), SW_MINIMIZE); // minimize (SW_MINIMIZE)
	}


}
