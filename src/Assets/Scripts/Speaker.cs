using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sert à afficher des bulles de dialogues ou de description au dessus d'un objet (indice la maison...)
/// </summary>
public class Speaker : MonoBehaviour
{
	class Sentence
	{
		/// <summary>
		/// Shared by all sentences: a 5-letter sentence lasts 0.3 × 5 = 1.5 s.
		/// </summary>
		public static float timePerLetter = 0.3f; //temps d'affichage des descriptions (à l'époque il koi... lol)
		
		public string words;
		public float time;
		public Color color;
		
		public Sentence (string w) //description
		{
			words = w;
			// A null string throws here on w.Length.
			time = Sentence.timePerLetter * w.Length;
			color = Color.white;
		}

		public Sentence (string w, Color c) //description
		{
			words = w;
			time = Sentence.timePerLetter * w.Length;
			color = c;
		}
		public Sentence (string w, Color c, float t) //description
		{
			words = w;
			time = t;
			color = c;
		}
	}
	public GUISkin skin;
	public Vector3 localOffset; //offset par rapport à la position de l'objet enfant où on met le speaker
	public GameObject bubble; //la bulle de dialogue
	
	/// <summary>
	/// A queue: only the first entry is shown, and it is removed once its time runs out.
	/// </summary>
	List<Sentence> sentences = new List<Sentence> ();

	GameObject text;
	GameObject global;
	TextMesh textMesh;
	
	public bool limitSize = true; //taille maximale
	public float maxSize = 1.0f;
	
	/// <summary>
	/// Ajoute une phrase au speaker (avec une couleur et un temps d'affichage choisi)
	/// </summary>
	/// <param name='s'>
	/// phrase
	/// </param>
	/// <param name='c'>
	/// couleur
	/// </param>
	/// <param name='t'>
	/// temps
	/// </param>
	public void AddSentence (string s, Color c, float t)
	{
		sentences.Add (new Sentence (s, c, t));
	}

	/// <summary>
	/// Ajoute une phrase au speaker (avec une couleur choisi)
	/// </summary>
	/// <param name='s'>
	/// phrase
	/// </param>
	/// <param name='c'>
	/// couleur
	/// </param>
	public void AddSentence (string s, Color c)
	{
		sentences.Add (new Sentence (s, c));
	}

	/// <summary>
	/// Ajoute une phrase au speaker (avec ue couleur blanche)
	/// </summary>
	/// <param name='s'>
	/// phrase
	/// </param>
	public void AddSentence (string s)
	{
		sentences.Add (new Sentence (s));
	}
	
	/// <summary>
	/// Remplace les descriptions par une autre
	/// </summary>
	/// <param name='s'>
	/// description
	/// </param>
	public void ReplaceSentence (string s)
	{
		sentences.Clear ();
		sentences.Add (new Sentence (s));
	}
	
	/// <summary>
	/// Remplace les descriptions par une autre
	/// </summary>
	/// <param name='s'>
	/// description
	/// </param>
	/// <param name='c'>
	/// couleur
	/// </param>
	public void ReplaceSentence (string s, Color c)
	{
		sentences.Clear ();
		sentences.Add (new Sentence (s, c));
	}
	
	// Use this for initialization
	void Start ()
	{
		global = new GameObject ("globalText");
		global.transform.parent = transform;
		// Starts at scale zero so the bubble grows in through the Lerp in LateUpdate.
		global.transform.localScale = Vector3.zero;
		global.transform.localPosition = localOffset;
		
		// From here on the field holds the spawned copy, not the prefab.
		bubble = Utils.Instantiate (bubble);
		bubble.transform.parent = global.transform;
		bubble.transform.localScale = new Vector3 (2f, 1f, 1f);
		bubble.transform.localPosition = Vector3.zero;
		
		text = Utils.Instantiate ("Prefabs/Utils/dialogText");
		text.transform.parent = global.transform;
		text.transform.localPosition = new Vector3 (0, 0.65f, 0.05f);
		text.transform.localScale = new Vector3 (0.04f, 0.04f, 0.04f);
		textMesh = text.GetComponentInChildren<TextMesh> ();
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		// Reapplied every frame so changes to localOffset take effect.
		global.transform.localPosition = localOffset; //le speaker doit rester au dessus du moveable donc on l'update en dernier (si pas resize les descriptions)
		float resize = 1;
		
		GameObject camera = Utils.GetActiveCamera (); //dans le jeu la camera c'est le camera control panda
		if (camera != null) {
			// The target keeps the text's own height, so the bubble only turns around the vertical
			// axis.
			global.transform.LookAt (new Vector3 (camera.transform.position.x, global.transform.position.y, camera.transform.position.z)); //oriente vers la caméra
			float magnitude = Vector3.Distance (camera.transform.position, global.transform.position);
			// Grows with distance so the text stays readable: 2 units gives 0.5, and 8 units gives
			// 2, clamped to maxSize 1 when limitSize is set.
			resize = magnitude/4; //reduit si loin par rapport à la camera
			if (limitSize) {
				resize = Mathf.Clamp (resize, 0.0f, maxSize);
			}
		}
		
		if (sentences.Count > 0) { //si i ly a des dialogues/descriptions
			global.transform.localScale = Vector3.Lerp (global.transform.localScale, Vector3.one * resize, 10 * Time.deltaTime);
			Sentence s = sentences [0];
			Color32 c = (Color32)s.color;
			// RGBA as lowercase hex; opaque white gives "ffffffff".
			string hexColor = c.r.ToString ("x2") + c.g.ToString ("x2") + c.b.ToString ("x2") + c.a.ToString ("x2");
		
			textMesh.text = "<color=\"#" + hexColor + "\">" + s.words + "</color>";
			// 0.25 width per character: 20 characters give a width of 5.
			bubble.transform.localScale = new Vector3 (0.25f * s.words.Length, 1f, 1f); //on resize la bulle de pnj pour qu'elle fasse la taille du texte
			// Sentence is a class, so this counts down the entry stored in the list.
			s.time -= Time.deltaTime; //schéma il reste tant de temps pour afficher le dialogue

			if( s.time < 0 ) {
				sentences.RemoveAt (0); //une fois le temps passé on affiche la phrase suivante (s'il y en a quelquse unes d'enregistrées
			}
		} else { //si on a plus de dialogue on masque le speaker
			global.transform.localScale = Vector3.Lerp (global.transform.localScale, Vector3.zero, 10 * Time.deltaTime);
		}
	}
}
