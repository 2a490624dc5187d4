/*
 * Loads sprites from Resources into a static dictionary keyed by sprite name during Awake, so
 * other scripts can look them up by key. HLSelect reads the "xbt" entry and the "<motion>True"
 * entries from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class HLImageManage : MonoBehaviour {
	public static Dictionary<string,Sprite>allSprite = new Dictionary<string, Sprite>();

	void Awake()
	{
		SetSprite ("False","TF");
		SetSprite ("True","TF");
        SetSprite("xbt", "Title");

		SetSprite ("tPIdle", "Title");
		SetSprite ("tPStep", "Title");
		SetSprite ("tVIdle", "Title");
		SetSprite ("tVStep", "Title");
		SetSprite ("tStandUp", "Title");
		SetSprite ("tWrestling", "Title");

		SetSprite ("PIdleTrue", "AnswerTextures");
		SetSprite ("VIdleTrue", "AnswerTextures");
		SetSprite ("PStepTrue", "AnswerTextures");
		SetSprite ("VStepTrue", "AnswerTextures");
		SetSprite ("StandUpTrue", "AnswerTextures");
		SetSprite ("WrestlingTrue", "AnswerTextures");

		SetSprite ("Wrestling0False", "AnswerTextures");
		SetSprite ("Wrestling1False", "AnswerTextures");
		SetSprite ("StandUp0False", "AnswerTextures");
		SetSprite ("StandUp1False", "AnswerTextures");





		SetSprite ("acPIdle", "Activity");
		SetSprite ("acPStep", "Activity");
		SetSprite ("acVIdle", "Activity");
		SetSprite ("acVStep", "Activity");
		SetSprite ("acStandUp", "Activity");
		SetSprite ("acWrestling", "Activity");


	}
	public void SetSprite(string key,string path)
	{
		// E.g. SetSprite("xbt", "Title") loads "HL/Image/Title/xbt"; a missing or non-sprite asset
		// is stored as null. The indexer overwrites existing keys, so a second Awake doesn't
		// throw.
		allSprite [key] = Resources.Load ("HL/Image/" + path + "/" + key, typeof(Sprite))as Sprite;
	}
}
