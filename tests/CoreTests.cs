/*
 * Each test calls Scene.Start("Lv2") first, then builds a core as a tagged box in front of the
 * player, links to it with a left-button shot, and drives the player through Host's held keys,
 * mouse axes and steps. The assertions read the link flags, the player's body, and the output
 * lines Host collects. The helpers share that flow: Core, Box and Body build objects, while Press,
 * Shoot and Look turn input into steps. Count and Scene.Printed check what was printed. Player
 * reads the PlayerCtrl singleton anew on every use.
 */
using System.Linq;
using OBDEZA;
using UnityEngine;
using Xunit;

// the cores and bullets: each core built in front of the camera in a host-built level and linked by a real shot
public class CoreTests
{
	/// <summary>
	/// Counts OnBeHit calls. The first test puts one on the "Hittable" layer and expects 3, while
	/// the second puts one on "Default" and expects 0.
	/// </summary>
	class HitLog : Hittable
	{
		public int m_Hits;
		public override void OnBeHit( HitData data ) { ++m_Hits; }
	}

	static PlayerCtrl Player { get { return NonBehaviourSingleton<PlayerCtrl>.Instance; } }

	/// <summary>
	/// The "Shootable" tag and the BoxCollider make the object a shot target. With body set it gets
	/// a non-kinematic Rigidbody without gravity, so it keeps still until a test gives it a
	/// velocity.
	/// </summary>
	static T Core<T>( Vector3 pos, bool body = false ) where T : BaseGCore
	{
		GameObject go = new GameObject( typeof( T ).Name );
		go.tag = "Shootable";
		go.transform.position = pos;
		go.AddComponent<BoxCollider>();
		if( body )
			go.AddComponent<Rigidbody>().useGravity = false;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Unknown names such as "Hittable" take the next free stub layer from 8 on, and the same name
	/// gives the same layer on later calls.
	/// </summary>
	static GameObject Box( Vector3 pos, Vector3 size, string layer = "Default" )
	{
		GameObject go = new GameObject( "Box" );
		go.transform.position = pos;
		go.layer = LayerMask.NameToLayer( layer );
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	// holds the keys for some frames, then lets them go
	static void Press( int frames, params KeyCode[] keys )
	{
		Host.Hold( keys );
		Host.Step( frames );
		Host.Release( keys );
	}

	static void Shoot()
	{
		// Two frames with the left button held, then one more step with it released.
		Press( 2, KeyCode.Mouse0 );
		Host.Step();
	}

	// turns the player (degrees right) and tilts the camera (degrees up) through the mouse
	static void Look( float right, float up )
	{
		// Axis values are the wanted degrees over 1.1, so 90 gives about 81.82. They last one step
		// and are zeroed after it, so each call turns only once.
		Host.SetAxis( "Mouse X", right / 1.1f );
		Host.SetAxis( "Mouse Y", up / 1.1f );
		Host.Step();
		Host.SetAxis( "Mouse X", 0 );
		Host.SetAxis( "Mouse Y", 0 );
	}

	static int Count( string text )
	{
		// Counts matching lines across all output so far, so the later sound asserts in the gun
		// test include the first link and unlink.
		return Host.Output.Count( l => l.Contains( text ) );
	}

	static float Dist( Component core )
	{
		return ( Player.PlayerRb.position - core.transform.position ).magnitude;
	}

	static void BulletPool()
	{
		// The same object is registered as resource "Bullet" and is the prefab of the pool named
		// "Bullets", the name Gun writes into m_BulletPoolName.
		GameObject bullet = new GameObject( "Bullet" );
		bullet.AddComponent<Bullet>();
		Host.RegisterResource( "Bullet", bullet );
		new GameObject( "Bullets" ).AddComponent<PrefabPool>().m_Prefab = bullet;
	}

	static GunCore Gun()
	{
		GunCore gun = Core<GunCore>( new Vector3( 0, 1.6f, 10 ) );
		gun.m_BulletPoolName = "Bullets";
		return gun;
	}

	[Fact]
	public void GunCoreShootsBulletsAtTheAimEveryIntervalAndUnlinks()
	{
		Scene.Start( "Lv2" );
		// After Look(90, 0) the player faces this target 20 units off on x. Three shots, hits and
		// hit prints are expected over the following 70 steps, with no bullet left out.
		HitLog target = Box( new Vector3( 20, 1.6f, 0 ), Vector3.one * 3, "Hittable" ).AddComponent<HitLog>();
		BulletPool();
		GunCore gun = Gun();
		Shoot();
		Assert.True( gun.m_IsLinked && Player.IsLinked );
		Look( 90, 0 );
		Press( 50, KeyCode.W );
		Host.Step( 20 );
		Assert.Equal( 3, Count( "BulletShoot1" ) );
		Assert.Equal( 3, target.m_Hits );
		Assert.Equal( 3, Count( "BulletHit1" ) );
		Assert.Empty( Object.FindObjectsOfType<Bullet>() );

		// The right button must unlink both sides and print "Unlinked".
		Press( 2, KeyCode.Mouse1 );
		Assert.False( gun.m_IsLinked || Player.IsLinked );
		Assert.True( Scene.Printed( "Unlinked" ) );

		// linked from beyond m_UnlinkDist: unlinked at the next step
		gun.transform.position = new Vector3( 0, 1.6f, 25 );
		// Turns back toward the moved gun; this is the second link, so both sound counts must
		// reach 2.
		Look( -90, 0 );
		Host.Step( 60 );
		Shoot();
		Assert.Equal( 2, Count( "sound Linked" ) );
		Assert.Equal( 2, Count( "sound Unlinked" ) );
		Assert.False( gun.m_IsLinked );
	}

	// the bullet passes its own source (a barrel under the core's body), hits a plain wall without OnBeHit, and a
	// bullet that meets nothing goes back to its pool once past m_MaxDist
	[Fact]
	public void BulletHitsWhatItMeetsButNotItsSourceAndReturnsToItsPool()
	{
		Scene.Start( "Lv2" );
		HitLog wall = Box( new Vector3( 20, 1.6f, 0 ), new Vector3( 1, 10, 40 ) ).AddComponent<HitLog>();
		BulletPool();
		GunCore gun = Gun();
		// The kinematic body also becomes the barrel's attachedRigidbody, since the stub looks up
		// through parents, so gun and barrel share one body.
		gun.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Box( new Vector3( 1.5f, 1.6f, 9.2f ), Vector3.one * 0.6f ).transform.parent = gun.transform;
		Shoot();
		Look( 90, 0 );
		Press( 1, KeyCode.W );
		Host.Step( 15 );
		// 19.5 is the wall's centre x of 20 less half its 1-unit thickness, the face a ray along
		// +x meets first.
		Assert.True( Scene.Printed( "BulletHit1 at (19.5, 1.6, 0.0)" ) );
		Assert.Equal( 0, wall.m_Hits );
		Assert.Empty( Object.FindObjectsOfType<Bullet>() );

		// Facing -x, nothing is in the way, so the bullet is still out after 50 steps and gone 15
		// steps later, with the hit count unchanged.
		Look( 180, 0 );
		Host.Step( 20 );
		Press( 1, KeyCode.W );
		Host.Step( 50 );
		Assert.Single( Object.FindObjectsOfType<Bullet>() );
		Host.Step( 15 );
		Assert.Empty( Object.FindObjectsOfType<Bullet>() );
		Assert.Equal( 1, Count( "BulletHit1" ) );
	}

	[Fact]
	public void RotateCorePullsAndOrbitsTheLinkAxisWhileAirborne()
	{
		Scene.Start( "Lv2" );
		Look( 0, 45 );
		// 7.07 is 10·sin 45° and 8.67 is 1.6 plus that, so the core lies 10 units from (0, 1.6, 0)
		// along a 45° rise in the y-z plane.
		RotateCore core = Core<RotateCore>( new Vector3( 0, 8.67f, 7.07f ) );
		Shoot();
		Assert.True( core.m_IsLinked && !Player.PlayerRb.useGravity );
		// W pulls to 6 units. The 60 steps after it should turn the offset by about 45° at the
		// same radius without leaving the x = 0 plane.
		Press( 90, KeyCode.W );
		Assert.InRange( Dist( core ), 5.99f, 6.01f );
		Vector3 a = Player.PlayerRb.position - core.transform.position;
		Host.Step( 60 );
		Vector3 b = Player.PlayerRb.position - core.transform.position;
		Assert.InRange( Vector3.Angle( a, b ), 44f, 46f );
		Assert.InRange( b.magnitude, 5.99f, 6.01f );
		Assert.InRange( b.x, -0.01f, 0.01f );
		Press( 2, KeyCode.Mouse1 );
		Assert.True( !core.m_IsLinked && Player.PlayerRb.useGravity );
	}

	// grounded it stops and Space jumps; airborne it swings on a rope no longer than at link time, W/S push
	[Fact]
	public void SwingCoreStopsOnGroundAndSwingsAirborne()
	{
		Scene.Start( "Lv2" );
		Look( 0, 45 );
		SwingCore core = Core<SwingCore>( new Vector3( 0, 8.67f, 7.07f ) );
		Shoot();
		Assert.True( core.m_IsLinked && !Player.PlayerRb.useGravity );
		// The rope length is taken at link time. The loop below checks it before each of its 60
		// steps, the first check before any step.
		float rope = Dist( core );
		Host.Step( 10 );
		Assert.Equal( Vector3.zero, Player.PlayerRb.velocity );
		Press( 3, KeyCode.Space );
		Host.Step( 5 );
		Assert.False( Player.IsGrounded );
		float spd = Player.PlayerRb.velocity.magnitude;
		Press( 1, KeyCode.W );
		// One W frame adds m_ForceMul to the speed and one S frame takes it off again, both
		// checked to whole units.
		Assert.Equal( spd + core.m_ForceMul, Player.PlayerRb.velocity.magnitude, 0 );
		Assert.True( Scene.Printed( "Swing_F" ) );
		Press( 1, KeyCode.S );
		Assert.Equal( spd, Player.PlayerRb.velocity.magnitude, 0 );
		Assert.True( Scene.Printed( "Swing_B" ) );
		for( int i = 0; i < 60; i++, Host.Step() )
			Assert.True( Dist( core ) < rope + 1e-3f );
		Press( 2, KeyCode.Mouse1 );
		Assert.True( !core.m_IsLinked && Player.PlayerRb.useGravity );
	}

	// the player moves with the core's body; S unlinks without launch; so does the body going beyond m_MaxConnDist
	[Fact]
	public void LaunchCoreCarriesThePlayerAndUnlinksWithoutLaunch()
	{
		Scene.Start( "Lv2" );
		Box( new Vector3( 0, 0.5f, 4 ), new Vector3( 10, 1, 1 ) );
		LaunchCore core = Core<LaunchCore>( new Vector3( 0, 1.6f, 10 ), true );
		Shoot();
		Assert.True( core.m_IsLinked && !Player.PlayerRb.useGravity );
		core.rigidbody.velocity = new Vector3( 3, 0, 0 );
		Host.Step( 30 );
		// Expects about 1.5, which 3 units per second gives over 30 steps if a step is 1/60 s.
		Assert.InRange( Player.PlayerRb.position.x, 1.4f, 1.6f );
		Press( 2, KeyCode.S );
		Assert.False( core.m_IsLinked );
		Assert.Equal( 0, Player.PlayerRb.velocity.z, 3 );

		core.rigidbody.velocity = Vector3.zero;
		Host.Step( 60 );
		Shoot();
		// At 20 units per second the core is still linked after 30 steps but passes m_MaxConnDist
		// within 60 more. Either way the player's z velocity must stay 0.
		core.rigidbody.velocity = new Vector3( 0, 0, 20 );
		Host.Step( 30 );
		Assert.True( core.m_IsLinked );
		Host.Step( 60 );
		Assert.False( core.m_IsLinked );
		Assert.Equal( 0, Player.PlayerRb.velocity.z, 3 );
	}

	// RMB launches along the camera's forward, from m_MaxForce when near down toward m_MinForce when farther
	[Fact]
	public void LaunchCoreForceByDistance()
	{
		Scene.Start( "Lv2" );
		LaunchCore core = Core<LaunchCore>( new Vector3( 0, 1.6f, 17f ), true );
		Shoot();
		Press( 2, KeyCode.Mouse1 );
		Assert.False( core.m_IsLinked );
		Assert.Equal( 29f, Player.PlayerRb.velocity.z, 1 );
	}

	[Fact]
	public void IntroCorePullsAndPushesBetween6And100()
	{
		Scene.Start( "Lv2" );
		IntroCore core = Core<IntroCore>( new Vector3( 0, 1.6f, 10 ) );
		Shoot();
		Assert.True( core.m_IsLinked && !Player.PlayerRb.useGravity );
		// 90 W frames should reach the lower bound of 6, and 1200 S frames the upper bound of 100.
		Press( 90, KeyCode.W );
		Assert.InRange( Dist( core ), 5.999f, 6.001f );
		Press( 1200, KeyCode.S );
		Assert.InRange( Dist( core ), 99.9f, 100.001f );
		Press( 2, KeyCode.Mouse1 );
		Assert.True( !core.m_IsLinked && Player.PlayerRb.useGravity );
	}

	/// <summary>
	/// The stub ConfigurableJoint only stores connectedBody and adds no constraint, so the plate
	/// moves only by its own velocity and gravity.
	/// </summary>
	static Rigidbody Body( Vector3 pos, Rigidbody core )
	{
		Rigidbody rb = Box( pos, Vector3.one ).AddComponent<Rigidbody>();
		rb.useGravity = false;
		rb.gameObject.AddComponent<ConfigurableJoint>().connectedBody = core;
		return rb;
	}

	// W/S drive it about ± its axis ("RotateDrive" while it spins); its link lines show only after Lv6_1's OnSwitch2
	[Fact]
	public void RotateDriveCoreTurnsAndShowsItsLinksOnSwitch2()
	{
		Scene.Start( "Lv2" );
		RotateDriveCore core = Core<RotateDriveCore>( new Vector3( 0, 1.6f, 10 ), true );
		RotateDriveCore core2 = Core<RotateDriveCore>( new Vector3( 10, 1.6f, 10 ), true );
		Rigidbody plate = Body( new Vector3( 0, 1.6f, 14 ), core.rigidbody );
		core.m_LinkedLst.Add( plate );
		Lv6_1_Ctrl lv = new GameObject( "Lv6_1" ).AddComponent<Lv6_1_Ctrl>();
		lv.m_Core1 = core;
		lv.m_Core2 = core2;
		Shoot();
		// The line sits under the plate once linked, but must stay disabled until OnSwitch2 and
		// the step after it.
		LineRenderer line = plate.GetComponentInChildren<LineRenderer>();
		Assert.True( core.m_IsLinked );
		Assert.False( line.enabled );
		Press( 30, KeyCode.W );
		// The spin about z is positive after W and must turn negative within 60 frames of S.
		Assert.True( core.rigidbody.angularVelocity.z > 0.01f );
		Assert.True( Scene.Printed( "RotateDrive" ) );
		Press( 60, KeyCode.S );
		Assert.True( core.rigidbody.angularVelocity.z < -0.01f );

		lv.OnSwitch2();
		Host.Step();
		Assert.True( line.enabled );
		Assert.Equal( plate.position, line.GetPosition( 1 ) );
		Press( 2, KeyCode.Mouse1 );
		Assert.False( core.m_IsLinked );
	}

	// never linkable; its lines follow its bodies
	[Fact]
	public void SpringCoreIsNotLinkableAndItsLinesFollow()
	{
		Scene.Start( "Lv2" );
		SpringCore core = Core<SpringCore>( new Vector3( 0, 1.6f, 10 ), true );
		Rigidbody plate = Body( new Vector3( 3, 5, 10 ), core.rigidbody );
		plate.useGravity = true;
		core.m_LinkedLst.Add( plate );
		// A shot at this core links nothing and prints "NothingAhead".
		Shoot();
		Assert.False( core.IsLinked() || Player.IsLinked );
		Assert.True( Scene.Printed( "NothingAhead" ) );
		Host.Step( 40 );
		LineRenderer line = plate.GetComponent<LineRenderer>();
		Vector3 at = plate.position;
		// The plate falls, yet the line's far end equals its position from before this step, so
		// the line is set before that step's physics move.
		Host.Step();
		Assert.True( at.y < 4 && plate.position.y < at.y );
		Assert.Equal( at, line.GetPosition( 1 ) );
		Assert.Equal( core.transform.position, line.GetPosition( 0 ) );
	}
}
