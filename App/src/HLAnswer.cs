/*
 * Builds a three-choice quiz for the current motion each time it is enabled. One Grid child,
 * picked at random, gets the correct picture and QA=true. The others get random wrong pictures
 * from KeyAnswer. All true/false marks are hidden, and the motion's "a" prompt is played.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HLAnswer : MonoBehaviour
{
	public GameObject Grid;

	public GameObject activity;

	public string[] KeyAnswer = new string[]
	{
		"PIdleTrue",
		"VIdleTrue",
		"PStepTrue",
		"VStepTrue",
		"StandUpTrue",
		"WrestlingTrue",
		"Wrestling0False",
		"Wrestling1False",
		"StandUp0False",
		"StandUp1False"
	};

	private Sprite[] tf = new Sprite[3];

	private void OnEnable()
	{
		System.Random random = new System.Random();
		for (int i = 0; i < this.tf.Length; i++)
		{
			// Picks an index from 0 to 9 across KeyAnswer.
			int pick = random.Next(0, 10);
			if (this.KeyAnswer[pick] == HLGameDatas.curAnimatorMotion + "True")
			{
				// The same slot is retried when the pick is the current motion's correct picture,
				// so that picture never appears as a wrong choice. Other picks may repeat.
				i--;
			}
			else
			{
				this.tf[i] = HLImageManage.allSprite[this.KeyAnswer[pick]];
			}
		}
		HLGameDatas.cur = gameObject;
		int rightIndex = new System.Random().Next(0, 3);
		Debug.LogError(HLGameDatas.curAnimatorMotion);
		transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["a" + HLGameDatas.curAnimatorMotion];
		transform.GetComponent<AudioSource>().Play();
		for (int m = 0; m < this.Grid.transform.childCount; m++)
		{
			HLQuestion question = this.Grid.transform.GetChild(m).GetComponent<HLQuestion>();
			if (m == rightIndex)
			{
				question.QA = true;
				question.trueFalse.GetComponent<Image>().sprite = HLImageManage.allSprite["True"];
				question.Picture.transform.GetChild(0).GetComponent<Image>().sprite = HLImageManage.allSprite[HLGameDatas.curAnimatorMotion + "True"];
			}
			else
			{
				question.QA = false;
				question.trueFalse.GetComponent<Image>().sprite = HLImageManage.allSprite["False"];
				// Wrong slots read tf by child index, so Grid must have at most three children.
				// The entry at rightIndex goes unused.
				question.Picture.transform.GetChild(0).GetComponent<Image>().sprite = this.tf[m];
			}
			question.trueFalse.SetActive(false);
		}
	}
}
