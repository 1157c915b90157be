/*
 * xUnit tests that drive the game frame by frame through Host: they hold and release keys, set
 * mouse axes and step frames, then check the player controller, cameras, saves and the text lines
 * Host records in Output and Screen. Each test first calls Scene.Start("Lv2"). The helpers send a
 * key tap, count or find recorded lines, and place plain box colliders for the shot and trigger
 * cases.
 */
using System;
using System.Text;
using OBDEZA;
using UnityEngine;
using Xunit;

// start and frame loop, level change, moving, shooting the link; and the rules they rest on
public class StartTests
{
	/// <summary>
	/// Each access reads the singleton again, so checks made after a level load see the controller
	/// as it is then.
	/// </summary>
	static PlayerCtrl Pc { get { return NonBehaviourSingleton<PlayerCtrl>.Instance; } }

	/// <summary>
	/// A tap costs two frames: one step with the keys held so a frame sees them down, then one step
	/// after release so the next press starts from up.
	/// </summary>
	static void Press( params KeyCode[] keys )
	{
		Host.Hold( keys );
		Host.Step();
		Host.Release( keys );
		Host.Step();
	}

	/// <summary>
	/// Counts every recorded output line that contains the text, so a sound that plays twice counts
	/// 2.
	/// </summary>
	static int Count( string text ) { return Host.Output.FindAll( l => l.Contains( text ) ).Count; }

	/// <summary>
	/// The colour is matched as written in the screen line, for example "1,0,0,1" for the red
	/// cursor.
	/// </summary>
	static bool Cursor( string color ) { return Host.Screen.Exists( l => l.StartsWith( "texture Cursor " + color + " " ) ); }

	/// <summary>
	/// Passing no tag leaves the object untagged, which is what separates the plain wall from the
	/// Shootable cores.
	/// </summary>
	static GameObject Box( string name, Vector3 pos, string tag = null )
	{
		GameObject go = new GameObject( name );
		go.transform.position = pos;
		if( tag != null )
			go.tag = tag;
		go.AddComponent<BoxCollider>();
		return go;
	}

	[Fact]
	public void StartRunsTheFixedFrameLoopWithOneGlobalScript()
	{
		Scene.Start( "Lv2" );
		Host.Step( 60 );
		Assert.Single( GameObject.FindGameObjectsWithTag( "GlobalScript" ) );
		Assert.True( Screen.lockCursor );
		// After 60 steps the fixed count must land within 58 to 61, which leaves a small margin
		// between fixed frames and rendered frames.
		Assert.InRange( TimeMgr.FixedFrameCount, 58, 61 );
		Assert.NotNull( NonBehaviourSingleton<GameUICtrl>.Instance.CursorTex );
		Assert.False( Scene.Printed( "[Error]" ) );

		// Loading the level again must not add a second GlobalScript object.
		Host.LoadScene( "Lv2" );
		Host.Step();
		Assert.Single( GameObject.FindGameObjectsWithTag( "GlobalScript" ) );
	}

	[Fact]
	public void LevelTriggerFadesOutRaisesBloomThenLoadsAndSavesTheLevel()
	{
		Scene.Start( "Lv2" );
		Host.Step( 200 );	// the level's fade-in is over
		FastBloom bloom = Pc.CamTr.GetComponent<FastBloom>();
		GameObject trig = Box( "ToLv3", Pc.PlayerTr.position );
		trig.collider.isTrigger = true;
		trig.AddComponent<LevelTrigger>().m_LevelName = "Lv3";
		Host.Step( 2 );
		// This request comes while the trigger's load is already running, and the test expects Lv3
		// to load in the end, not Lv4.
		MainCtrl.Instance.StartLoadLevel( "Lv4" );
		Host.Step( 140 );
		Assert.Equal( 1, Count( "sound Ascension" ) );
		// A full-screen white texture at 1024 by 768 is drawn while the level is still Lv2.
		Assert.Contains( "texture  1,1,1,1 0,0,1024,768", Host.Screen );
		Assert.InRange( bloom.intensity, 2.3f, 2.5f );
		Assert.Equal( "Lv2", Application.loadedLevelName );

		Host.Step( 10 );
		Assert.Equal( "Lv3", Application.loadedLevelName );
		Assert.True( Pc.PlayerTr && Pc.PlayerTr.position == new Vector3( 0, 1, 0 ) );
		Assert.Equal( 0.25f, Pc.CamTr.GetComponent<FastBloom>().intensity );
		Assert.Contains( "\"Lv3\"", Encoding.UTF8.GetString( Convert.FromBase64String( PlayerPrefs.GetString( "slot0" ) ) ) );
	}

	[Fact]
	public void PlayerWalksTurnsTiltsJumpsAndSoundsAFall()
	{
		Scene.Start( "Lv2" );
		Host.Step( 60 );
		Host.Hold( KeyCode.W );
		Host.Step( 30 );
		Host.Hold( KeyCode.LeftShift );
		Host.Step( 30 );
		Host.ReleaseAll();
		Host.Step();
		Assert.InRange( Pc.PlayerTr.position.z, 7.4f, 7.6f );	// 2.5 walking, 5 running
		Assert.True( Scene.Printed( "sound Footsteps1" ) );

		Host.SetAxis( "Mouse X", 90 / 1.1f );
		Host.SetAxis( "Mouse Y", 10 );
		Host.Step();
		Host.ReleaseAll();
		// 349 is 360 minus 11: the camera pitched 11 degrees, and the negative angle wraps into 0
		// to 360.
		Assert.Equal( 349f, Pc.CamTr.localEulerAngles.x, 2 );
		Host.Hold( KeyCode.W );
		Host.Step( 31 );
		Host.ReleaseAll();
		// After the turn, walking forward moves the player along x rather than z.
		Assert.InRange( Pc.PlayerTr.position.x, 2.4f, 2.6f );

		Press( KeyCode.Space );
		Assert.True( Scene.Printed( "sound Jump" ) );
		Assert.True( Pc.PlayerRb.velocity.y > 2 );

		// a high fall: wind and blur above speed 15, a hard landing
		Pc.PlayerTr.position = new Vector3( 0, 40, 0 );
		Host.Step( 200 );
		Assert.True( Scene.Printed( "sound Falling" ) );
		Assert.True( Scene.Printed( "sound HighLanded" ) );
		Assert.True( Pc.CamTr.GetComponent<CameraMotionBlur>().maxVelocity > 20 );

		// AllowMove, AllowRotate and FreezeControl stop their part
		Pc.AllowMove = Pc.AllowRotate = false;
		Host.SetAxis( "Mouse X", 10 );
		Host.Hold( KeyCode.W );
		Host.Step( 10 );
		Host.ReleaseAll();
		Pc.FreezeControl = true;
		Pc.AllowMove = Pc.AllowRotate = true;
		Host.Hold( KeyCode.W, KeyCode.Space );
		Host.Step( 60 );
		// Only the fall from height 40 has moved the player: x and z stay 0 after landing, and the
		// yaw stays at the earlier 90.
		Assert.Equal( new Vector3( 0, 1, 0 ), Pc.PlayerTr.position );
		Assert.Equal( 90f, Pc.PlayerTr.eulerAngles.y, 2 );
	}

	[Fact]
	public void ShotLinksALinkableCoreAndOnlyMarksOtherTargets()
	{
		Scene.Start( "Lv2" );
		Host.Step( 2 );
		int shots = 0;
		BaseGCore shotCore = null;
		// Counts every shot event and keeps its core, which is null when the shot hits no core.
		GlobalEventSet.Instance.SubscribeEvent( "EvtAfterShootLink", e => { shots++; shotCore = ( (EvtAfterShootLink)e ).core; return SubscribeSlot.RES.DONE; } );
		LineRenderer laser = Pc.PlayerTr.GetComponentInChildren<LineRenderer>();
		Assert.False( laser.enabled );			// off until a shot

		GameObject wall = Box( "Wall", new Vector3( 0, 1.6f, 5 ) );
		Host.Step();
		Assert.True( Cursor( "1,1,1,1" ) );
		Press( KeyCode.Mouse0 );
		Assert.True( Scene.Printed( "sound ShootNonTarget" ) );
		Assert.True( laser.enabled );
		Assert.Equal( 1, shots );
		Assert.Null( shotCore );
		Host.Step( 40 );
		Assert.False( laser.enabled );
		UnityEngine.Object.Destroy( wall );

		// out of the core's reach: yellow and nothing ahead
		GameObject far = Box( "Far", new Vector3( 0, 1.6f, 40 ), "Shootable" );
		far.AddComponent<IntroCore>();
		Host.Step( 20 );
		// Yellow means a Shootable core lies ahead but out of reach. The shot only plays
		// NothingAhead and raises no event.
		Assert.True( Cursor( "1,0.92,0.02,1" ) );
		Press( KeyCode.Mouse0 );
		Assert.True( Scene.Printed( "sound NothingAhead" ) );
		Assert.Equal( 1, shots );

		// a core in reach, behind a level trigger: red, linked, laser on
		GameObject lvTrig = Box( "Trigger", new Vector3( 0, 1.6f, 2 ) );
		// The ray must pass through this trigger on the LevelTrigger layer to reach the core at z
		// 10.
		lvTrig.layer = LayerMask.NameToLayer( "LevelTrigger" );
		lvTrig.collider.isTrigger = true;
		IntroCore core = Box( "Core", new Vector3( 0, 1.6f, 10 ), "Shootable" ).AddComponent<IntroCore>();
		Host.Step( 60 );
		Assert.True( Cursor( "1,0,0,1" ) );
		Press( KeyCode.Mouse0 );
		Host.Step();
		Assert.True( Scene.Printed( "sound Linked" ) && core.IsLinked() && Pc.IsLinked );
		Assert.Same( core, shotCore );
		Assert.True( laser.enabled );
	}

	[Fact]
	public void AllowShootCounterNeedsAsManyTrueAsFalse()
	{
		Scene.Start( "Lv2" );
		Host.Step( 2 );
		Pc.AllowShoot = false;
		Pc.AllowShoot = false;
		// Two falses need two trues: after one true, shooting is still blocked.
		Pc.AllowShoot = true;
		Press( KeyCode.Mouse0 );
		Assert.False( Scene.Printed( "sound NothingAhead" ) );
		Pc.AllowShoot = true;
		Press( KeyCode.Mouse0 );
		Assert.True( Scene.Printed( "sound NothingAhead" ) );
	}

	[Fact]
	public void CameraPitchIsClampedTo75Degrees()
	{
		Scene.Start( "Lv2" );
		Host.SetAxis( "Mouse Y", -100 );
		Host.Step();
		Assert.Equal( 75f, Pc.CamTr.localEulerAngles.x, 2 );
		Host.SetAxis( "Mouse Y", 100 );
		Host.Step( 2 );
		// 285 is 360 minus 75, the upward limit after wrapping.
		Assert.Equal( 285f, Pc.CamTr.localEulerAngles.x, 2 );
	}

	[Fact]
	public void JumpWaits50FramesAndNotAfter25AirborneFrames()
	{
		Scene.Start( "Lv2" );
		Host.Step( 60 );
		Host.Hold( KeyCode.Space );
		Host.Step( 50 );
		Assert.Equal( 1, Count( "sound Jump" ) );
		Host.Step( 10 );
		// With Space held, the second jump comes only after the 50-frame wait, between frames 50
		// and 60.
		Assert.Equal( 2, Count( "sound Jump" ) );
		Host.ReleaseAll();
		Host.Step( 60 );

		Pc.PlayerTr.position = new Vector3( 0, 20, 0 );
		Host.Step( 30 );
		Press( KeyCode.Space );
		// After 30 frames in the air, a jump press does nothing.
		Assert.Equal( 2, Count( "sound Jump" ) );
	}

	[Fact]
	public void Lv1IsSavedOnlyOverASavedLv8()
	{
		Scene.Start( "Lv2" );
		UserProfile prof = NonBehaviourSingleton<ProfileMgr>.Instance.CurrentData;
		prof.CurrentLevel = "Lv5";
		Host.LoadScene( "Lv1" );
		// Loading Lv1 over a saved Lv5 leaves the profile at Lv5. Only over Lv8 is Lv1 stored and
		// written to slot0.
		Assert.Equal( "Lv5", prof.CurrentLevel );
		prof.CurrentLevel = "Lv8";
		Host.LoadScene( "Lv1" );
		Assert.Equal( "Lv1", prof.CurrentLevel );
		Assert.Contains( "\"Lv1\"", Encoding.UTF8.GetString( Convert.FromBase64String( PlayerPrefs.GetString( "slot0" ) ) ) );
	}
}
