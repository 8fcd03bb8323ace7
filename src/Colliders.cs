/*
 * Scores a lane change against the player car's turn indicator. On entering a trigger, it records
 * which lane object was hit and whether the indicator matches that lane. On exit, it shows a popup
 * and either adds a bonus or counts a mistake through the shared Popwindows instance. An object
 * named "Lane 3" counts a mistake on entry and skips scoring on exit.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Colliders : MonoBehaviour {
	public string Lane1 , Lane2;
	public string TrigrLane;
	/// <summary>
	/// Set only on entering Lane1 or Lane2; otherwise the earlier value carries over to the next
	/// exit.
	/// </summary>
	bool LaneSwitch;


	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}


	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Player" )
		{
			TrigrLane = gameObject.name;
			// Lane1 counts as a correct switch only with the Left indicator on, Lane2 only with
			// Right.
			if (TrigrLane == Lane1)
			{
				string side = col.gameObject.GetComponent<RCC_CarControllerV3> ().indicatorsOn.ToString ();
				if (side == "Left")
				{
					LaneSwitch = true;

				}
				else
					LaneSwitch = false;
			}

			else if (TrigrLane == Lane2)
			{
				string side = col.gameObject.GetComponent<RCC_CarControllerV3> ().indicatorsOn.ToString ();
				if (side == "Right")
				{
					LaneSwitch = true;

				}
				else
					LaneSwitch = false;
			}
			else if (TrigrLane == "Lane 3")
			{
				// Every popup in this class first hides one active Enabled object, if any.
				Enabled enabledObject = FindObjectOfType<Enabled>();
				if (enabledObject)
				{
					enabledObject.gameObject.SetActive(false);
						
				}
				Popwindows.instance.Illegal.SetActive(true);
				Popwindows.instance.mistakes++;
			}

		}
	}


	// Once Player Exit Collider
	void OnTriggerExit(Collider col)
	{
		// TrigrLane holds this object's own name, so a "Lane 3" trigger is never scored again
		// here.
		if (col.gameObject.tag == "Player" && TrigrLane != "Lane 3")
		{
			if (LaneSwitch)
			{
				Enabled enabledObject = FindObjectOfType<Enabled>();
				if (enabledObject)
				{
					enabledObject.gameObject.SetActive(false);
						
				}
				Popwindows.instance.correctIndi.SetActive(true);
				Popwindows.instance.Bouns++;

			}


			// Every exit but Lane 3's scores exactly once, as either a bonus or a mistake.
			if (!LaneSwitch)
			{ 
				Enabled enabledObject = FindObjectOfType<Enabled>();
				if (enabledObject)
				{
					enabledObject.gameObject.SetActive(false);
						
				}
				Popwindows.instance.NoIndi.SetActive(true);
				Popwindows.instance.mistakes++;
			}
		}


	}


	// If Player Collision stay
	void OnTriggerStay(Collider col)
	{
		if (col.gameObject.tag == "Player")
		{
		}


	}


	IEnumerator wait()
	{
		yield return new WaitForSeconds(4.0f);
	}

}
