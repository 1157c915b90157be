// The start: does the engine's part through the engine stand-in's Host. Loads the level named by the first argument
// (default Lv1) and runs frames of 1/60 s from lines on standard input:
//   <frames> [tokens]   holds the tokens for that many frames: KeyCode names (W, Space, Mouse0, ...), MouseX=<d>,
//                       MouseY=<d> (per frame), Click=<caption> (a GUI button), Type=<text> (rest of the line)
//   show                prints the last frame's screen and the player's position
//   quit                runs one last frame with nothing held, so the last line's input takes effect (the game
//                       reads input in its FixedUpdate, which comes before Update in a frame), then ends; so
//                       does the end of input
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main( string[] args )
	{
		Application.persistentDataPath = Environment.CurrentDirectory;
		GameAssets.Register();
		Host.SceneBuilder += name => Host.Print( "level " + name + " loaded" );
		Host.LoadScene( args.Length > 0 ? args[0] : "Lv1" );

		string line;
		while( ( line = Console.ReadLine() ) != null && line.Trim() != "quit" )
		{
			line = line.Trim();
			if( line.Length == 0 )
				continue;
			if( line == "show" )
				_Show();
			else if( !_Run( line ) )
				Console.WriteLine( "error: can't read line: " + line );
		}
		Host.Step();
	}

	static bool _Run( string line )
	{
		int typeAt = line.IndexOf( "Type=" );
		string typed = typeAt < 0 ? null : line.Substring( typeAt + 5 );
		string[] tokens = ( typeAt < 0 ? line : line.Substring( 0, typeAt ) ).Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
		int frames;
		if( tokens.Length == 0 || !int.TryParse( tokens[0], out frames ) || frames < 0 )
			return false;

		List<KeyCode> keys = new List<KeyCode>();
		Dictionary<string, float> axes = new Dictionary<string, float>();
		List<string> clicks = new List<string>();
		for( int i = 1; i < tokens.Length; i++ )
		{
			string t = tokens[i];
			float d;
			KeyCode k;
			if( t.StartsWith( "MouseX=" ) && float.TryParse( t.Substring( 7 ), NumberStyles.Float, CultureInfo.InvariantCulture, out d ) )
				axes["Mouse X"] = d;
			else if( t.StartsWith( "MouseY=" ) && float.TryParse( t.Substring( 7 ), NumberStyles.Float, CultureInfo.InvariantCulture, out d ) )
				axes["Mouse Y"] = d;
			else if( t.StartsWith( "Click=" ) )
				clicks.Add( t.Substring( 6 ) );
			else if( !int.TryParse( t, out _ ) && Enum.TryParse( t, out k ) )
				keys.Add( k );
			else
				return false;
		}

		Host.Hold( keys.ToArray() );
		foreach( string c in clicks )
			Host.Click( c );
		if( typed != null )
			Host.Type( typed );
		for( int f = 0; f < frames; f++ )
		{
			foreach( KeyValuePair<string, float> a in axes )
				Host.SetAxis( a.Key, a.Value );
			Host.Step();
		}
		Host.ReleaseAll();
		return true;
	}

	static void _Show()
	{
		foreach( string s in Host.Screen )
			Console.WriteLine( "screen: " + s );
		GameObject player = GameObject.FindGameObjectWithTag( "Player" );
		if( player != null )
			Console.WriteLine( "player: " + player.transform.position );
	}
}
