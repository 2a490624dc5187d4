using UnityEngine;
using UnityEngine.UI;

public class HLBGM : MonoBehaviour
{
	private void Awake()
	{
		// The source registers itself so other scripts reach it through HLGameDatas.BGM.
		HLGameDatas.BGM = base.gameObject;
	}

	public void PlayTouchBGM()
	{
		base.transform.GetComponent<AudioSource>().enabled = true;
		base.transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["Teach"];
		base.transform.GetComponent<AudioSource>().Play();
	}

	public void PlayGameBGM()
	{
		base.transform.GetComponent<AudioSource>().enabled = true;
		base.transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["Game"];
		base.transform.GetComponent<AudioSource>().Play();
	}

	public void PauseBSM()
	{
		// Disabling the AudioSource stops playback. The Play methods re-enable it before setting
		// the clip.
		base.transform.GetComponent<AudioSource>().enabled = false;
	}
}
