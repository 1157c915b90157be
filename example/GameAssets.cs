// The assets that the engine's editor would hold, in their plainest working form, and the level scenes the
// engine would load: registered with the engine stand-in's Host. The example and the tests use this one class.
using System;
using UnityEngine;
using OBDEZA;

public static class GameAssets
{
	// registers the prefabs and resources, and builds a level's scene on Application.LoadLevel(name)
	public static void Register()
	{
		GameObject gs = new GameObject( "GlobalScript" );
		gs.tag = Constants.Tags.GlobalScript;
		gs.AddComponent<ConfigData>().FaderTex = new Texture2D( 1, 1 );
		gs.AddComponent<AudioCtrl>();
		gs.AddComponent<MainCtrl>();
		gs.AddComponent<CmdConsole>();
		gs.AddComponent<LastFixedUpdate>();
		Host.RegisterResource( "GlobalScript", gs );
		Host.ExecutionOrder[typeof( LastFixedUpdate )] = 100;	// clears the player's contacts after every other FixedUpdate

		Host.RegisterResource( "PCInput", ScriptableObject.CreateInstance<InputBufferSO>() );
		Host.RegisterResource( "Cursor", new Texture2D( 64, 64 ) { name = "Cursor" } );
		Host.RegisterResource( "Cursor0", new Texture2D( 64, 64 ) { name = "Cursor0" } );

		GameObject panel = new GameObject( "EnergyPanel" );
		GameObject bg = new GameObject( "BG" );
		bg.transform.parent = panel.transform;
		GameObject value = new GameObject( "Value" );
		value.transform.parent = bg.transform;
		value.AddComponent<UILabel>().text = "100";
		panel.AddComponent<EnergyPanel>();
		Host.RegisterResource( "EnergyPanel", panel );

		Host.SceneBuilder = BuildLevel;
	}

	// ground, the player rig, Checkpoint0, the SceneObjs object with the level's controller, and a GS_Watcher
	public static void BuildLevel( string name )
	{
		GameObject ground = new GameObject( "Ground" );
		ground.transform.position = new Vector3( 0, -0.5f, 0 );
		ground.AddComponent<BoxCollider>().size = new Vector3( 200, 1, 200 );

		GameObject player = new GameObject( "Player" );
		player.tag = Constants.Tags.Player;
		player.layer = LayerMask.NameToLayer( "Player" );
		player.transform.position = new Vector3( 0, 1, 0 );
		player.AddComponent<Rigidbody>();
		player.AddComponent<CapsuleCollider>();
		player.AddComponent<Animator>();
		player.AddComponent<PlayerCollide>();

		GameObject feet = _Child( "Feet", player, new Vector3( 0, -0.95f, 0 ) );
		feet.layer = player.layer;
		BoxCollider feetBox = feet.AddComponent<BoxCollider>();
		feetBox.size = new Vector3( 0.5f, 0.1f, 0.5f );
		feetBox.isTrigger = true;

		GameObject cam = _Child( "Camera", player, new Vector3( 0, 0.6f, 0 ) );
		cam.tag = Constants.Tags.MainCam;
		cam.AddComponent<Camera>();
		cam.AddComponent<FastBloom>();
		cam.AddComponent<CameraMotionBlur>();
		_Child( "ArmUI", cam, new Vector3( 0.3f, -0.3f, 0.5f ) ).tag = Constants.Tags.ArmUI;

		GameObject laser = _Child( "Laser", cam, new Vector3( 0.3f, -0.3f, 0.5f ) );
		LineRenderer line = laser.AddComponent<LineRenderer>();
		line.sharedMaterial = new Material();
		line.enabled = false;		// off until a shot

		GameObject chkpt = new GameObject( "Checkpoint0" );
		chkpt.tag = Constants.Tags.Checkpoint;
		chkpt.transform.position = player.transform.position;

		GameObject sceneObjs = new GameObject( "SceneObjs" );
		sceneObjs.tag = Constants.Tags.SceneObjs;
		sceneObjs.AddComponent<Animation>();
		sceneObjs.AddComponent( _LevelCtrl( name ) );

		new GameObject( "GS_Watcher" ).AddComponent<GS_Watcher>();
	}

	static Type _LevelCtrl( string name )
	{
		switch( name )
		{
		case "Lv1":	return typeof( Lv1_Ctrl );
		case "Lv2":	return typeof( Lv2_Ctrl );
		case "Lv3":	return typeof( Lv3_Ctrl );
		case "Lv4":	return typeof( Lv4_Ctrl );
		case "Lv5":	return typeof( Lv5_Ctrl );
		default:	return typeof( NormalLvCtrl );
		}
	}

	static GameObject _Child( string name, GameObject parent, Vector3 localPos )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPos;
		return go;
	}
}
