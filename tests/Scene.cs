using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

// starts a level as the example does: the example's assets, a fresh engine and a fresh PlayerPrefs folder
static class Scene
{
	public static void Start( string level )
	{
		Host.Reset();
		string dir = Path.Combine( Path.GetTempPath(), "gametests", Path.GetRandomFileName() );
		Directory.CreateDirectory( dir );
		Application.persistentDataPath = dir;
		GameAssets.Register();
		Host.LoadScene( level );
	}

	public static bool Printed( string text )
	{
		return Host.Output.Exists( l => l.Contains( text ) );
	}
}
