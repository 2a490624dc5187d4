/*
 * Shows or hides a flower marker for the item identified by Name, after setting the button sprite
 * from the "ac"+Name entry. It runs on Start and again on every enable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HLActiveInformation : MonoBehaviour
{
	public string Name;

	public bool have;

	public bool first;

	public GameObject flower;

	public GameObject image;

	public GameObject button;

	private GameObject flowerParticle;

	private void Start()
	{
		this.flowerParticle = (Resources.Load("JALMENO/FlowerParticle") as GameObject);
		this.button.GetComponent<Image>().sprite = HLImageManage.allSprite["ac" + this.Name];
		this.showFlower();
	}

	private void OnEnable()
	{
		this.showFlower();
	}

	private void showFlower()
	{
		if (this.have)
		{
			// On the first showing it clears first and stores "false" under "bool"+Name. It also
			// plays GetFlower and spawns a double-scale particle under the flower; later showings
			// only turn the flower on.
			if (this.first)
			{
				this.first = false;
				PlayerPrefs.SetString("bool" + this.Name, "false");
				HLButtonManage.PlayAudio(HLAudioManage.allAudioClip["GetFlower"]);
				this.flower.SetActive(true);
				GameObject particle = UnityEngine.Object.Instantiate<GameObject>(this.flowerParticle);
				// Parenting makes the particle follow the flower, and its position is then snapped
				// onto it.
				particle.transform.parent = this.flower.transform;
				particle.transform.position = this.flower.transform.position;
				particle.transform.localScale = Vector3.one * 2f;
			}
			else
			{
				this.flower.SetActive(true);
			}
		}
		else
		{
			this.flower.SetActive(false);
		}
	}
}
