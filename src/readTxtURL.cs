/*
 * Fetches one cross-promotion entry from a remote server, shows its icon on two buttons, and lets
 * onClickLink open its link. Check first waits for rndCheck, which downloads a count and picks a
 * random index below it. It then downloads a title list with entries split by '^' and fields by
 * '|' (index, title, link, icon URL). The matching entry starts LoadImage, which applies the
 * downloaded texture as a sprite to both buttons, and a failed download hides the buttons.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class readTxtURL : MonoBehaviour {
	public int rndNumber;
	public int rnd;
	public string iconURL;
	public string linkURL;
	public string appTitle;
	public GameObject btnObject;
	public GameObject btnObject1;
	public GameObject iconTex;

	public void Start(){
		StartCoroutine (Check ());
	}

	public void Awake(){
		
	}

	public void onClickLink(){
		
		Application.OpenURL (linkURL);
	}

	IEnumerator LoadImage(string iconURL){
		WWW iconW=new WWW(iconURL);
		yield return iconW;

		if (iconW.isDone) {
			// The sprite covers the whole downloaded texture and is shared by both buttons.
			Sprite iconSprite = Sprite.Create (iconW.texture, new Rect (0, 0, iconW.texture.width, iconW.texture.height), new Vector2 (50, 50));
			btnObject.GetComponent<Image> ().sprite = iconSprite;
			btnObject1.GetComponent<Image> ().sprite = iconSprite;

		} else {
			btnObject.SetActive(false);
			btnObject1.SetActive(false);
		}
	}

	IEnumerator rndCheck(){
		WWW r=new WWW("http://www.studio.example/Ads/links.txt");
		yield return r;
		if (r.isDone && r.bytesDownloaded > 0) {
			// The text must parse as an integer. Random.Range with ints excludes the upper bound,
			// so a count of 5 gives an index from 0 to 4.
			rnd = int.Parse (r.text);
			rndNumber = UnityEngine.Random.Range (0, rnd);

		} else {
			// Check still continues after this, with rndNumber left at its current value.
			btnObject.SetActive(false);
			btnObject1.SetActive(false);
		}
	}

	IEnumerator Check(){
		yield return StartCoroutine (rndCheck());
		WWW w=new WWW("http://www.studio.example/Ads/titles.txt");
		yield return w;
		if (w.isDone)
		{
			if (w.error != null) {
				Debug.Log ("Error .. " + w.error);
				btnObject.SetActive(false);
				btnObject1.SetActive(false);
			} else {
				string[] linesInFile = w.text.Split ('^');
				foreach(string line in linesInFile){
					string[] sectionInLine=line.Split('|');
					// Every entry whose index matches starts its own LoadImage, and the first
					// field of each entry must parse as an integer.
					if(rndNumber==int.Parse(sectionInLine[0].Trim())){
						appTitle=sectionInLine[1].Trim();
						linkURL=sectionInLine[2].Trim();
						iconURL=sectionInLine[3].Trim();

						StartCoroutine(LoadImage(iconURL));
					}
				}
			}
		}
		else{
			btnObject.SetActive(false);
			btnObject1.SetActive(false);
		}
	}
}
