/*
 * Scene tests that start a level, build GameObjects around the player, drive input through Host
 * key holds and frame steps, and check component state, printed output and drawn screen lines. The
 * helpers create tagged objects, set protected serialized fields by reflection, and place a gun
 * core with its bullet pool ahead of the camera so that link and gun shots have a target. Each
 * test calls Scene.Start first, so the helpers and the Player and Lv properties act on a loaded
 * level.
 */
using System.Collections.Generic;
using System.Reflection;
using OBDEZA;
using UnityEngine;
using Xunit;

// hit switches, energy, death and respawn, the level helpers (levels without an own controller: NormalLvCtrl)
public class FlowTests
{
	static PlayerCtrl Player { get { return NonBehaviourSingleton<PlayerCtrl>.Instance; } }
	/// <summary>
	/// Looked up through LvUtil on each access, so it follows whichever level is loaded.
	/// </summary>
	static BaseLvCtrl Lv { get { return LvUtil.GetLvCtrl(); } }

	static GameObject Obj( string name, Vector3 pos, string tag = null )
	{
		GameObject go = new GameObject( name );
		go.transform.position = pos;
		if( tag != null )
			go.tag = tag;
		return go;
	}

	// inspector wiring of a protected serialized field
	static void Set( object o, string field, object v )
	{
		// Walks from the runtime type up through its base classes until one declares the field, so
		// fields private to a base class can be set. The field must exist in the chain, because
		// the loop has no other exit: past object the type becomes null and GetField throws.
		for( var t = o.GetType(); ; t = t.BaseType )
		{
			var f = t.GetField( field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
			if( f != null ) { f.SetValue( o, v ); return; }
		}
	}

	/// <summary>
	/// The key is held for one frame and released on the next, so every press costs two steps and
	/// the down and up edges fall on separate frames.
	/// </summary>
	static void Press( KeyCode k )
	{
		Host.Hold( k );
		Host.Step();
		Host.Release( k );
		Host.Step();
	}

	/// <summary>
	/// Counts matching output lines, for checks that a sound fired exactly once; Scene.Printed only
	/// tells whether it appeared.
	/// </summary>
	static int Count( string text ) { return Host.Output.FindAll( l => l.Contains( text ) ).Count; }

	/// <summary>
	/// True while a texture is drawn over the full rect 0,0,1024,768, which the tests read as the
	/// fader being up.
	/// </summary>
	static bool FaderDrawn() { return Host.Screen.Exists( l => l.StartsWith( "texture" ) && l.EndsWith( " 0,0,1024,768" ) ); }

	// a gun core 5 ahead of the player's camera with its bullet pool
	static GunCore GunCoreAhead()
	{
		// The prefab is registered as the resource Bullet and given to a pool whose GameObject
		// name matches m_BulletPoolName; Step(2) lets the pool and the core start before any shot.
		GameObject bullet = new GameObject( "Bullet" );
		bullet.AddComponent<Bullet>();
		Host.RegisterResource( "Bullet", bullet );
		Obj( "BulletPool", Vector3.zero ).AddComponent<PrefabPool>().m_Prefab = bullet;
		GameObject core = Obj( "GunCore", new Vector3( 0, 1.6f, 5 ), "Shootable" );
		core.AddComponent<SphereCollider>();
		GunCore gun = core.AddComponent<GunCore>();
		gun.m_BulletPoolName = "BulletPool";
		Host.Step( 2 );
		return gun;
	}

	/// <summary>
	/// One material and one sound per value, named by index, so values 3 gives Mat0..Mat2 and
	/// Switch0..Switch2.
	/// </summary>
	static HitSwitch Switch( Vector3 pos, bool twoValued, int values )
	{
		GameObject go = Obj( "HitSwitch", pos );
		go.layer = LayerMask.NameToLayer( "Hittable" );
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		HitSwitch hs = go.AddComponent<HitSwitch>();
		var mats = new List<Material>();
		var sounds = new List<string>();
		for( int i = 0; i < values; i++ )
		{
			mats.Add( new Material { name = "Mat" + i } );
			sounds.Add( "Switch" + i );
		}
		Set( hs, "m_Materials", mats );
		Set( hs, "m_SoundsOnChange", sounds );
		Set( hs, "m_TwoValueSwitch", twoValued );
		return hs;
	}

	[Fact]
	public void BulletHitFlipsHitSwitchAndResetRestoresIt()
	{
		Scene.Start( "Lv6" );
		HitSwitch hs = Switch( new Vector3( 10, 1.6f, 0 ), true, 2 );
		hs.m_OnValueChangeFunc = "PlayLightUpSound";
		hs.gameObject.AddComponent<Reset_CallFunc>().m_FuncName = "HandleResetable";
		GunCoreAhead();
		// Mouse0 links to the core first. The W shot is fired only after turning 90 degrees, so
		// the bullet travels along +x toward the switch at x 10.
		Press( KeyCode.Mouse0 );
		Player.PlayerTr.rotation = Quaternion.Euler( 0, 90, 0 );	// aim at the switch
		Press( KeyCode.W );
		Host.Step( 10 );
		// One hit takes the value from 0 to 1, swaps in Mat1 and plays Switch1; LightUp comes
		// through m_OnValueChangeFunc.
		Assert.Equal( 1, hs.Value );
		Assert.Equal( "Mat1", hs.renderer.sharedMaterial.name );
		Assert.True( Scene.Printed( "sound BulletHit1" ) && Scene.Printed( "sound Switch1" ) && Scene.Printed( "sound LightUp" ) );

		// The asserts follow the call with no step in between, so the reset applies within the
		// call: the switch is back at value 0 with Mat0.
		LvUtil.NotifyReset( 0 );
		Assert.Equal( 0, hs.Value );
		Assert.Equal( "Mat0", hs.renderer.sharedMaterial.name );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void HitSwitchWithMoreValuesCyclesBackToTheFirst()
	{
		Scene.Start( "Lv6" );
		HitSwitch hs = Switch( Vector3.zero, false, 3 );
		Host.Step();
		var hit = new List<int>();
		for( int i = 0; i < 4; i++ )
		{
			hs.OnBeHit( null );
			hit.Add( hs.Value );
		}
		// Three values, not two-valued: each hit advances by one and wraps, 0→1→2→0→1.
		Assert.Equal( new[] { 1, 2, 0, 1 }, hit );
		Assert.Equal( "Mat1", hs.renderer.sharedMaterial.name );
	}

	[Fact]
	public void EnergyPanelPaysForShotsAndTakesPickups()
	{
		Scene.Start( "Lv6" );
		Host.Step();
		// Builds an EnergyPanel under the ArmUI object; its label starts at 100.
		EnergyPanel panel = Lv.EnableEnergyModule( true );
		Transform value = GameObject.FindGameObjectWithTag( "ArmUI" ).transform.Find( "EnergyPanel/BG/Value" );
		Assert.Equal( "100", value.GetComponent<UILabel>().text );
		Obj( "Wall", new Vector3( 0, 1.6f, -5 ) ).AddComponent<BoxCollider>();
		GunCoreAhead();
		Press( KeyCode.Mouse0 );		// link shot at a core
		Assert.Equal( "96", value.GetComponent<UILabel>().text );
		Press( KeyCode.W );			// gun shot
		Assert.True( Scene.Printed( "sound BulletShoot1" ) );
		// Worked costs: linking to the core takes 100 to 96, and the gun shot takes 96 to 95.5.
		Assert.Equal( 95.5f, panel.Energy );
		Press( KeyCode.Mouse1 );
		Player.PlayerTr.rotation = Quaternion.Euler( 0, 180, 0 );
		Host.Step( 60 );
		Press( KeyCode.Mouse0 );		// link shot at the wall
		// Linking to the wall behind costs 1: 95.5 to 94.5.
		Assert.Equal( 94.5f, panel.Energy );

		GameObject pickup = Obj( "Energy", Player.PlayerTr.position );
		pickup.AddComponent<SphereCollider>().isTrigger = true;
		pickup.AddComponent<Energy>();
		Host.Step( 2 );
		// The pickup under the player is taken within two steps: energy reads 100 and the pickup
		// is destroyed.
		Assert.Equal( 100f, panel.Energy );
		Assert.True( Scene.Printed( "sound EnergyGet" ) && pickup == null );
		// The second pickup, met at full energy, stays in place and plays no second EnergyGet.
		GameObject full = Obj( "Energy", Player.PlayerTr.position );
		full.AddComponent<SphereCollider>().isTrigger = true;
		full.AddComponent<Energy>();
		Host.Step( 2 );
		Assert.True( Count( "sound EnergyGet" ) == 1 && full != null );

		Object.Destroy( full );
		Host.Step();
		Lv.EnableEnergyModule( false );
		Host.Step();
		Assert.Null( GameObject.FindGameObjectWithTag( "ArmUI" ).transform.Find( "EnergyPanel" ) );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void EnergyBelowOneStopsShootingAndAtOneRefusesGunShots()
	{
		Scene.Start( "Lv6" );
		Host.Step();
		EnergyPanel panel = Lv.EnableEnergyModule( true );
		GunCoreAhead();
		// At 0.5 the link shot does nothing; back at exactly 1 it works again.
		panel.Energy = 0.5f;
		Press( KeyCode.Mouse0 );
		Assert.False( Scene.Printed( "sound Linked" ) );
		panel.Energy = 1f;
		Press( KeyCode.Mouse0 );		// back at 1: shooting again
		Assert.True( Scene.Printed( "sound Linked" ) );
		// Set back to exactly 1, because the link shot just fired can take energy, as in the test
		// above.
		panel.Energy = 1f;
		Press( KeyCode.W );
		// At 1 a gun shot is refused with Switch_Err and costs nothing.
		Assert.True( Scene.Printed( "sound Switch_Err" ) );
		Assert.False( Scene.Printed( "sound BulletShoot1" ) );
		Assert.Equal( 1f, panel.Energy );
		panel.Energy = 50f;
		Host.Step( 20 );
		Press( KeyCode.W );			// energy back: gun shots again
		Assert.True( Scene.Printed( "sound BulletShoot1" ) );
		// At 50 the shot goes through and takes 0.5, leaving 49.5.
		Assert.Equal( 49.5f, panel.Energy );
	}

	[Fact]
	public void DeathTriggerResetsTheLevelAndRespawnsThePlayer()
	{
		Scene.Start( "Lv6" );
		GameObject door = Obj( "Door", new Vector3( 5, 1, 5 ) );
		door.AddComponent<ResetActive>().m_ResetActiveTo = true;
		GameObject anim = Obj( "Lift", new Vector3( -5, 1, 5 ) );
		anim.AddComponent<Animation>();
		anim.AddComponent<ResetAnimation>();
		GameObject box = Obj( "Box", new Vector3( 5, 3, 0 ) );
		Rigidbody rb = box.AddComponent<Rigidbody>();
		rb.useGravity = false;
		ResetTransform rt = box.AddComponent<ResetTransform>();
		rt.m_ResetRB = true;
		// Stores the box's present pose, (5,3,0), as the pose the reset restores.
		rt.m_XformData.CopyFrom( box.transform );
		GameObject light = Obj( "Light", Vector3.zero, "ResetLight" );
		GameObject death = Obj( "Death", new Vector3( 0, 1, 20 ), "LevelTrigger" );
		death.AddComponent<BoxCollider>().isTrigger = true;
		death.AddComponent<DeathTrigger>();
		GunCoreAhead();
		Press( KeyCode.Mouse0 );
		door.SetActive( false );
		anim.animation.Play( "Lift_Up" );
		rb.velocity = new Vector3( 10, 0, 0 );
		Host.Step( 10 );

		Player.PlayerTr.position = new Vector3( 0, 1, 20 );	// falls into the death zone
		Player.PlayerTr.rotation = Quaternion.Euler( 0, 90, 0 );
		Host.Step();
		Assert.True( Player.IsDead && !Player.AllowShoot );
		Assert.True( Scene.Printed( "sound Unlinked" ) && Scene.Printed( "sound DeathFall" ) );
		// 105 and then 110 steps, 215 in all, the wait the other tests also use for a full death
		// and respawn.
		Host.Step( 105 );
		Assert.InRange( LvUtil.GetBloomCP().intensity, 1f, 1.6f );
		Host.Step( 110 );
		Assert.False( Player.IsDead );
		Assert.True( Player.AllowShoot );
		// The respawn puts the player at (0,1,0) facing identity, though he was at (0,1,20) and
		// turned 90 degrees.
		Assert.Equal( new Vector3( 0, 1, 0 ), Player.PlayerTr.position );
		Assert.Equal( 0f, Quaternion.Angle( Quaternion.identity, Player.PlayerTr.rotation ), 1 );
		// Each change is undone: the door is active, the light is out, the death trigger's
		// collider is enabled, the lift is stopped and the box is at rest at (5,3,0).
		Assert.True( door.activeSelf && !light.activeSelf && death.collider.enabled );
		Assert.False( anim.animation.isPlaying );
		Assert.Equal( new Vector3( 5, 3, 0 ), box.transform.position );
		Assert.Equal( Vector3.zero, rb.velocity );
		Assert.True( FaderDrawn() );
		Assert.False( Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void DeathRunsOnceAndResetsOnlyResetablesMaskedForTheCheckpoint()
	{
		Scene.Start( "Lv6" );
		ResetActive at1 = Obj( "At1", Vector3.zero ).AddComponent<ResetActive>();
		ResetActive at0 = Obj( "At0", Vector3.zero ).AddComponent<ResetActive>();
		Set( at1, "m_HandleMask", 1 << 1 );
		Set( at0, "m_HandleMask", 1 << 0 );
		Host.Step();
		Lv.SetCheckpoint( 1 );
		Lv.OnDeath();
		Host.Step();
		Lv.OnDeath();			// a second death zone while dead
		Host.Step( 215 );
		Assert.Equal( 1, Count( "sound DeathFall" ) );
		Assert.True( Player.AllowShoot && !Player.IsDead );
		// The masks are bit sets, 2 for at1 and 1 for at0. At checkpoint 1 only at1, whose mask
		// holds bit 1, is reset, and it ends inactive while at0 stays active.
		Assert.False( at1.gameObject.activeSelf );
		Assert.True( at0.gameObject.activeSelf );
	}

	[Fact]
	public void LevelHelpersFadeTransportAndSetThePlayer()
	{
		Scene.Start( "Lv6" );
		Host.Step();
		Assert.True( FaderDrawn() );		// the level's start fade-in
		Host.Step( 200 );
		Assert.False( FaderDrawn() );
		Obj( "Checkpoint1", new Vector3( 20, 1, 0 ), "Checkpoint" );
		Lv.SetCheckpoint( 1 );
		Lv.FadeAndTransport();
		// At 60 steps the fader is drawn and the player has not moved; by 120 he stands at the
		// checkpoint's x 20; by 190 the fader is gone.
		Host.Step( 60 );
		Assert.True( FaderDrawn() );
		Assert.Equal( new Vector3( 0, 1, 0 ), Player.PlayerTr.position );
		Host.Step( 60 );
		Assert.Equal( 20f, Player.PlayerTr.position.x, 2 );
		Host.Step( 70 );
		Assert.False( FaderDrawn() );
		Lv.FadeOut();
		Host.Step( 200 );
		Assert.True( FaderDrawn() );

		Lv.SetPlayerInAnim( 1 );
		Assert.True( Player.FreezeControl && !Player.EnableAnimator );
		Lv.SetPlayerInAnim( 0 );
		Assert.True( !Player.FreezeControl && Player.EnableAnimator );
		Lv.SetBlur( 30 );
		Assert.Equal( 30f, LvUtil.GetMotionBlurCP().maxVelocity );
		Lv.PlayDoorSlideSound();
		Assert.True( Scene.Printed( "sound DoorSlide" ) );
		Lv.SetPlaylistVolume( 0.3f );
		Host.Step( 40 );
		Assert.Equal( 0.3f, MasterAudio.PlaylistMasterVolume, 1 );
		Lv.ChangeTimescale( 0.5f );
		Host.Step();
		// After ChangeTimescale(0.5), a step's deltaTime is 0.5/60, half of a 1/60 s step.
		Assert.Equal( 0.5f / 60, Time.deltaTime, 4 );
	}
}
