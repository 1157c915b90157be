using OBDEZA;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartRunsTheFixedFrameLoopWithOneGlobalScript()
	{
		Scene.Start( "Lv2" );
		Host.Step( 60 );
		Assert.Single( GameObject.FindGameObjectsWithTag( "GlobalScript" ) );
		Assert.True( Screen.lockCursor );
		Assert.InRange( TimeMgr.FixedFrameCount, 58, 61 );
		Assert.NotNull( NonBehaviourSingleton<GameUICtrl>.Instance.CursorTex );
		Assert.False( Scene.Printed( "[Error]" ) );

		Host.LoadScene( "Lv2" );
		Host.Step();
		Assert.Single( GameObject.FindGameObjectsWithTag( "GlobalScript" ) );
	}
}
