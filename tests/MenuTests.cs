using UnityEngine;
using Xunit;
using static Play;

public class MenuTests
{
	[Fact]
	public void Connect_JoinsTheLobbyAndShowsPlay()
	{
		Start();
		Do("wait 0.03");
		Assert.Equal("Connecting", Label("lbl_ConnectionState"));
		Do("wait 0.2");
		Assert.True(Find("btnPlay").activeSelf);
		Assert.Equal("", Label("lbl_ConnectionState"));
	}
}
