/*
 * Runs the level controllers through their scripted events. Tests load scenes through Host, fire
 * level triggers by spawning them on the player, and check the clips playing on the SceneObjs
 * Animation, the loaded level name, and what a death reset restores. Where a level's scene assets
 * lack the wanted controller, Load swaps Host.SceneBuilder so that the level is built, its
 * SceneObjs is deactivated and a replacement carrying the controller is wired by a callback. The
 * Lv7 helper uses this to assemble the boss level from platforms, generators, hit switches, trap,
 * cake and robot.
 */
using System.Collections.Generic;
using System.Reflection;
using OBDEZA;
using UnityEngine;
using Xunit;

// the level controllers Lv1..Lv7 and rules of the boss level
public class LevelTests
{
	static PlayerCtrl Pc { get { return NonBehaviourSingleton<PlayerCtrl>.Instance; } }
	/// <summary>
	/// Read on every call, so after a level load it is the new scene's SceneObjs animation.
	/// </summary>
	static Animation Anim { get { return LvUtil.GetSceneObjGO().animation; } }

	static GameObject Obj( string name, Vector3 pos, bool trigger, GameObject parent = null )
	{
		GameObject go = new GameObject( name );
		// The parent is set before the position, so pos is a world position; every object gets a
		// BoxCollider, trigger or not.
		if( parent != null ) go.transform.parent = parent.transform;
		go.transform.position = pos;
		go.AddComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}

	// a level trigger on the player, stepped until it fires
	static void Enter<T>( System.Action<T> set = null ) where T : Component
	{
		GameObject go = Obj( typeof( T ).Name, Pc.PlayerTr.position, true );
		go.tag = "LevelTrigger";
		T t = go.AddComponent<T>();
		// The callback runs before the two steps, so fields such as m_FuncName are set before the
		// trigger can fire.
		if( set != null ) set( t );
		Host.Step( 2 );
	}

	static void Press( KeyCode k )
	{
		Host.Hold( k );
		Host.Step();
		Host.Release( k );
		Host.Step();
	}

	/// <summary>
	/// A child of parent carrying a UIButton and the requested component.
	/// </summary>
	static T Panel<T>( string name, GameObject parent ) where T : Component
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent.transform;
		go.AddComponent<UIButton>();
		return go.AddComponent<T>();
	}

	// a level whose controller the example does not build: SceneObjs made here as that level's scene has it
	static T Load<T>( string level, System.Action<T> build ) where T : BaseLvCtrl
	{
		// lv is assigned inside the builder while LoadScene runs, so it is set by the time it is
		// returned.
		T lv = null;
		Host.SceneBuilder = name => {
			GameAssets.BuildLevel( name );
			// The scene's own SceneObjs is deactivated, so tag lookups, which find only active
			// objects, reach the replacement.
			GameObject.FindGameObjectWithTag( "SceneObjs" ).SetActive( false );
			GameObject so = new GameObject( "SceneObjs" );
			so.tag = "SceneObjs";
			so.AddComponent<Animation>();
			build( lv = so.AddComponent<T>() );
		};
		Host.LoadScene( level );
		Host.Step();
		return lv;
	}

	// a dead trigger and a lit ResetLight: the level's reset re-arms the one and puts out the other
	static GameObject[] ResetPair()
	{
		// The trigger sits far from the player with its collider off, and the light is active;
		// WasReset checks that both were flipped.
		GameObject trig = Obj( "Trig", new Vector3( 50, 0, 50 ), true );
		trig.tag = "LevelTrigger";
		trig.AddComponent<Lv2_ExitDoor>();
		trig.collider.enabled = false;
		GameObject light = new GameObject( "Light" );
		light.tag = "ResetLight";
		return new[] { trig, light };
	}

	static bool WasReset( GameObject[] pair )
	{
		return pair[0].collider.enabled && !pair[1].activeSelf;
	}

	[Fact]
	public void Lv1TitleRunsFromTheStartButtonToLv2()
	{
		Scene.Start( "Lv1" );
		Host.Step();
		// The title level starts with moving, rotating and shooting all blocked.
		Assert.False( Pc.AllowMove || Pc.AllowRotate || Pc.AllowShoot );

		// Placed 3 ahead of the camera, where the player's view meets it after 30 steps and turns
		// it to the hover color.
		GameObject btn = Obj( "PointToStart", Pc.CamTr.position + new Vector3( 0, 0, 3 ), false );
		btn.AddComponent<MeshRenderer>().sharedMaterial = new Material();
		var pts = btn.AddComponent<Lv1_PointToStart>();
		pts.m_HoverColor = Color.yellow;
		GameObject pp = ( pts.m_ProfilesPanel = Panel<UIPanel>( "Profiles", btn ) ).gameObject;
		GameObject cp = ( pts.m_CreditsPanel = Panel<UIPanel>( "Credits", btn ) ).gameObject;
		pts.m_Toggle0 = Panel<UIToggle>( "T0", pp );
		pts.m_Toggle1 = Panel<UIToggle>( "T1", pp );
		pts.m_Toggle2 = Panel<UIToggle>( "T2", pp );
		pp.SetActive( false );
		cp.SetActive( false );
		Host.Step( 30 );
		Assert.True( Scene.Printed( "sound Mec_Hint" ) && btn.renderer.material.color.Equals( Color.yellow ) );
		Press( KeyCode.Mouse0 );
		Assert.True( Scene.Printed( "sound Mec_Confirm" ) && Anim.IsPlaying( "StartSequence" ) );

		// the menu: profiles open on the current one, profile 1 chosen, credits open and close
		btn.SendMessage( "Click_Profiles" );
		btn.SendMessage( "Click_Credits" );
		Host.Step( 20 );
		// Opening the profiles moves the toggle of the current profile, 0, to PROF_SELECTED_Z.
		Assert.Equal( Lv1_PointToStart.PROF_SELECTED_Z, pts.m_Toggle0.transform.localPosition.z );
		pts.m_Toggle1.SendMessage( "OnClick" );
		pts.OnClickProfile1();
		pts.OnClickCreditsLabel();
		pts.OnCloseProfilePanel();
		Host.Step( 20 );
		// Choosing profile 1 stores 1 under ProfileMgr.DefaultData and moves its toggle forward;
		// closing the credits label and the profile panel hides both panels.
		Assert.Equal( 1, PlayerPrefs.GetInt( ProfileMgr.DefaultData ) );
		Assert.Equal( Lv1_PointToStart.PROF_SELECTED_Z, pts.m_Toggle1.transform.localPosition.z );
		Assert.False( pp.activeSelf || cp.activeSelf );

		// the animation events of the start sequence
		var lv = (Lv1_Ctrl) LvUtil.GetLvCtrl();
		lv.JumpToCurrentLevel();	// at Lv1: stays
		lv.m_BigBoardRenderer = btn.GetComponent<MeshRenderer>();
		lv.m_MatArray = new[] { new Material(), new Material() };
		// These methods are called by name, as animation events would call them; this one puts
		// m_MatArray[1] on the board renderer.
		lv.SendMessage( "_ChangeBigBoardMaterial" );
		Assert.Same( lv.m_MatArray[1], btn.renderer.sharedMaterial );
		GameObject device = new GameObject( "Device" );
		device.tag = "Device";
		// The Device-tagged renderer starts black and is white 360 steps after ChangeDeviceColor.
		device.AddComponent<MeshRenderer>().sharedMaterial = new Material() { color = Color.black };
		lv.SendMessage( "ChangeDeviceColor" );
		lv.SendMessage( "_EnableRotate" );
		Host.Step();
		// 343 degrees is a pitch of -17 in Unity's 0..360 euler range.
		Assert.Equal( 343f, Pc.CamTr.localEulerAngles.x, 2 );
		Assert.Contains( Host.Screen, l => l.StartsWith( "texture Cursor0" ) );
		lv.SendMessage( "EnbaleShoot" );
		lv.SendMessage( "_EnableAllMotion" );
		Assert.True( Pc.AllowMove && Pc.AllowShoot );

		Enter<Lv1_OpenDoor>();
		Assert.True( Anim.IsPlaying( "OpenCellDoor" ) );
		Enter<Lv1_EnterRoom>();
		Assert.True( Anim.IsPlaying( "GetUp" ) );
		Enter<Lv1_ReachExit>();
		Assert.True( Anim.IsPlaying( "OpenExitDoor" ) );
		// A solid collider 0.4 beside the player, touched within two steps.
		Obj( "GDevice", Pc.PlayerTr.position + new Vector3( 0.4f, 0, 0 ), false ).AddComponent<Lv1_TouchGDevice>();
		Host.Step( 2 );
		Assert.True( Scene.Printed( "sound Pickup" ) && Anim.IsPlaying( "EquipGDevice" ) );
		Host.Step( 360 );
		Assert.Equal( Color.white, device.renderer.material.color );
		Assert.False( Scene.Printed( "sound Ascension" ) );
		// Ascension has not played yet at this point.
		Enter<Lv1_ToNextLv>();
		Host.Step( 160 );
		Assert.Equal( "Lv2", Application.loadedLevelName );

		Host.LoadScene( "Lv1" );	// saved at Lv2
		Host.Step();
		( (Lv1_Ctrl) LvUtil.GetLvCtrl() ).JumpToCurrentLevel();
		Host.Step( 160 );
		Assert.Equal( "Lv2", Application.loadedLevelName );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void Lv2ToLv6ControllersRunTriggersResetsAndSwitches()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		Enter<Lv2_OpenEntry>();
		Assert.True( Anim.IsPlaying( "OpenEntry" ) );
		Enter<Lv2_ExitDoor>();
		Assert.True( Anim.IsPlaying( "OpenExitDoor" ) );
		Enter<Lv2_NextLevel>();
		// Each NextLevel trigger here needs 160 steps before the next scene is loaded.
		Host.Step( 160 );
		Assert.Equal( "Lv3", Application.loadedLevelName );

		// death: Lv3, Lv4 play their reset animation; each level re-arms triggers, puts out lights
		foreach( string level in new[] { "Lv5", "Lv6", "Lv3", "Lv4" } )
		{
			// The list ends with Lv4, so the Switch1 part below runs in Lv4's scene.
			Host.LoadScene( level );
			Host.Step();
			GameObject[] pair = ResetPair();
			LvUtil.GetLvCtrl().OnDeath();
			// Checked right after OnDeath, with no step: only Lv3 and Lv4 start a clip named after
			// the level plus _Reset.
			Assert.Equal( level == "Lv3" || level == "Lv4", Anim.IsPlaying( level + "_Reset" ) );
			Host.Step( 215 );
			Assert.True( WasReset( pair ) );
		}

		// Lv4: E at a Switch1 locks it and plays Lv4_OnSwitch; E again is refused
		Switch1 sw1 = new GameObject( "Switch1" ).AddComponent<Switch1>();
		sw1.gameObject.AddComponent<Animator>();
		Host.Step();
		// The first E locks the switch with Switch_OK; the second is refused with Switch_Err.
		Press( KeyCode.E );
		Press( KeyCode.E );
		Assert.True( sw1.m_Locked && Anim.IsPlaying( "Lv4_OnSwitch" ) );
		Assert.True( Scene.Printed( "sound Switch_OK" ) && Scene.Printed( "sound Switch_Err" ) );

		// Lv6_1: its reset re-arms, puts out, hides both cores' link lines; OnSwitch2 shows them
		GameObject[] pair6 = null;
		// The reset pair and both cores are made inside the builder, so they exist when the level
		// controller starts.
		Lv6_1_Ctrl lv6 = Load<Lv6_1_Ctrl>( "Lv6_1", lv => {
			pair6 = ResetPair();
			lv.m_Core1 = DriveCore();
			lv.m_Core2 = DriveCore();
		} );
		Host.Step();
		var lines = System.Array.FindAll( Object.FindObjectsOfType<LineRenderer>(), l => l.name == "LnkGO" );
		// WasReset holds without any death, so the reset runs as the level starts; each core has
		// one LnkGO line, both hidden.
		Assert.True( WasReset( pair6 ) && lines.Length == 2 && !lines[0].enabled && !lines[1].enabled );
		lv6.OnSwitch2();
		Host.Step();
		Assert.True( lines[0].enabled && lines[1].enabled );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	static RotateDriveCore DriveCore()
	{
		var core = new GameObject( "DriveCore" ).AddComponent<RotateDriveCore>();
		// The core is kinematic and links one rigidbody, which gives it one link line.
		core.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		core.m_LinkedLst.Add( new GameObject( "Linked" ).AddComponent<Rigidbody>() );
		return core;
	}

	// Lv7: a scene platform and its pool, two generators, two hit switches, trap, cake, the robot
	static Lv7_Ctrl Lv7()
	{
		// Lv2 is started before Lv7 is loaded through the builder.
		Scene.Start( "Lv2" );
		return Load<Lv7_Ctrl>( "Lv7", lv => {
			GameObject plat = Obj( "Platform2", new Vector3( -3, 30, 40 ), false );
			plat.AddComponent<Rigidbody>().isKinematic = true;
			var p = plat.AddComponent<Lv7_Platform>();
			p.m_EnergyPrefab = new GameObject( "Energy" );
			Host.RegisterResource( "Energy", p.m_EnergyPrefab );
			p.m_GunCore = new GameObject( "GunCore" );
			p.m_GunCore.transform.parent = p.m_EnergySpawnPt = plat.transform;
			lv.m_PlatformPool = new GameObject( "Pool" ).AddComponent<PrefabPool>();
			// The pool prefab is a copy of the platform, so platforms taken from the pool carry
			// Lv7_Platform and a kinematic rigidbody.
			lv.m_PlatformPool.m_Prefab = (GameObject) Object.Instantiate( plat );
			Host.RegisterResource( "Platform", lv.m_PlatformPool.m_Prefab );
			for( int i = 0; i < 2; i++ )
			{
				lv.m_PlatformGens.Add( new GameObject( "Gen" ).transform );
				// Generators at z 60 and 70, 10 apart, which the platform tests read back as spawn
				// positions.
				lv.m_PlatformGens[i].position = new Vector3( -20, 30, 60 + 10 * i );
				HitSwitch hs = new GameObject( "HitSwitch" ).AddComponent<HitSwitch>();
				hs.gameObject.AddComponent<MeshRenderer>();
				// m_Materials is private to HitSwitch and is filled in place with two materials.
				var mats = typeof( HitSwitch ).GetField( "m_Materials", BindingFlags.NonPublic | BindingFlags.Instance );
				( (List<Material>) mats.GetValue( hs ) ).AddRange( new[] { new Material(), new Material() } );
				hs.m_OnValueChangeFunc = "OnHitSwitchHit";
				lv.m_HitSwitches.Add( hs );
			}
			lv.m_Checkpoint1 = new GameObject( "Checkpoint1" ).transform;
			lv.m_Checkpoint1.position = new Vector3( 0, 1, 20 );
			lv.m_TrapRB = new GameObject( "Trap" ).AddComponent<Rigidbody>();
			lv.m_CakeAnim = new GameObject( "Cake" ).AddComponent<Animation>();
			// One chained assignment makes both the cake and the trap kinematic.
			lv.m_CakeAnim.gameObject.AddComponent<Rigidbody>().isKinematic = lv.m_TrapRB.isKinematic = true;
			lv.m_DirLights.Add( new GameObject( "Sun" ).AddComponent<Light>() );

			GameObject boss = new GameObject( "Boss" );
			lv.m_BossAnimator = boss.AddComponent<Animator>();
			var robot = boss.AddComponent<Lv7_GiantRobot>();
			robot.m_StartHP = 4;
			robot.m_HeadTr = Obj( "Head", new Vector3( 10, 1, 30 ), false, boss ).transform;
			robot.m_HeadTr.gameObject.layer = LayerMask.NameToLayer( "Enemy" );
			robot.m_HeadTr.gameObject.AddComponent<Lv7_GiantRobotHead>().m_MainRobotScript = robot;
			// Both hands share one transform at (3,1,3), which the clap test pushes away from.
			robot.m_LeftHandTr = robot.m_RightHandTr = new GameObject( "Hand" ).transform;
			robot.m_RightHandTr.position = new Vector3( 3, 1, 3 );
			robot.m_HPPanel = Panel<UIPanel>( "HP", boss );
			robot.m_HPBar = Panel<UISprite>( "Bar", boss );
			robot.m_HPFrame = Panel<UISprite>( "Frame", boss );
		} );
	}

	[Fact]
	public void Lv7BossLevelRunsFromTheSwitchesToTheFight()
	{
		Lv7_Ctrl lv = Lv7();
		// Lv7 starts with no energy.
		Assert.Equal( 0f, lv.GetEnergyModule().Energy );
		var hs = lv.m_HitSwitches;
		hs[0].OnBeHit( null );
		Assert.False( Anim.isPlaying );
		hs[1].OnBeHit( null );
		// The entry door opens only once both switches have been hit; switch 0 alone plays
		// nothing.
		Assert.True( Anim.IsPlaying( "Lv7_OpenEntryDoor" ) );
		Anim.Stop();
		// Two more hits on switch 0 do not open the door again.
		hs[0].OnBeHit( null );
		hs[0].OnBeHit( null );
		Assert.False( Anim.isPlaying );

		// a platform runs at PlatformSpd into the gravity trigger, falls into the recycle trigger; the next comes
		Obj( "Gravity", new Vector3( 0, 30, 40 ), true ).AddComponent<Lv7_GravityTrigger>();
		Obj( "Recycle", new Vector3( 0, 20, 40 ), true ).AddComponent<Lv7_PlatformRecycleTrigger>()
			.GetComponent<BoxCollider>().size = new Vector3( 20, 1, 20 );
		GameObject plat = GameObject.Find( "Platform2" );
		// At speed 2 the platform moves from x -3 to x -2 in 30 steps.
		lv.PlatformSpd = 2;
		Host.Step( 30 );
		Assert.Equal( -2f, plat.transform.position.x, 1 );
		Host.Step( 120 );
		// The recycled platform is inactive, so Find returns the new one, taken from the pool at
		// the first generator's z 60.
		GameObject next = GameObject.Find( "Platform2" );
		Assert.False( plat.activeSelf );
		Assert.True( next.rigidbody.isKinematic && next.transform.position.z == 60 );

		// the door frame makes checkpoint 1; the trap trigger drops trap and cake
		Enter<MsgTrigger>( t => t.m_FuncName = "OnEnterDoorFrameTrigger" );
		Enter<MsgTrigger>( t => t.m_FuncName = "OnTrapDropTrigger" );
		Assert.Equal( 1, lv.CurrentCheckpoint );
		// The trap and the cake lose kinematic, and the cake's animation is stopped.
		Assert.False( lv.m_TrapRB.isKinematic || lv.m_CakeAnim.rigidbody.isKinematic || lv.m_CakeAnim.isPlaying );

		// death at checkpoint 1: energy 70, respawn at Checkpoint1, the pool cleared, the fight reset
		lv.OnDeath();
		Host.Step( 215 );
		// Death at checkpoint 1 restores energy to 70 and puts the player within 0.1 of
		// Checkpoint1.
		Assert.Equal( 70f, lv.GetEnergyModule().Energy );
		Assert.True( ( lv.m_Checkpoint1.position - Pc.PlayerTr.position ).magnitude < 0.1f );
		// Clearing the pool destroys the spawned platform, and the animator gets the OnResetFight
		// bool.
		Assert.True( next == null && lv.m_BossAnimator.GetBool( "OnResetFight" ) );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void Lv7PlatformGeneratorsTakeTurnsAndWrapRound()
	{
		Lv7_Ctrl lv = Lv7();
		var z = new List<float>();
		for( int i = 0; i < 3; i++ )
		{
			lv.OnRecyclePlatform( GameObject.Find( "Platform2" ) );
			z.Add( GameObject.Find( "Platform2" ).transform.position.z );
		}
		// Each recycle spawns at the next generator, wrapping after the last: z 60, 70, 60.
		Assert.Equal( new List<float> { 60, 70, 60 }, z );
	}

	// how many actions the robot picks from while idle: only action 0 above 2/3 HP, action 1 too below it
	static int ActionCnt( Lv7_GiantRobot robot )
	{
		// Reads the private count by reflection.
		return (int)typeof( Lv7_GiantRobot ).GetField( "m_AvailActionCnt", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( robot );
	}

	// a bullet's hit on the head
	static void HitHead( Lv7_GiantRobot robot, int n )
	{
		for( int i = 0; i < n; i++ )
		{
			// Each hit takes a HitData from DMGCtrl and names the head as what was hit; one step
			// follows all the hits.
			HitData d = DMGCtrl.Instance.AcquireHitData();
			d.beHitTr = robot.m_HeadTr;
			DMGCtrl.Instance.OnHit( d );
		}
		Host.Step();
	}

	[Fact]
	public void Lv7RobotPicksActionsByHpAndFallsAtZero()
	{
		Lv7_Ctrl lv = Lv7();
		var robot = Object.FindObjectsOfType<Lv7_GiantRobot>()[0];
		Animator a = lv.m_BossAnimator;
		robot.SendMessage( "Msg_ShowHP" );
		robot.SendMessage( "OnResetFight" );
		a.Play( "Base Layer.Idle" );
		float angle = Vector3.Angle( robot.m_HeadTr.forward, Pc.PlayerTr.position - robot.m_HeadTr.position );
		// Over 60 idle steps the head turns toward the player by about 10 degrees, which the range
		// below allows within half a degree.
		Host.Step( 60 );
		// At full HP, 4 of 4, one action is available.
		Assert.Equal( 1, ActionCnt( robot ) );
		Assert.True( robot.m_HPPanel.gameObject.activeSelf );
		Assert.InRange( Vector3.Angle( robot.m_HeadTr.forward, Pc.PlayerTr.position - robot.m_HeadTr.position ), angle - 10.5, angle - 9.5 );
		HitHead( robot, 2 );
		// Two hits leave 2 of 4: the bar fills to 0.5, the frame turns red, and below 2/3 a second
		// action opens.
		Assert.True( robot.m_HPBar.fillAmount == 0.5f && robot.m_HPFrame.color.Equals( Color.red ) );
		Assert.Equal( 2, ActionCnt( robot ) );
		HitHead( robot, 1 );
		// At 1 of 4 the animator runs at 1.5 speed; the fourth hit sets OnDead.
		Assert.True( a.speed == 1.5f && !a.GetBool( "OnDead" ) );
		HitHead( robot, 1 );
		Assert.True( a.GetBool( "OnDead" ) );

		// clap and swipe push the player away from the hand; the swipe takes its collider for 2 s
		Pc.PlayerTr.position = Vector3.up;
		robot.SendMessage( "Msg_Clap" );
		Host.Step();
		// The player at (0,1,0), with the hand at (3,1,3), is pushed along -x faster than 10.
		Assert.True( Pc.PlayerRb.velocity.x < -10 );
		Pc.PlayerTr.position = Vector3.up;
		Obj( "Swipe", new Vector3( 0.4f, 1, 0 ), false ).AddComponent<Lv7_SwipeHit>().m_RobotScript = robot;
		Host.Step();
		// A swipe 0.4 from the player plays HugeImpact1 and disables the player's collider.
		Assert.True( Scene.Printed( "sound HugeImpact1" ) && !Pc.PlayerTr.collider.enabled );
		robot.SendMessage( "Msg_End" );
		// After Msg_End, 160 steps load Lv8.
		Host.Step( 160 );
		Assert.Equal( "Lv8", Application.loadedLevelName );
		Assert.False( Scene.Printed( "[Error]" ) );
	}
}
