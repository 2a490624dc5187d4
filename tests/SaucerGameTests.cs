using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The saucer game in UFOScene and the log viewer in ARScene, then the game's limits.
public class SaucerGameTests
{
	// The end and level flags are static and only a new process clears them.
	static void StartGame()
	{
		UFOGameData.NextLevel = UFOGameData.win = UFOGameData.fail = false;
		TestApp.Start("UFOScene");
	}

	static string Status => GameObject.Find("Canvas/Status").GetComponent<Text>().text;

	static bool AimsAt(Transform head, Vector3 point) => Vector3.Angle(head.forward, point - head.position) < 0.1f;

	[Fact]
	public void TappedSaucersScoreThroughTheLevelsToTheWin()
	{
		StartGame();
		Transform enemies = GameObject.Find("UFOGame/Enemy").transform;
		Transform head = GameObject.Find("UFOGame/Player/launcher_head").transform;
		Host.Frame();
		Assert.Equal(1, enemies.childCount);
		Host.RunSeconds(2);
		Assert.Equal(2, enemies.childCount);
		Assert.InRange(enemies.GetChild(0).localPosition.z, -10f, 19.9f);

		for (int level = 1; level <= 3; level++)
		{
			string path = "UFOGame/Enemy/enemy" + level;
			for (int hit = 1; hit <= 5; hit++)
			{
				Assert.True(TestApp.RunUntil(() => GameObject.Find(path) != null, 2.1f));
				Host.Frame(); // its Start puts it on the first waypoint
				Vector3 at = GameObject.Find(path).transform.position;
				Host.Tap(path);
				if (hit == 1)
				{
					Assert.StartsWith("关卡：" + level + "得分：1子弹数：", Status);
					Assert.NotNull(GameObject.Find("particle(Clone)"));
					Assert.True(AimsAt(head, at));
				}
			}
			if (level == 3) break;
			Assert.Equal("本关通过，即将进入下一关", Status);
			Host.RunSeconds(0.9f);
			Assert.Null(GameObject.Find("UFOGame/Enemy/enemy" + (level + 1)));
			Assert.True(TestApp.RunUntil(() => GameObject.Find("UFOGame/Enemy/enemy" + (level + 1)) != null, 0.2f));
			Assert.StartsWith("关卡：" + (level + 1) + "得分：0", Status);
		}
		Assert.Equal("恭喜你通关全部关卡，点击重玩", Status);
	}

	[Fact]
	public void ShotsIntoSpaceAreCountedUntilTheyRunOutAndReplayResets()
	{
		StartGame();
		Transform head = GameObject.Find("UFOGame/Player/launcher_head").transform;
		Host.Frame();
		Host.Touch(100, 100);
		GameObject bullet = GameObject.Find("bullet(Clone)");
		Assert.NotNull(bullet);
		Assert.Equal("关卡：1得分：0子弹数：19", Status);
		Camera cam = GameObject.Find("ZalraVikCamera").GetComponent<Camera>();
		Assert.True(AimsAt(head, cam.ViewportToWorldPoint(new Vector3(100f / Screen.width, 100f / Screen.height, 20))));
		Vector3 p = bullet.transform.position;
		Host.Frame();
		Vector3 move = bullet.transform.position - p;              // a shot at the left goes left and away
		Assert.True(move.x < 0 && move.z > 0, move.ToString());
		Host.RunSeconds(2);
		Assert.Null(GameObject.Find("bullet(Clone)"));

		for (int i = 0; i < 19; i++) Host.Touch(100, 100);
		Assert.Equal("关卡：1得分：0子弹数：0", Status);
		Host.Touch(100, 100);
		Assert.Equal("很遗憾闯关失败，点击重玩", Status);
		Assert.Equal(UFOGameData.maxb_count, UFOGameData.b_count);

		Host.Click("Canvas/Status");
		Assert.False(UFOGameData.fail);
		Assert.Equal("关卡：1得分：0子弹数：20", Status);
		Host.RunSeconds(1.9f); // one spawn timer again: the replay's first saucer only
		Assert.Equal(1, GameObject.Find("UFOGame/Enemy").transform.childCount);
	}

	// Out of shots a tapped saucer does not score; exactly maxEnemyCount saucers come; a saucer
	// counts a miss only when it reaches its last waypoint; misses plus score at that count fail.
	[Fact]
	public void ShotAndSaucerLimitsAndMissesAtTheLastWaypoint()
	{
		StartGame();
		UFOGameData.maxEnemyCount = 3;
		UFOGameData.UFOspeed = new float[] { 100, 100, 100 }; // each saucer is gone before the next comes
		Transform enemies = GameObject.Find("UFOGame/Enemy").transform;
		Host.Frame();
		GameObject saucer = GameObject.Find("UFOGame/Enemy/enemy1");
		UFOGameData.b_count = UFOGameData.maxb_count;
		Host.Tap("UFOGame/Enemy/enemy1");
		Assert.Equal(0, UFOGameData.score);
		Assert.Null(GameObject.Find("particle(Clone)"));
		Assert.False(UFOGameData.fail);

		UFOEnemyMove move = saucer.GetComponent<UFOEnemyMove>();
		Vector3 last = default;
		Assert.True(TestApp.RunUntil(() =>
		{
			if (!saucer) return true;
			Assert.Equal(0, UFOGameData.miss);
			last = saucer.transform.localPosition;
			return false;
		}, 2));
		Assert.Equal(1, UFOGameData.miss);
		Assert.Equal(move.UFOposition[6], last);

		Assert.True(TestApp.RunUntil(() => UFOGameData.fail, 6));
		Assert.Equal(3, UFOGameData.miss);
		Assert.Contains("失败", TestApp.Log);
		Host.RunSeconds(3);
		Assert.Equal(0, enemies.childCount);
		Assert.Equal(4, UFOGameData.enemyCount);
	}

	// The Reporter object's ReporterGUI draws the log lines on the scan screen.
	[Fact]
	public void TheLogViewerDrawsTheLogLines()
	{
		TestApp.Start("ARScene");
		Host.RunFrames(2);
		Host.Click("Canvas/Tools/Photograph");
		Assert.Contains(Screen.height.ToString(), Host.ScreenText); // RayMoving's first line
		Assert.Contains("摄像", Host.ScreenText);
	}
}
