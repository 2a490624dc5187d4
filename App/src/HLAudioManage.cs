/*
 * Fills the shared clip table that other scripts read by key. Those keys are "t" plus the motion
 * for titles, "a" plus the motion for answer prompts, plus Teach, Game and GetFlower. The key
 * prefixes follow the folders: p for PB, t for Title and a for Answer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clips load once in Awake into a static dictionary keyed by clip name, from
/// JALMENO/Audio/&lt;folder&gt;/&lt;key&gt;.
/// </summary>
public class HLAudioManage : MonoBehaviour
{
	public static Dictionary<string, AudioClip> allAudioClip = new Dictionary<string, AudioClip>();

	private void Awake()
	{
		// Every Awake sets these keys again. Because entries are assigned through the indexer, a
		// repeat load overwrites them instead of throwing on a duplicate key.
		this.SetAudioClip("Back", "Button");
		this.SetAudioClip("Enter", "Button");
		this.SetAudioClip("Leave", "Button");
		this.SetAudioClip("Select", "Button");
		this.SetAudioClip("AnswerFalse", "Button");
		this.SetAudioClip("AnswerTrue", "Button");
		this.SetAudioClip("GoReplay", "Button");
		this.SetAudioClip("GetFlower", "BGM");
		this.SetAudioClip("Game", "BGM");
		this.SetAudioClip("Teach", "BGM");
		this.SetAudioClip("pBS", "PB");
		this.SetAudioClip("pGameFinish", "PB");
		this.SetAudioClip("pHello", "PB");
		this.SetAudioClip("pPIdle", "PB");
		this.SetAudioClip("pPStep", "PB");
		this.SetAudioClip("pStandUp", "PB");
		this.SetAudioClip("pSuccess", "PB");
		this.SetAudioClip("pVIdle", "PB");
		this.SetAudioClip("pVStep", "PB");
		this.SetAudioClip("pWrestling", "PB");
		this.SetAudioClip("tPIdle", "Title");
		this.SetAudioClip("tPStep", "Title");
		this.SetAudioClip("tStandUp", "Title");
		this.SetAudioClip("tVIdle", "Title");
		this.SetAudioClip("tVStep", "Title");
		this.SetAudioClip("tWrestling", "Title");
		this.SetAudioClip("aPIdle", "Answer");
		this.SetAudioClip("aPStep", "Answer");
		this.SetAudioClip("aStandUp", "Answer");
		this.SetAudioClip("aVIdle", "Answer");
		this.SetAudioClip("aVStep", "Answer");
		this.SetAudioClip("aWrestling", "Answer");
	}

	public void SetAudioClip(string key, string path)
	{
		// Resources.Load returns null for a missing asset, so that key then maps to null.
		HLAudioManage.allAudioClip[key] = (Resources.Load("JALMENO/Audio/" + path + "/" + key) as AudioClip);
	}
}
