/*
 * Presents the motion named by HLGameDatas.curAnimatorMotion each time the object is enabled. It
 * shows a flower if that motion was saved, plays and displays the motion's title, and registers
 * itself as HLGameDatas.cur. The wait coroutine shows the motion's model paused for five seconds
 * and then calls Replay. Replay restarts the animation and, after the clip's length, reveals the
 * replay button. Disabling hides the motion's model again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HLActivity : MonoBehaviour
{
	public GameObject model;

	public GameObject rePlay;

	public GameObject title;

	public GameObject flower;

	private void Start()
	{
		this.rePlay.SetActive(false);
	}

	private void OnEnable()
	{
		this.model.transform.localPosition = new Vector3(0f, -0.22f, 1f);
		string savedMotions = PlayerPrefs.GetString("AnimatorMotion");
		if (savedMotions != null && savedMotions != string.Empty)
		{
			// This is a substring test. For example, a saved value "PIdleVStep" matches both PIdle
			// and VStep. GetString returns an empty string when the key is unset, so the flower
			// stays hidden.
			if (savedMotions.Contains(HLGameDatas.curAnimatorMotion))
			{
				this.flower.SetActive(true);
			}
			else
			{
				this.flower.SetActive(false);
			}
		}
		else
		{
			this.flower.SetActive(false);
		}
		HLGameDatas.cur = gameObject;
		transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["t" + HLGameDatas.curAnimatorMotion];
		transform.GetComponent<AudioSource>().Play();
		this.title.GetComponent<Image>().sprite = HLImageManage.allSprite["t" + HLGameDatas.curAnimatorMotion];
		StartCoroutine(this.wait());
	}

	private void OnDisable()
	{
		this.model.transform.localPosition = new Vector3(0f, -0.22f, 1f);
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).gameObject.SetActive(false);
	}

	public void Replay()
	{
		this.rePlay.SetActive(false);
		// Turning the child off and on again restarts it before its animator state is played from
		// the beginning.
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).gameObject.SetActive(false);
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).gameObject.SetActive(true);
		this.model.transform.localScale = Vector3.one * 1.1f;
		this.model.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).GetComponent<Animator>().Play(HLGameDatas.curAnimatorMotion);
		StartCoroutine(this.RePlayButtonShow());
	}

	private float GetAnimatorTime(string name)
	{
		Animator animator = this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).GetComponent<Animator>();
		float result = 0f;
		RuntimeAnimatorController runtimeAnimatorController = animator.runtimeAnimatorController;
		// The clip is looked up in the controller of the current motion's child. If several clips
		// match, the last one wins; if none match, 0 is returned and the replay button appears on
		// the next frame.
		for (int i = 0; i < runtimeAnimatorController.animationClips.Length; i++)
		{
			if (runtimeAnimatorController.animationClips[i].name == name)
			{
				result = runtimeAnimatorController.animationClips[i].length;
			}
		}
		Debug.Log(result);
		return result;
	}

	private IEnumerator wait()
	{
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).gameObject.SetActive(true);
		this.model.transform.localScale = Vector3.one * 1.1f;
		this.model.transform.localRotation = new Quaternion(0f, 180f, 0f, 0f);
		// The model is held still while the title audio plays.
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).GetComponent<AudioSource>().Pause();
		this.model.transform.FindChild(HLGameDatas.curAnimatorMotion).GetComponent<Animator>().Stop();
		yield return new WaitForSeconds(5f);
		this.Replay();
		yield break;
	}

	private IEnumerator RePlayButtonShow()
	{
		yield return new WaitForSeconds(this.GetAnimatorTime(HLGameDatas.curAnimatorMotion));
		this.rePlay.SetActive(true);
		yield break;
	}
}
