/*
 * Registers its object as HLGameDatas.BGM in Awake so that other scripts can reach it. It switches
 * its AudioSource between the Teach and Game clips, or disables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HLBGM : MonoBehaviour
{
	private void Awake()
	{
		HLGameDatas.BGM = gameObject;
	}

	public void PlayTouchBGM()
	{
		transform.GetComponent<AudioSource>().enabled = true;
		transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["Teach"];
		transform.GetComponent<AudioSource>().Play();
	}

	public void PlayGameBGM()
	{
		transform.GetComponent<AudioSource>().enabled = true;
		transform.GetComponent<AudioSource>().clip = HLAudioManage.allAudioClip["Game"];
		transform.GetComponent<AudioSource>().Play();
	}

	public void PauseBSM()
	{
		// Disabling the AudioSource stops playback. Both Play methods enable it again before
		// playing.
		transform.GetComponent<AudioSource>().enabled = false;
	}
}
