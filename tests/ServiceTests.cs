/*
 * Exercises the game's services, namely profiles, sound, input mapping, timed input sequences and
 * the command console, through their public calls and the collected output and screen lines. Each
 * test starts the level with a fresh PlayerPrefs folder, so profile saves never leak between
 * tests. Frame counts assume 1/60 s per step: 3 frames are 0.05 s and 15 frames are 0.25 s. The
 * helpers count output lines, press keys for a frame, hold Submit for a number of frames, and find
 * the console's edit text.
 */
using System.Collections.Generic;
using OBDEZA;
using UnityEngine;
using Xunit;

// profiles, audio, input, the console
public class ServiceTests
{
	/// <summary>
	/// Counting lets a test check that a message appears an exact number of times.
	/// </summary>
	static int Count( string text ) { return Host.Output.FindAll( l => l.Contains( text ) ).Count; }

	// holds keys for one frame, then one frame with nothing held
	static void Press( params KeyCode[] keys ) { Host.Hold( keys ); Host.Step(); Host.ReleaseAll(); Host.Step(); }

	// holds Return (the Submit button) for frames, then one frame with nothing held
	static void Down( int frames ) { Host.Hold( KeyCode.Return ); Host.Step( frames ); Host.ReleaseAll(); Host.Step(); }

	/// <summary>
	/// First screen line starting with textarea, or null once the console is closed.
	/// </summary>
	static string EditText() { return Host.Screen.Find( l => l.StartsWith( "textarea" ) ); }

	[Fact]
	public void ProfilesSelectCreateDeleteAndSaveWithEvents()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		ProfileMgr pm = NonBehaviourSingleton<ProfileMgr>.Instance;
		// A fresh folder holds no saved profile, so FirstTime is set and slot 0 is current.
		Assert.True( pm.FirstTime );
		Assert.Equal( 0, pm.CurrentDataIdx );
		pm.CreateData( 1 );
		pm.SelectData( 1 );
		pm.CurrentData.Name = "Ann";
		List<string> fired = new List<string>();
		// Records each event's Name and returns DONE.
		SubscribeSlot.CallbackFunc log = a => { fired.Add( a.Name ); return SubscribeSlot.RES.DONE; };
		SubscribeSlot before = GlobalEventSet.Instance.SubscribeEvent( EvtBeforeSave.SNAME, log );
		SubscribeSlot after = GlobalEventSet.Instance.SubscribeEvent( EvtAfterSave.SNAME, log );
		// The save raises EvtBeforeSave and then EvtAfterSave, in that order.
		pm.SaveData();
		// Unsubscribed at once, so only this save is recorded.
		GlobalEventSet.Instance.UnsubscribeEvent( before );
		GlobalEventSet.Instance.UnsubscribeEvent( after );
		Assert.Equal( new[] { "EvtBeforeSave", "EvtAfterSave" }, fired );
		Assert.True( pm.GetData( 1 ).Valid );
		// Only the created slot is valid; slot 0 was never created.
		Assert.False( pm.GetData( 0 ).Valid );

		// Deleting clears Valid and sets the name back to null.
		pm.DeleteData( 1 );
		Assert.False( pm.GetData( 1 ).Valid );
		Assert.Null( pm.GetData( 1 ).Name );
	}

	[Fact]
	public void SavedProfileReadsBackInAFreshProfileMgr()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		ProfileMgr pm = NonBehaviourSingleton<ProfileMgr>.Instance;
		pm.CreateData( 2 );
		UserProfile p = pm.GetData( 2 );
		p.Name = "Ann";
		p.CurrentLevel = "Lv5";
		// The score needs 33 bits, and its low 32 bits have the top bit set, so the check shows
		// the full long survives the save.
		p.SetHighScore( 0x1_8000_0001L );
		pm.SelectData( 2 );
		pm.SaveData();

		// A new ProfileMgr reads back what SaveData wrote: not first time, slot 2 current, and its
		// fields and score intact.
		pm = NonBehaviourSingleton<ProfileMgr>.Create();
		Assert.False( pm.FirstTime );
		Assert.Equal( 2, pm.CurrentDataIdx );
		p = pm.CurrentData;
		Assert.True( p.Valid );
		Assert.Equal( "Ann", p.Name );
		Assert.Equal( "Lv5", p.CurrentLevel );
		Assert.Equal( 0x1_8000_0001L, p.GetHighScore() );

		// Deleting zeroes the score in memory and, as a further fresh ProfileMgr shows, in what is
		// read back.
		pm.DeleteData( 2 );
		Assert.Equal( 0, pm.GetData( 2 ).GetHighScore() );
		Assert.Equal( 0, NonBehaviourSingleton<ProfileMgr>.Create().GetData( 2 ).GetHighScore() );
	}

	[Fact]
	public void AudioPlaysStopsAndMovesVolumes()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		AudioCtrl a = AudioCtrl.Instance;
		Transform player = NonBehaviourSingleton<PlayerCtrl>.Instance.PlayerTr;
		// Each PlayOneShot form logs its place differently: the player position when none is
		// given, the given point, or the transform's name; the follow forms add the delay.
		a.PlayOneShot( "Linked" );
		a.PlayOneShot( "Hit", new Vector3( 1, 2, 3 ) );
		a.PlayOneShot( "Swipe", player );
		a.PlayOneShotFollow( "Wind", player );
		a.PlayOneShotFollow( "Door", 0.5f, player );
		Assert.True( Scene.Printed( "sound Linked at " + player.position ) );
		Assert.True( Scene.Printed( "sound Hit at (1.0, 2.0, 3.0)" ) );
		Assert.True( Scene.Printed( "sound Swipe at " + player.name ) );
		Assert.True( Scene.Printed( "sound Wind follows " + player.name ) );
		Assert.True( Scene.Printed( "sound Door follows " + player.name + " delay 0.5" ) );
		a.StopSound( "Wind" );
		// Stopping Wind twice logs a single stop; the second call logs nothing.
		a.StopSound( "Wind" );
		a.StopSound( "Door", player );
		Assert.Equal( 1, Count( "sound stop Wind" ) );
		Assert.True( Scene.Printed( "sound stop Door on " + player.name ) );
		a.SetSoundGroupVolumeImmidiate( "Wind", 0.3f );
		Assert.Equal( 0.3f, MasterAudio.GrabGroup( "Wind" ).groupMasterVolume );

		// footsteps: 0.5 s apart at speed 1, 0.2 s at speed 10
		foreach( float spd in new[] { 1f, 10f } ) {
			// Each pass clears the output, then plays Footsteps1 every frame for 60 frames, one
			// second, so 0.5 s apart gives 2 and 0.2 s gives 5.
			a.SetFootstepSpeed( spd );
			Host.Output.Clear();
			for( int i = 0; i < 60; i++ ) { a.PlayOneShot( "Footsteps1" ); Host.Step(); }
			Assert.Equal( spd == 1f ? 2 : 5, Count( "sound Footsteps1" ) );
		}

		MasterAudio.PlaylistMasterVolume = 1f;
		a.SetPlaylistVolume( 0.2f );		// over 0.5 s
		Host.Step( 15 );
		// 15 frames, 0.25 s, is halfway from 1 to 0.2, about 0.6; after 35 frames in all, past 0.5
		// s, the volume sits at 0.2.
		Assert.InRange( MasterAudio.PlaylistMasterVolume, 0.5f, 0.7f );
		Host.Step( 20 );
		Assert.InRange( MasterAudio.PlaylistMasterVolume, 0.19f, 0.21f );
		a.ChagePlaylist( "Boss" );
		a.StartPlaylist();
		a.FadePlaylist( 0f, 1f );
		// The playlist change and fade are checked by their log lines.
		Assert.True( Scene.Printed( "playlist next Boss" ) );
		Assert.True( Scene.Printed( "playlist fade 0 over 1" ) );
	}

	[Fact]
	public void InputMapsKeysAndMouseToActions()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		// Six keys and two mouse axes are set in one frame before the reads.
		Host.Hold( KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.W, KeyCode.D, KeyCode.LeftShift, KeyCode.Space );
		Host.SetAxis( "Mouse Y", 0.5f );
		Host.SetAxis( "Mouse X", 0.25f );
		Host.Step();
		foreach( string act in new[] { InputCtrl.ACT_LINK, InputCtrl.ACT_UNLINK, InputCtrl.ACT_LINKEFFECT1, InputCtrl.ACT_RUNNING, InputCtrl.ACT_JUMP } )
			Assert.True( InputCtrl.GetBool( act ), act );
		Assert.False( InputCtrl.GetBool( InputCtrl.ACT_LINKEFFECT2 ) );
		Assert.Equal( 1f, InputCtrl.GetFloat( InputCtrl.ACT_FORWARD ) );
		Assert.Equal( 1f, InputCtrl.GetFloat( InputCtrl.ACT_HORIZONTAL ) );
		// Mouse Y maps to the camera's x rotation with its sign flipped, so 0.5 reads as -0.5;
		// Mouse X maps to y rotation unchanged.
		Assert.Equal( -0.5f, InputCtrl.GetFloat( InputCtrl.ACT_CAM_XROT ) );
		Assert.Equal( 0.25f, InputCtrl.GetFloat( InputCtrl.ACT_CAM_YROT ) );

		Assert.False( Scene.Printed( "[Error]" ) );
		// An unknown action returns false, 0 or Vector2.zero and logs one error per call, three in
		// all.
		Assert.False( InputCtrl.GetBool( "Fly" ) );
		Assert.Equal( 0f, InputCtrl.GetFloat( "Fly" ) );
		Assert.Equal( Vector2.zero, InputCtrl.GetValue2( "Fly" ) );
		Assert.Equal( 3, Count( "[Error] InputCtrl.Get" ) );
	}

	[Fact]
	public void InputSequencesKeepTheirTimeLimits()
	{
		Scene.Start( "Lv2" );
		InputBufferSO so = (InputBufferSO)Resources.Load( "PCInput" );
		OneClickInputSeq click = new OneClickInputSeq { m_SeqName = "c", m_vrButton = "Submit" };
		OneClickHoldInputSeq hold = new OneClickHoldInputSeq { m_SeqName = "h", m_vrButton = "Submit" };
		DoubleClickInputSeq dbl = new DoubleClickInputSeq { m_SeqName = "d", m_vrButton = "Submit" };
		DoubleClickHoldInputSeq dblHold = new DoubleClickHoldInputSeq { m_SeqName = "dh", m_vrButton = "Submit" };
		// The sequence lists go on the PCInput asset before InputCtrl is created, because creating
		// it reads them.
		so.m_OneClickSeqs = new[] { click };
		so.m_OneClickHoldSeqs = new[] { hold };
		so.m_DoubleClickSeqs = new[] { dbl };
		so.m_DoubleClickHoldSeqs = new[] { dblHold };
		NonBehaviourSingleton<InputCtrl>.Create();	// reads PCInput, as MainCtrl.Init does
		Host.Step();

		Down( 3 );		// a click: shorter than 0.2 s
		Assert.True( click.Completed );
		Down( 15 );		// 0.25 s: too long for a click, too short for a hold
		Assert.False( click.Completed );
		// Held 15 frames, 0.25 s, the hold isn't complete; at 20 frames, about 0.33 s, it is.
		Host.Hold( KeyCode.Return );
		Host.Step( 15 );
		Assert.False( hold.Completed );
		Host.Step( 5 );
		Assert.True( hold.Completed );
		Host.ReleaseAll();
		Host.Step( 20 );

		Down( 3 );		// gaps up to 0.2 s make a double click
		// The gap is Down's release frame plus 5, so 6 frames or 0.1 s; in the next pair it is 1
		// plus 15, about 0.27 s, too long.
		Host.Step( 5 );
		Down( 3 );
		Assert.True( dbl.Completed );
		Host.Step( 20 );
		Down( 3 );
		Host.Step( 15 );
		Down( 3 );
		Assert.False( dbl.Completed );
		Host.Step( 20 );

		// a press held past the limit doesn't spoil the next double click
		Down( 19 );
		Host.Step( 20 );
		Down( 2 );
		Host.Step( 2 );
		Down( 2 );
		Assert.True( dbl.Completed );
		Host.Step( 20 );

		// Click, a 0.1 s gap, then hold: 5 held frames aren't enough, 20 in all complete the
		// double click hold.
		Down( 3 );
		Host.Step( 5 );
		Host.Hold( KeyCode.Return );
		Host.Step( 5 );
		Assert.False( dblHold.Completed );
		Host.Step( 15 );
		Assert.True( dblHold.Completed );
	}

	[Fact]
	public void ConsoleRunsLuaAndCSharp()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		// BackQuote opens the console; Control with Return runs the typed Lua.
		Press( KeyCode.BackQuote );
		Host.Type( "Print('hi')" );
		Host.Step();
		Host.Hold( KeyCode.LeftControl, KeyCode.Return );
		Host.Step();
		Host.Release( KeyCode.Return );		// Return goes up while Control is held: no second run
		Press( KeyCode.LeftControl );
		Assert.True( Scene.Printed( "[Log] hi" ) );
		// Print returns nothing, shown as Nothing in the first output area; each run adds a
		// numbered area.
		Assert.Contains( "textarea 1: Nothing", Host.Screen );

		Host.Type( "return 1+1" );
		Host.Click( "Execute" );
		Host.Step( 2 );
		Assert.Contains( "textarea 2: 2", Host.Screen );
		Host.Type( "error('boom')" );
		Host.Click( "Execute" );
		Host.Step( 2 );
		// A runtime error is shown as LUA_ERRRUN with a stack traceback.
		Assert.Contains( Host.Screen, l => l.StartsWith( "textarea 3: LUA_ERRRUN" ) && l.Contains( "stack traceback" ) );

		// With m_UseCSharp set, the text is evaluated as C#.
		CmdConsole.Instance.m_UseCSharp = true;
		Host.Type( "3*4" );
		Host.Click( "Execute" );
		Host.Step( 2 );
		Assert.Contains( "textarea 4: Result: 12", Host.Screen );

		// Closing removes the edit area, so EditText returns null.
		Host.Click( "Close" );
		Host.Step( 2 );
		Assert.Null( EditText() );
	}

	[Fact]
	public void ConsoleHistoryWrapsAtItsLength()
	{
		Scene.Start( "Lv2" );
		// Set before the first frame, so only the last three of five entries are kept: return 3 to
		// return 5.
		CmdConsole.Instance.m_HistoryLength = 3;
		Host.Step();
		Press( KeyCode.BackQuote );
		for( int i = 1; i <= 5; i++ ) {
			Host.Type( "return " + i );
			Host.Click( "Execute" );
			Host.Step();
		}
		Host.Step();
		// empty text: the newest first; then older down to the oldest kept, and back
		List<string> seen = new List<string>();
		// Each step holds Alt with the arrow for one frame and reads the edit text after the
		// release frame.
		foreach( KeyCode k in new[] { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow } ) {
			Press( KeyCode.LeftAlt, k );
			seen.Add( EditText() );
		}
		Assert.Equal( new[] { "return 5", "return 4", "return 3", "return 3", "return 4" }, seen.ConvertAll( s => s.Substring( 9 ) ) );
	}
}
