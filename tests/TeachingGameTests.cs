using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The teaching game and its model handling through the example's GameScene, and the rules they
// rest on: the quiz's wrong pictures and the grid's first/passed state from PlayerPrefs.
public class TeachingGameTests
{
	const string Model = "ZalraVikCamera/camera/Model", Grid = "Canvas/Select/View/Grid/";

	// The line `show` prints for the object at that path (path, sprite, playing clip...), null when it is not shown.
	static string Line(string path) =>
		Host.Show().Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l == path || l.StartsWith(path + "  "));

	static void Wait(float seconds) => Host.RunSeconds(seconds);
	static void At(float time) { while (Time.time < time) Host.Frame(); }

	[Fact]
	public void HomeGreetsThenHintsThenTransforms()
	{
		TestApp.Start("GameScene");
		Host.Frame();
		Assert.Contains("playing pHello", Line(Model + "/hello"));
		Assert.Contains("playing Teach", Line("BGM"));
		Assert.NotNull(Line("Canvas/Home/TipRotate"));
		At(7.9f);
		Assert.NotNull(Line("Canvas/Mask"));
		At(8.1f);
		Assert.Null(Line("Canvas/Mask"));
		At(19.9f);
		Assert.Null(Line("Canvas/Home/Hand"));
		At(20.1f);
		Assert.NotNull(Line("Canvas/Home/Hand"));
		At(22.9f);
		Assert.NotNull(Line("Canvas/Home/Hand"));
		At(23.1f);
		Assert.Null(Line("Canvas/Home/Hand"));
		At(31.9f);
		Assert.NotNull(Line(Model + "/hello"));
		At(32.1f);
		Assert.Null(Line(Model + "/hello"));
		Assert.Contains("playing pBS", Line(Model + "/bianshen"));
		Assert.Equal("BGM", Line("BGM"));         // the music stops
	}

	[Fact]
	public void AMotionIsWatchedAnsweredAndEarnsItsFlower()
	{
		TestApp.Start("GameScene");
		Host.Click("Canvas/Home/Go");
		Assert.Null(Line(Grid + "VIdle/Flower"));
		Host.Click(Grid + "VIdle/Button");
		Assert.Contains("sprite tVIdle", Line("Canvas/Activity/Title"));
		Assert.Contains("playing tVIdle", Line("Canvas/Activity"));
		Assert.Null(Line("Canvas/Activity/Flower"));
		Assert.Equal(Model + "/VIdle", Line(Model + "/VIdle"));   // frozen: neither animating nor speaking
		Wait(4.8f);
		Assert.DoesNotContain("animating", Line(Model + "/VIdle"));
		Wait(0.2f);
		Assert.Contains("animating VIdle  playing pVIdle", Line(Model + "/VIdle"));
		Assert.Null(Line("Canvas/Activity/Replay"));
		Wait(4f);                                                 // the clip's length
		Assert.NotNull(Line("Canvas/Activity/Replay"));

		Host.Click("Canvas/Activity/Enter");
		Assert.Contains("playing Game", Line("BGM"));
		HLQuestion[] qs = UnityEngine.Object.FindObjectsOfType<HLQuestion>().OrderBy(q => q.name).ToArray();
		Assert.Equal(3, qs.Length);
		HLQuestion right = qs.Single(q => q.QA), wrong = qs.First(q => !q.QA);
		string path = "Canvas/Answer/Grid/";
		Host.Click(path + wrong.name + "/Picture");
		Assert.Contains("sprite False", Line(path + wrong.name + "/TrueFalse"));
		Wait(0.1f);
		Assert.Null(Line(path + wrong.name + "/TrueFalse"));
		Assert.Null(Line("Canvas/Answer/Account"));
		Assert.Contains("sprite VIdleTrue", Line(path + right.name + "/Picture/Image"));
		Host.Click(path + right.name + "/Picture");
		Wait(0.1f);
		Assert.Contains("playing pSuccess", Line("Canvas/Answer/Account/Success"));
		Assert.Equal("BGM", Line("BGM"));

		Host.Click("Canvas/Answer/Account/Success/OK");
		Assert.Equal("VIdle", PlayerPrefs.GetString("AnimatorMotion"));
		Assert.NotNull(Line("Canvas/Activity/Flower"));
		Assert.Contains("playing Teach", Line("BGM"));
		Host.Click("Canvas/Back");                                // back from Activity: the grid
		Assert.NotNull(Line(Grid + "VIdle/Flower/FlowerParticle(Clone)"));
		Assert.Contains("playing GetFlower", Line("Canvas/GameAudio"));
		Assert.Null(Line(Grid + "PIdle/Flower"));
		Host.Click("Canvas/Back");                                // back from the grid: home, now transformed
		Assert.Contains("playing pBS", Line(Model + "/bianshen"));
		Host.Click("Canvas/Home/Go");                             // the flower stays, without a second sound
		Assert.NotNull(Line(Grid + "VIdle/Flower"));
		Assert.Contains("playing GoReplay", Line("Canvas/GameAudio"));
	}

	[Fact]
	public void DragTurnsAndPinchScalesTheModelWithinLimits()
	{
		TestApp.Start("GameScene");
		Transform model = TestApp.Find(Model).transform;
		Assert.Equal(180f, model.localEulerAngles.y, 1);
		Host.Drag(-300, 0);
		Assert.Null(Line("Canvas/Home/TipRotate"));
		Assert.Equal(30f, model.localEulerAngles.y, 1);           // a left drag turns it by half its length in degrees
		Host.Drag(200, 0);
		Assert.Equal(130f, model.localEulerAngles.y, 1);
		Host.Drag(-200, 0, 3);                                     // a flick left is a swipe: it turns the other way
		Assert.Equal(130f + 200f / 0.1f / 100f * 50f / 30f, model.localEulerAngles.y, 1);

		Quaternion before = model.rotation;
		Host.Pinch(1.5f, 30);
		Assert.Equal(1.95f, model.localScale.x, 2);
		Assert.Equal(30f, Quaternion.Angle(before, model.rotation), 1);
		Host.Pinch(3, 0);
		Assert.Equal(2f, model.localScale.x, 3);
		Host.Pinch(0.1f, 0);
		Assert.Equal(0.5f, model.localScale.x, 3);
		Assert.Equal(Vector3.one * 0.5f, model.localScale);
	}

	// The quiz's wrong pictures never include the right one, for every motion.
	[Fact]
	public void QuizNeverShowsTheRightPictureAsAWrongOne()
	{
		TestApp.Start("GameScene");
		GameObject answer = GameObject.Find("Canvas").transform.Find("Answer").gameObject;
		foreach (string motion in new[] { "VIdle", "PIdle", "VStep", "PStep", "Wrestling", "StandUp" })
		{
			HLGameDatas.curAnimatorMotion = motion;
			for (int i = 0; i < 40; i++)
			{
				answer.SetActive(true);
				HLQuestion[] qs = answer.GetComponentsInChildren<HLQuestion>();
				Assert.Single(qs, q => q.QA);
				foreach (HLQuestion q in qs)
				{
					string picture = q.Picture.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite.name;
					Assert.Equal(q.QA, picture == motion + "True");
				}
				answer.SetActive(false);
			}
		}
	}

	// Passed motions (one concatenated string) show their flower; the particle and sound come only
	// while "bool"+name is not "false".
	[Fact]
	public void GridFlowersFollowPassedAndFirstFromPlayerPrefs()
	{
		TestApp.Start("GameScene");
		PlayerPrefs.SetString("AnimatorMotion", "PIdleWrestling");
		PlayerPrefs.SetString("boolPIdle", "false");
		PlayerPrefs.SetString("boolWrestling", "no");
		PlayerPrefs.SetString("boolVIdle", "false");
		Host.Click("Canvas/Home/Go");
		Assert.Null(Line(Grid + "VIdle/Flower"));
		Assert.Null(Line(Grid + "StandUp/Flower"));
		Assert.NotNull(Line(Grid + "PIdle/Flower"));
		Assert.Null(Line(Grid + "PIdle/Flower/FlowerParticle(Clone)"));
		Assert.NotNull(Line(Grid + "Wrestling/Flower/FlowerParticle(Clone)"));
		Assert.Contains("playing GetFlower", Line("Canvas/GameAudio"));
		Assert.Equal("false", PlayerPrefs.GetString("boolWrestling"));
	}
}
