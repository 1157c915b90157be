/*
 * Builds small scenes inside a started level, steps the engine frame by frame, and checks the
 * results through component state and the lines Host collects in its output. Every test begins
 * with Scene.Start, which resets Host and gives it a new PlayerPrefs folder, so no objects or
 * saves carry over between tests. The assembly disables parallel tests, so the one static Host is
 * never driven by two tests at once. The private helpers build objects, wire signalers to
 * receivers, press keys and compare positions. Frame counts assume one step is 1/60 s, which the
 * 96-degree check bears out: 32 steps at 180 degrees per second.
 */
using System.Reflection;
using OBDEZA;
using UnityEngine;
using Xunit;

// signals, switches and the scene behaviours, each started as the game starts it
public class SceneTests
{
	/// <summary>
	/// Creates an active object at pos and adds the listed components in order; tests add the
	/// component under test afterwards, once the Animation, renderer or Rigidbody it drives is in
	/// place.
	/// </summary>
	static GameObject _Obj( string name, Vector3 pos, params System.Type[] comps )
	{
		GameObject go = new GameObject( name );
		go.transform.position = pos;
		foreach( System.Type t in comps )
			go.AddComponent( t );
		return go;
	}

	// the inspector's wiring of a signaler's targets
	static void _Wire( BaseSignaler s, params BaseReceiver[] targets )
	{
		// m_Targets is private, so it is set by reflection; if the field is renamed, GetField
		// returns null and this line throws NullReferenceException in every test that wires
		// targets.
		typeof( BaseSignaler ).GetField( "m_Targets", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( s, targets );
	}

	/// <summary>
	/// Counting rather than Printed lets a test tell a repeated sound from a single one.
	/// </summary>
	static int _Count( string text )
	{
		return Host.Output.FindAll( l => l.Contains( text ) ).Count;
	}

	/// <summary>
	/// One frame with the key down and one with it up, so both the press and the release edge are
	/// seen before returning.
	/// </summary>
	static void _Press( KeyCode k )
	{
		Host.Hold( k );
		Host.Step();
		Host.Release( k );
		Host.Step();
	}

	/// <summary>
	/// Compares by distance under 0.001 instead of exact Vector3 equality, and prints both vectors
	/// on failure.
	/// </summary>
	static void _Near( Vector3 a, Vector3 b )
	{
		Assert.True( ( a - b ).magnitude < 1e-3f, a + " vs " + b );
	}

	/// <summary>
	/// Found by tag on each use, so it always refers to the player of the level most recently
	/// started.
	/// </summary>
	static Transform _Player { get { return GameObject.FindWithTag( "Player" ).transform; } }

	[Fact]
	public void BoolSignalOnPlayerTriggerDrivesEachReceiverThenToggles()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		// The trigger sits at (0,1,6), where the player is moved later; with m_ByTrigger set, the
		// player entering it sends the signal.
		GameObject sig = _Obj( "Sig", new Vector3( 0, 1, 6 ) );
		sig.AddComponent<BoxCollider>().isTrigger = true;
		SS_Bool ss = sig.AddComponent<SS_Bool>();
		ss.m_ByTrigger = true;
		SR_Anim anim = _Obj( "A", Vector3.zero, typeof( Animation ) ).AddComponent<SR_Anim>();
		anim.m_AnimName = "Open";
		SR_AnimClip clip = _Obj( "B", Vector3.zero, typeof( Animation ) ).AddComponent<SR_AnimClip>();
		clip.m_Clip = new AnimationClip( "Shake" );
		SR_ChangeMat mat = _Obj( "C", Vector3.zero, typeof( MeshRenderer ) ).AddComponent<SR_ChangeMat>();
		mat.m_NewMat = new Material();
		GameObject d = _Obj( "D", Vector3.zero );
		// Starts inactive, so the SR_Active receiver's effect on the true signal is visible.
		d.SetActive( false );
		SR_CallFunc call = _Obj( "E", Vector3.zero ).AddComponent<SR_CallFunc>();
		call.m_Target = GameObject.FindWithTag( "SceneObjs" );
		call.m_Func = "PlayTriggerSound";
		SR_Sound snd = _Obj( "F", Vector3.zero ).AddComponent<SR_Sound>();
		snd.m_SoundName = "Hum";
		SR_TransformMover mover = _Obj( "G", Vector3.zero ).AddComponent<SR_TransformMover>();
		// The mover has 0.5 s to reach y 3, which the one-second wait covers; the door has 10 s to
		// reach y 10, so it is caught partway.
		mover.m_XformData.pos = new Vector3( 0, 3, 0 );
		mover.m_TotalTime = 0.5f;
		SR_DoorMover door = _Obj( "H", Vector3.zero ).AddComponent<SR_DoorMover>();
		door.m_XformData.pos = new Vector3( 0, 10, 0 );
		door.m_TotalTime = 10f;
		// Nine receivers of different kinds on one signaler, all driven by the same trigger.
		_Wire( ss, anim, clip, mat, d.AddComponent<SR_Active>(), call, snd, mover, door );
		Host.Step();

		_Player.position = new Vector3( 0, 1, 6 );
		Host.Step( 60 );
		Assert.True( anim.animation.IsPlaying( "Open" ) && clip.animation.IsPlaying( "Shake" ) );
		Assert.Same( mat.m_NewMat, mat.renderer.sharedMaterial );
		Assert.True( d.activeSelf );
		Assert.True( Scene.Printed( "sound Trigger" ) && Scene.Printed( "sound Hum" ) && Scene.Printed( "sound DoorSlide" ) );
		_Near( new Vector3( 0, 3, 0 ), mover.transform.position );
		// After firing, the trigger's collider is off and m_Value reads false, the value the next
		// Tick sends.
		Assert.False( sig.collider.enabled );
		Assert.False( ss.m_Value );

		ss.Tick();			// false: stops, hides, silences
		Vector3 doorAt = door.transform.position;
		Host.Step( 10 );
		Assert.False( anim.animation.IsPlaying( "Open" ) || clip.animation.IsPlaying( "Shake" ) );
		Assert.False( d.activeSelf );
		Assert.True( Scene.Printed( "sound stop Hum on F" ) );
		// The false signal calls PlayTriggerSound again, raising the count from 1 to 2.
		Assert.Equal( 2, _Count( "sound Trigger" ) );
		// At 10 units in 10 s the door is near y 1 after about a second; the range allows for the
		// frames around it.
		Assert.InRange( doorAt.y, 0.5f, 1.5f );
		// Ten more frames leave the door exactly where the false signal stopped it.
		Assert.Equal( doorAt, door.transform.position );
		Assert.True( ss.m_Value );
		ss.Tick();			// true again: the stopped door moves on
		Host.Step( 10 );
		Assert.True( door.transform.position.y > doorAt.y );
		// Checks that nothing in the whole run logged a warning or an error.
		Assert.False( Scene.Printed( "[Warning]" ) || Scene.Printed( "[Error]" ) );
	}

	[Fact]
	public void NullAndGenericSignalsForwardAndTheDefaultsWarn()
	{
		Scene.Start( "Lv2" );
		GameObject box = _Obj( "Box", new Vector3( 5, 1, 0 ), typeof( Rigidbody ) );
		SR_Rigidbody rb = box.AddComponent<SR_Rigidbody>();
		// These are the values the null signal must apply to the Rigidbody.
		rb.m_IsKinematic = true;
		rb.m_UseGravity = false;
		// A plain BaseReceiver logs a warning naming the value and the sender for each signal it
		// gets.
		BaseReceiver plain = _Obj( "Plain", Vector3.zero ).AddComponent<BaseReceiver>();
		SS_Null nul = _Obj( "Null", Vector3.zero ).AddComponent<SS_Null>();
		_Wire( nul, rb, plain );
		SS_Generic gen = _Obj( "Gen", Vector3.zero ).AddComponent<SS_Generic>();
		_Wire( gen, plain );
		Host.Step();

		nul.Tick();
		Assert.True( box.rigidbody.isKinematic );
		Assert.False( box.rigidbody.useGravity );
		Assert.True( Scene.Printed( "[Warning] BaseReceiver.OnSignal: from Null" ) );
		// Each SendSignal overload is logged with its type name and value; the char goes through
		// SendSignalObj and is logged as object.
		gen.SendSignal( true );
		gen.SendSignal( 2 );
		gen.SendSignal( 0.5f );
		gen.SendSignal( "s" );
		gen.SendSignalObj( 'c' );
		foreach( string w in new[] { "bool: True", "int: 2", "float: 0.5", "string: s", "object: c" } )
			Assert.True( Scene.Printed( "[Warning] BaseReceiver.OnSignal: " + w + ", from Gen" ), w );
	}

	[Fact]
	public void SwitchesAnswerEWithinTheirDistanceUnlessLockedOrMidInteraction()
	{
		Scene.Start( "Lv4" );
		// The two near switches answer E; the one at z 20 is beyond a switch's distance.
		GameObject sw = _Obj( "Switch", new Vector3( 0, 1, 2 ), typeof( Animator ) );
		GameObject lamp = _Obj( "Lamp", Vector3.zero );
		lamp.SetActive( false );
		_Wire( sw.AddComponent<SS_Bool>(), lamp.AddComponent<SR_Active>() );
		Switch s = sw.AddComponent<Switch>();
		s.m_LockAfterUse = true;
		GameObject sw1 = _Obj( "Switch1", new Vector3( 0, 1, -2 ), typeof( Animator ) );
		Switch1 s1 = sw1.AddComponent<Switch1>();
		GameObject far = _Obj( "Far", new Vector3( 0, 1, 20 ), typeof( Animator ), typeof( Switch1 ) );
		Host.Step();

		_Press( KeyCode.E );
		// One OK sound for each near switch and none for the far one.
		Assert.Equal( 2, _Count( "sound Switch_OK" ) );
		Assert.True( sw.GetComponent<Animator>().GetBool( "Interact" ) && sw1.GetComponent<Animator>().GetBool( "Interact" ) );
		Assert.False( far.GetComponent<Animator>().GetBool( "Interact" ) );
		Assert.True( lamp.activeSelf );
		Assert.True( s.m_Locked && s1.m_Locked );			// Lv4_Ctrl.OnSwitch locks it
		Assert.True( GameObject.FindWithTag( "SceneObjs" ).animation.IsPlaying( "Lv4_OnSwitch" ) );

		// Switch1 is unlocked, but its Animator is put into the Interact state, so a second E is
		// refused as mid-interaction while Switch stays locked: two error sounds, no new OK, and
		// the lamp is not toggled.
		s1.LockSwitch( false );
		sw1.GetComponent<Animator>().Play( "Interact" );
		_Press( KeyCode.E );
		Assert.Equal( 2, _Count( "sound Switch_OK" ) );
		Assert.Equal( 2, _Count( "sound Switch_Err" ) );
		Assert.True( lamp.activeSelf );
	}

	[Fact]
	public void PlayerTriggersCallTheLevelPlayItsAnimationAndLog()
	{
		Scene.Start( "Lv2" );
		// TriggerDetect and CollisionDetect log the enter and the exit; MsgTrigger and AnimTrigger
		// act on the level's SceneObjs object.
		GameObject t = _Obj( "T", new Vector3( 0, 1, 6 ), typeof( TriggerDetect ), typeof( CollisionDetect ) );
		t.AddComponent<BoxCollider>().isTrigger = true;
		t.AddComponent<MsgTrigger>().m_FuncName = "PlayTriggerSound";
		t.AddComponent<AnimTrigger>().m_AnimName = "Lv2_Anim";
		Host.Step();

		// In for one frame, then out for two, so both enter and exit happen.
		_Player.position = new Vector3( 0, 1, 6 );
		Host.Step();
		_Player.position = new Vector3( 0, 1, 0 );
		Host.Step( 2 );
		// A single sound shows the trigger fired once, and its collider is disabled afterwards.
		Assert.Equal( 1, _Count( "sound Trigger" ) );
		Assert.True( GameObject.FindWithTag( "SceneObjs" ).animation.IsPlaying( "Lv2_Anim" ) );
		Assert.False( t.collider.enabled );
		Assert.True( Scene.Printed( "OnTriggerEnter: enter trigger: name:Player" ) );
		Assert.True( Scene.Printed( "T: CollisionDetect.TriggerEnter: collider:Player" ) );
		Assert.True( Scene.Printed( "T: CollisionDetect.TriggerExit: collider:Player" ) );
	}

	[Fact]
	public void SpringerSoundsAndBoostsABodyLeavingIt()
	{
		Scene.Start( "Lv2" );
		// Without gravity the ball keeps moving along z at 6, through the springer at z 2 and into
		// the wall at z 9.
		GameObject ball = _Obj( "Ball", new Vector3( 20, 5, 0 ), typeof( SphereCollider ), typeof( Rigidbody ) );
		ball.rigidbody.useGravity = false;
		ball.rigidbody.velocity = new Vector3( 0, 0, 6 );
		_Obj( "Spring", new Vector3( 20, 5, 2 ), typeof( BoxCollider ), typeof( Springer ) ).collider.isTrigger = true;
		_Obj( "Wall", new Vector3( 20, 5, 9 ), typeof( BoxCollider ), typeof( CollisionDetect ) );

		Host.Step( 60 );
		Assert.True( Scene.Printed( "sound Springer" ) );
		// 6.6 is the entry speed of 6 raised by a tenth, compared to three decimals.
		Assert.Equal( 6.6f, ball.rigidbody.velocity.z, 3 );
		// Another second carries the ball to the wall, whose CollisionDetect logs the hit.
		Host.Step( 60 );
		Assert.True( Scene.Printed( "Wall: CollisionDetect.CollisionEnter: collider:Ball" ) );
	}

	[Fact]
	public void SpawnPointRefillsItsChildAfterTheDelay()
	{
		Scene.Start( "Lv2" );
		GameObject prefab = new GameObject( "Crate" );
		// Registered as a resource named Crate as well as set as m_ToSpawn.
		Host.RegisterResource( "Crate", prefab );
		ObjSpawnPoint sp = _Obj( "Spawn", new Vector3( 3, 2, 0 ) ).AddComponent<ObjSpawnPoint>();
		sp.m_ToSpawn = prefab;
		sp.m_SpawnDelay = 1f;
		// The first child appears within two frames.
		Host.Step( 2 );
		Assert.Equal( 1, sp.transform.childCount );
		Object.Destroy( sp.transform.GetChild( 0 ).gameObject );
		// 30 frames are half of the 1 s delay, so the point is still empty; 35 more, 65 in all,
		// pass the delay and a new child appears at the spawn point.
		Host.Step( 30 );
		Assert.Equal( 0, sp.transform.childCount );
		Host.Step( 35 );
		Assert.Equal( 1, sp.transform.childCount );
		_Near( new Vector3( 3, 2, 0 ), sp.transform.GetChild( 0 ).position );
	}

	[Fact]
	public void KeysAndTimeMoveTurnAndPushObjects()
	{
		Scene.Start( "Lv2" );
		// One KeyboardMovObj moves its transform, the other a kinematic Rigidbody in FixedUpdate;
		// both end 0.5 along x and z from their start.
		GameObject free = _Obj( "Free", new Vector3( 30, 5, 0 ), typeof( KeyboardMovObj ) );
		GameObject body = _Obj( "Body", new Vector3( 40, 5, 0 ), typeof( Rigidbody ), typeof( KeyboardMovObj ) );
		body.rigidbody.isKinematic = true;
		body.GetComponent<KeyboardMovObj>().m_FixedUpdate = true;
		ApplyForce[] pushers = new ApplyForce[3];
		// The pushers take InputDetect values 0, 1 and 2 in order; the asserts show that 0 pushes
		// once on key down, 1 once on key up, and 2 on each held step.
		for( int i = 0; i < 3; ++i ) {
			pushers[i] = _Obj( "P" + i, new Vector3( 50 + 5 * i, 5, 0 ), typeof( Rigidbody ) ).AddComponent<ApplyForce>();
			pushers[i].rigidbody.useGravity = false;
			pushers[i].m_InputDetect = (ApplyForce.InputDetect)i;
		}
		GameObject spin = _Obj( "Spin", new Vector3( 70, 5, 0 ), typeof( Rigidbody ), typeof( TestTorque ) );
		spin.rigidbody.useGravity = false;
		GameObject device = _Obj( "Device", new Vector3( 80, 5, 0 ), typeof( Lv1_GDeviceRotate ) );
		GameObject energy = _Obj( "Energy", new Vector3( 90, 5, 0 ), typeof( Energy ) );
		GameObject keep = _Obj( "Keep", Vector3.zero, typeof( KeepLocRot ) );
		keep.transform.parent = device.transform;
		keep.GetComponent<KeepLocRot>().m_LocRot = new Vector3( 0, 0, 30 );
		// ArmUI is given the player camera, whose rotation mouse X turns and which the arm must
		// copy.
		Transform cam = NonBehaviourSingleton<PlayerCtrl>.Instance.CamTr;
		GameObject arm = _Obj( "Arm", Vector3.zero );
		arm.AddComponent<ArmUI>().m_CamTr = cam;
		Host.Step();

		// Held for 30 frames with mouse X at 5, then released for one frame.
		Host.Hold( KeyCode.Keypad5, KeyCode.Keypad3, KeyCode.KeypadMultiply, KeyCode.LeftControl );
		Host.SetAxis( "Mouse X", 5 );
		Host.Step( 30 );
		Host.ReleaseAll();
		Host.Step( 1 );
		_Near( new Vector3( 30.5f, 5, 0.5f ), free.transform.position );
		_Near( new Vector3( 40.5f, 5, 0.5f ), body.transform.position );
		Assert.Equal( 15f, pushers[0].rigidbody.velocity.z, 3 );			// once on down
		// 30 held steps at 15 each give 450.
		Assert.Equal( 450f, pushers[2].rigidbody.velocity.z, 3 );			// each held step
		Assert.True( spin.rigidbody.angularVelocity.x > 0 );
		Assert.Equal( 96f, device.transform.eulerAngles.y, 1 );			// 32 frames at 180 per second
		Assert.Equal( 96f, energy.transform.eulerAngles.z, 1 );
		// KeepLocRot holds its local rotation while its parent, the device, turns.
		_Near( new Vector3( 0, 0, 30 ), keep.transform.localEulerAngles );
		Assert.NotEqual( Quaternion.identity, cam.rotation );
		Assert.Equal( cam.rotation, arm.transform.rotation );
		Host.Step();
		Assert.Equal( 15f, pushers[1].rigidbody.velocity.z, 3 );			// once on up, in the next fixed step

		Host.FrameTime = 1f / 30f;		// two fixed steps in the frame of the press: pushed once
		_Press( KeyCode.KeypadMultiply );
		Assert.Equal( 30f, pushers[0].rigidbody.velocity.z, 3 );
		Host.FrameTime = 1f / 120f;		// no fixed step in the frame of the press: pushed in the next
		_Press( KeyCode.KeypadMultiply );
		Assert.Equal( 45f, pushers[0].rigidbody.velocity.z, 3 );
	}

	[Fact]
	public void BoardsCycleTheirMaterialsAndTextures()
	{
		Scene.Start( "Lv2" );
		Material m0 = new Material(), m1 = new Material();
		Texture t0 = new Texture2D( 1, 1 ), t1 = new Texture2D( 1, 1 );
		GameObject b = _Obj( "Board", Vector3.zero, typeof( MeshRenderer ) );
		b.AddComponent<WHOboard>().m_Mats.AddRange( new[] { m0, m1 } );
		GameObject bt = _Obj( "BoardT", Vector3.zero, typeof( MeshRenderer ) );
		bt.renderer.sharedMaterial = new Material();
		bt.AddComponent<WHOboardT>().m_Texs.AddRange( new[] { t0, t1 } );
		Host.Step( 2 );
		Assert.Same( m0, b.renderer.sharedMaterial );
		Assert.Same( t0, bt.renderer.material.mainTexture );
		// Two frames show each board's first entry; 180 more, three seconds, show the second;
		// after 190 more the material list has wrapped back to m0.
		Host.Step( 180 );
		Assert.Same( m1, b.renderer.sharedMaterial );
		Assert.Same( t1, bt.renderer.material.mainTexture );
		Host.Step( 190 );
		Assert.Same( m0, b.renderer.sharedMaterial );
	}

	[Fact]
	public void CubeButtonsTweenSoundAndSendOnRelease()
	{
		Scene.Start( "Lv2" );
		// The cube is placed where the hover sound plays after two frames with no input.
		GameObject cube = _Obj( "Cube", new Vector3( 0, 1.6f, 3 ), typeof( BoxCollider ), typeof( MeshRenderer ) );
		cube.renderer.sharedMaterial = new Material();
		CubeButton btn = cube.AddComponent<CubeButton>();
		btn.m_BtnMode = CubeButton.Mode.Button;
		btn.m_NormalColor = Color.white;
		btn.m_MouseUpColor = Color.green;
		btn.m_HoverSnd = "Hover";
		btn.m_ClickSnd = "Click";
		btn.m_Target = GameObject.FindWithTag( "SceneObjs" );
		btn.m_FunctionName = "PlayTriggerSound";
		Host.Step( 2 );
		Assert.True( Scene.Printed( "sound Hover" ) );

		// Mouse0 down then up plays the click sound and calls PlayTriggerSound on SceneObjs.
		_Press( KeyCode.Mouse0 );
		Assert.True( Scene.Printed( "sound Click" ) && Scene.Printed( "sound Trigger" ) );
		Host.Step( 60 );
		Assert.Equal( Color.white, cube.renderer.material.color );			// Button: back to normal
		Assert.Equal( 0, btn.Value );

		btn.m_BtnMode = CubeButton.Mode.Toggle;
		_Press( KeyCode.Mouse0 );
		Host.Step( 60 );
		Assert.Equal( Color.green, cube.renderer.material.color );			// Toggle: keeps the up colour
		Assert.Equal( 1, btn.Value );
		_Press( KeyCode.Mouse0 );
		Host.Step( 60 );
		Assert.Equal( Color.white, cube.renderer.material.color );			// toggled back down
		Assert.Equal( 0, btn.Value );
		// One call for each of the three releases.
		Assert.Equal( 3, _Count( "sound Trigger" ) );
	}

	[Fact]
	public void PlayerIsGroundedOnlyWhileItsFeetTouch()
	{
		Scene.Start( "Lv2" );
		// Ten frames to settle on the ground; once raised to y 20, the player is airborne within
		// two frames and grounded again within three seconds.
		Host.Step( 10 );
		Assert.True( PlayerCtrl.Instance.IsGrounded );
		_Player.position = new Vector3( 0, 20, 0 );
		Host.Step( 2 );
		Assert.False( PlayerCtrl.Instance.IsGrounded );
		Host.Step( 180 );
		Assert.True( PlayerCtrl.Instance.IsGrounded );
	}
}
