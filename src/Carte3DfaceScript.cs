using UnityEngine;

//This Script is used when the end of the Distribution Animation Triggers. 
//It gets the name of the object given through the animation (ex: PlayingCards//SA) and Applies to this Card Object the corresponding Texture Offet
[System.Serializable]
public class Carte3DfaceScript : MonoBehaviour
{
	public virtual void  Start (){}
	
	//Collecte le Material de la Carte et lui donne la Texture correspondante
	public float Offy1 = -0.9f;
	public float Offy2 = -0.9f;
	public Renderer rend;
	
	
	//Face de chaque Carte
	public virtual void  ModifieFace ( int num  ){
		//Couleur
		int Mul = 0;
		// Cards are numbered 1 to 32 in blocks of 8, so (num - 1) / 8 + 1 gives the block 1 to 4.
		int MulY = (num - 1 )/8 + 1;
	
		// Blocks 1, 2 and 3 map to atlas rows 3, 2 and 1, and block 4 maps to row 4. A value
		// outside 1 to 32 leaves Mul at 0.
		switch (MulY)
		{
			case 1:
			Mul = 3;
			break;
		
			case 2:
			Mul = 2;
			break;
		
			case 3:
			Mul = 1;
			break;
		
			case 4:
			Mul = 4;
			break;
		
		}
		//La division entiere d'un numero par 8 nous donne un nombre entre 1 et 4: le 1 premier correspond dans notre feuille d'atlas au coeur, le 2eme carreau, ,....
		

		//Valeur
		int Mult = num %8 + 4 ; // Un numero va de 1 a 32.
		// num % 8 is 0 for every eighth card (8, 16, 24, 32), which makes Mult 4. That card is
		// moved to column -1, left of column 5 where num % 8 == 1 lands.
		if ( Mult == 4  )
		{
			Mult = -1;
		}
		int GrdY = Mul;
		int Grdx = Mult ;

		rend = GetComponent<Renderer>();
		// Example with the default Offy values: card 9 gives row 2 and column 5, so offset =
		// (0.146 + 0.0711*5, -0.798 + (-0.72)*2) = (0.5015, -2.238).
		Vector2 offset = new Vector2(0.146f,0.102f + Offy1) + new Vector2( 0.0711f*Grdx , (0.18f + Offy2)*GrdY );
		//(premiere Colonne - premier offset = 0.146)*Grdx
		//premier num = 0.102 *GrdY + premiere ligne
		rend.material.SetTextureOffset("_MainTex", offset);
	}
}
