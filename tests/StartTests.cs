using UnityEngine;
using Xunit;

// With no launch parameter the start opens the scan screen.
public class StartTests
{
	[Fact]
	public void NoLaunchParameterOpensTheScanScreen()
	{
		BraroTo.First = true;
		TestApp.Start("LoadScene");
		Assert.Equal("LoadScene", Application.loadedLevelName);
		Assert.True(TestApp.RunUntil(() => Application.loadedLevelName == "ARScene", 2));
		Assert.NotNull(GameObject.Find("Canvas/Tools"));
	}
}
