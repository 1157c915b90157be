/*
 * Unit tests of the shared library: logging and the on-screen watcher, event dispatch by priority,
 * coroutine waits, pools and resources, the sorted and multi-valued containers, time counters,
 * parsing, paths, JSON and file writing, quaternion helpers, extension methods, and the inventory
 * examples. Tests that read Scene.Printed or step frames start a scene first; the pure container
 * tests run without one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExtMethods;
using OBDEZA;
using UnityEngine;
using Xunit;
using static SubscribeSlot.RES;

public class LibraryTests
{
	/// <summary>
	/// The event name used both for subscribing and for WaitEvt.
	/// </summary>
	const string Death = EvtPlayerDeath.SNAME;
	/// <summary>
	/// Each call acquires a player-death event with reason HP from its pool.
	/// </summary>
	static EvtPlayerDeath Evt() { return EvtPlayerDeath.Acquire( EvtPlayerDeath.Reason.HP ); }
	/// <summary>
	/// Copies the list in its enumeration order, for comparing against an expected sequence.
	/// </summary>
	static List<T> Walk<T>( SkipList<T> l ) { var r = new List<T>(); foreach ( var x in l ) r.Add( x ); return r; }
	static void Near( Vector3 a, Vector3 b ) { Assert.True( ( a - b ).magnitude < 1e-3f ); }

	[Fact]
	public void DbgLevelsAndWatcherEntries()
	{
		Scene.Start( "Lv2" );
		// Log, LogWarn and LogErr format their arguments and prefix [Log], [Warning] and [Error].
		Dbg.Log( "plain {0}", 1 ); Dbg.LogWarn( "warn {0}", 2 ); Dbg.LogErr( "err" );
		// An assert prints only when it fails, as an [Error] line.
		Dbg.Assert( true, "held" ); Dbg.Assert( false, "failed {0}", 4 );
		Assert.True( Scene.Printed( "[Log] plain 1" ) && Scene.Printed( "[Warning] warn 2" ) && Scene.Printed( "[Error] err" ) );
		Assert.True( Scene.Printed( "[Error] failed 4" ) && !Scene.Printed( "held" ) );
		// A second entry under the same key replaces the first, so only Key: 2 is drawn.
		DbgWatcher.AddEntry( "Key:", "1" ); DbgWatcher.AddEntry( "Key:", "2" );
		Host.Step( 2 );
		Assert.True( Host.Screen.Contains( "label Key: 2" ) && !Host.Screen.Contains( "label Key: 1" ) );
		Assert.Contains( "label IsLinked: False", Host.Screen );	// PlayerCtrl's own entry
	}

	[Fact]
	public void EventsByPriorityThenSubscriptionOrder()
	{
		EventSet set = GlobalEventSet.Instance;
		var keeper = new SlotKeeper();
		string log = "";
		// Builds a callback that appends s to the log and returns r.
		SubscribeSlot.CallbackFunc F( string s, SubscribeSlot.RES r ) { return a => { log += s; return r; }; }
		SubscribeSlot b = null;
		// a checks b.Valid first, so on the second fire, with b already gone, it does not
		// unsubscribe it again.
		keeper.Add( set, Death, a => { log += "a"; if ( b.Valid ) set.UnsubscribeEvent( b ); return DONE; } );
		b = keeper.Add( set, Death, F( "b", DONE ) );
		keeper.Add( set, Death, F( "k", KILLME ) );
		keeper.Add( set, Death, F( "s", STOP ) );
		keeper.Add( set, Death, F( "x", DONE ) );
		// Priority 1 puts p ahead of the others, whatever their subscription order.
		keeper.Add( set, Death, F( "p", DONE ), 1 );
		var evt = Evt();
		// Trace of the first fire: p, then a, which removes b before b's turn; k runs and returns
		// KILLME; s returns STOP, so x never runs: paks.
		set.FireEvent( evt );
		Assert.Same( evt, Evt() );	// released to its pool
		// Second fire: k is gone after KILLME, b is gone, and s stops again: pas.
		set.FireEvent( evt );
		// A muted set calls nothing, and after UnsubAll nothing is left to call, so the log stays
		// pakspas.
		set.SetMute( true ); set.FireEvent( Evt() ); set.SetMute( false );
		keeper.UnsubAll();
		set.FireEvent( Evt() );
		Assert.Equal( "pakspas", log );
	}

	[Fact]
	public void CRContResumes()
	{
		Scene.Start( "Lv2" );
		Host.Step();
		string log = "";
		IEnumerator Sub() { log += "s"; yield return 0; log += "t"; }
		IEnumerator Job()
		{
			log += "0"; yield return 0;
			log += "1"; yield return new WaitForFrame( 3 );
			// WaitJob runs the sub-job at once, in the same step, and resumes Job in the step in
			// which the sub-job ends.
			log += "2"; yield return new WaitJob( Sub() );
			log += "3"; yield return new WaitEvt( GlobalEventSet.Instance, Death );
			log += "4";
		}
		Singleton<MainCtrl>.Instance.CRRFEnd.Start( Job() );
		var seen = new List<string> { log };
		for ( int i = 0; i < 7; i++ ) { Host.Step(); seen.Add( log ); }
		GlobalEventSet.Instance.FireEvent( Evt() );
		Host.Step();
		// Trace: Start runs to the first yield (0); one step resumes (01); WaitForFrame(3) holds
		// until the fourth step, which also starts Sub (012s); the next step ends Sub and runs 3;
		// then Job waits until the event fires and one more step passes.
		Assert.Equal( "0 01 01 01 012s 012st3 012st3 012st3 012st34", string.Join( " ", seen ) + " " + log );
	}

	[Fact]
	public void PoolsAndResMgr()
	{
		Scene.Start( "Lv2" );
		var t = Mem.New<PlayerCtrl.TriggerInfo>();
		t.m_State = CollideState.Stay;
		Mem.Del( t );
		// Mem.Del returns the object to its pool; the next New hands back the same instance with
		// m_State reset to End.
		Assert.True( t == Mem.New<PlayerCtrl.TriggerInfo>() && t.m_State == CollideState.End );

		var bullet = new GameObject( "Bullet" );
		Host.RegisterResource( "Bullet", bullet );
		var pool = new GameObject( "BulletPool" ).AddComponent<PrefabPool>();
		pool.m_Prefab = bullet;
		Host.Step();
		var mgr = NonBehaviourSingleton<PoolMgr>.Instance;
		// After one step the pool is listed in PoolMgr under its GameObject name; an unknown name
		// gives null.
		Assert.True( mgr.Get( "BulletPool" ) == pool && mgr.Get( "No" ) == null );
		var a = pool.Spawn();
		pool.Despawn( a );
		Assert.False( a.activeSelf );
		// A despawned object is inactive and is the next one spawned.
		Assert.True( pool.Spawn() == a && a.activeSelf && pool.IsPoolObj( a ) && !pool.IsPoolObj( bullet ) );
		// Despawning an object the pool did not spawn prints a message and leaves it alone.
		pool.Despawn( bullet );
		Assert.True( Scene.Printed( "PrefabPool.Despawn: Bullet is not" ) );
		pool.Clear( false );
		Assert.False( a.activeSelf );
		// Clear(false) only deactivates what was spawned; Clear(true) destroys it, and the next
		// Spawn makes a new object.
		pool.Clear( true );
		Host.Step();
		Assert.True( a == null && pool.Spawn() != null );

		var res = NonBehaviourSingleton<ResMgr>.Instance;
		// The same name gives the same resource twice; an unknown name gives one that is not
		// Valid.
		Assert.True( res.GetRes( "Cursor" ) == res.GetRes( "Cursor" ) && !res.GetRes( "NoRes" ).Valid );
	}

	[Fact]
	public void SkipListKeepsOrder()
	{
		// The comparer looks only at the thousands digit, so many values compare equal.
		var l = SkipList<int>.Acquire( Comparer<int>.Create( ( x, y ) => ( x / 1000 ).CompareTo( y / 1000 ) ) );
		// Keys repeat, for example i 0 gives 0, 1 gives 7001, 2 gives 4002 and 10 gives 10;
		// OrderBy is stable, so the equality shows that Add keeps equal keys in insertion order.
		var xs = Enumerable.Range( 0, 300 ).Select( i => i * 7 % 10 * 1000 + i ).ToList();
		xs.ForEach( l.Add );
		Assert.Equal( xs.OrderBy( x => x ), Walk( l ) );
		l.Clear();
		// 1004 has the same key as 1001, so CheckedAdd prints a message and does not add it.
		foreach ( int x in new[] { 2002, 1001, 3003, 1004 } ) l.CheckedAdd( x );
		Assert.True( Scene.Printed( "element same as payload: 1004" ) );
		// ForceAdd replaces the element with the equal key: 1005 takes the place of 1001.
		l.ForceAdd( 1005 );
		l.ForceAdd( 4000 );
		Assert.Equal( new[] { 1005, 2002, 3003, 4000 }, Walk( l ) );
		// Removal and lookup go by key: 2999 removes 2002, and 3000 finds 3003.
		Assert.True( l.Remove( 2999 ) && !l.Contains( 2002 ) && l.Count == 3 && l.Find( 3000 ).payload == 3003 );
		var e = l.GetEnumerator();
		e.MoveNext();
		// Changing the list after enumeration has begun makes the next MoveNext print a message.
		l.Add( 5000 );
		e.MoveNext();
		Assert.True( Scene.Printed( "SkipList.Enumerator: the container is changed" ) );
	}

	[Fact]
	public void MSortedDictionarySorts()
	{
		var d = MSortedDictionary<string, int>.Acquire();
		// Add leaves an existing key alone, so b keeps 2; the indexer overwrites, so a becomes 10.
		d.Add( "b", 2 ); d.Add( "a", 1 ); d["c"] = 3; d["a"] = 10; d.Add( "b", 5 );
		string kv = "";
		foreach ( var p in d ) kv += p.Key + p.Value;
		Assert.Equal( "a10b2c3", kv );
		Assert.True( d.TryGetValue( "a", out int v ) && v == 10 && d["c"] == 3 && !d.TryGetValue( "z", out v ) );
		Assert.True( d.Remove( "b" ) && !d.ContainsKey( "b" ) );
		Assert.True( d.ContainsValue( 3 ) && !d.ContainsValue( 2 ) && d.Count == 2 );
	}

	[Fact]
	public void SortedMultimapByKey()
	{
		var m = new SortedMultimap<int, string>( 2 );
		m.Add( 2, "x" ); m.Add( 1, "y" ); m.Add( 2, "z" ); m.Add( 3, "x" );
		// Adding an existing key and value pair throws.
		Assert.Throws<ArgumentException>( () => m.Add( 2, "x" ) );
		string all = "";
		foreach ( var p in m ) all += p.Key + p.Value;
		// Enumeration runs by key, and under one key by insertion order: 2x before 2z.
		Assert.Equal( "1y2x2z3x", all );
		Assert.True( m.Count == 4 && m.KeyCount == 3 && m.ContainsPair( 2, "z" ) && m.ContainsValue( "y" ) );
		// RemoveByVal removes one pair, the first in key order, (2, x); (3, x) stays, and the
		// count comes out at 1.
		Assert.True( m.Remove( 1, "y" ) && m.RemoveByVal( "x" ) && m.RemoveByKey( 2 ) );
		Assert.True( m.Count == 1 && m.KeyCount == 1 && !m.ContainsKey( 1 ) && m[3][0] == "x" );
	}

	[Fact]
	public void MultimapCounts()
	{
		var m = new Multimap<string, int>();
		m.Add( "a", 1 ); m.Add( "a", 2 ); m.Add( "b", 3 );
		Assert.Throws<ArgumentException>( () => m.Add( "a", 2 ) );
		int sum = 0;
		foreach ( var p in m ) sum += p.Value;
		// Removing the last value of b removes the key itself, so KeyCount falls to 1.
		Assert.True( sum == 6 && m.Count == 3 && m.RemoveByVal( 3 ) && m.Remove( "a", 2 ) && !m.ContainsPair( "a", 2 ) );
		Assert.True( m.Count == 1 && m.KeyCount == 1 && !m.ContainsKey( "b" ) && m["a"][0] == 1 );
	}

	[Fact]
	public void BidimapOneToOne()
	{
		var m = new Bidimap<int, string>();
		m.Add( 1, "a" ); m.Add( 2, "b" );
		Assert.True( m.GetByKey( 2 ) == "b" && m.GetByVal( "a" ) == 1 );
		Assert.True( m.RemoveByKey( 1 ) && !m.ContainsVal( "a" ) && m.RemoveByVal( "b" ) && !m.ContainsKey( 2 ) );
		// A failed lookup prints a message and returns the default, null for string.
		Assert.True( m.GetByKey( 2 ) == null && Scene.Printed( "Bidimap.GetByKey: failed to find key: 2" ) );
	}

	[Fact]
	public void BidimapManyToMany()
	{
		var m = new BidimapMM<int, string>();
		m.Add( 1, "a" ); m.Add( 1, "b" ); m.Add( 2, "a" );
		Assert.True( m.KeyCount == 2 && m.ValCount == 2 && m.GetByVal( "a" ).Count == 2 );
		// Removing key 1 drops b, which no other key held; a keeps key 2.
		Assert.True( m.RemoveByKey( 1 ) && !m.ContainsVal( "b" ) && m.GetByVal( "a" ).Single() == 2 );
		Assert.True( m.RemoveByVal( "a" ) && m.KeyCount + m.ValCount == 0 && m.GetByKey( 2 ) == null );
	}

	[Fact]
	public void BidimapOneToMany()
	{
		var m = new BidimapOM<int, string>();
		m.Add( 1, "a" ); m.Add( 1, "b" ); m.Add( 2, "c" );
		// Remove(2, "a") fails because a belongs to key 1.
		Assert.True( m.GetByVal( "b" ) == 1 && !m.Remove( 2, "a" ) );
		Assert.Equal( new[] { "a", "b" }, m.GetByKey( 1 ) );
		Assert.True( m.RemoveByVal( "a" ) && m.RemoveByKey( 1 ) && !m.ContainsVal( "b" ) && m.Remove( 2, "c" ) && !m.ContainsVal( "c" ) );
	}

	[Fact]
	public void TimeMgrCounts()
	{
		Scene.Start( "Lv2" );
		Host.Step( 10 );
		int ff = TimeMgr.FixedFrameCount, rf = TimeMgr.RunningRFCnt;
		Time.timeScale = 0;
		Host.Step( 10 );
		// At time scale 0, fixed frames and running frames stop counting while real frames still
		// count, 10 more, and the scaled delta is 0.
		Assert.True( TimeMgr.FixedFrameCount == ff && TimeMgr.RunningRFCnt == rf && TimeMgr.RealFrameCount == rf + 10 && TimeMgr.RealScaledDeltaTime == 0 );
		Time.timeScale = 1;
		Host.Step( 60 );
		// 70 running steps of 1/60 s give about 1.167 s.
		Assert.InRange( TimeMgr.RunningTime, 1.1f, 1.2f );
		// 0.02 s rounds up to 2 fixed frames and down to 1, so a fixed frame lies between 0.01 and
		// 0.02 s.
		Assert.True( TimeMgr.Timespan2FF_Ceil( 0.02f ) == 2 && TimeMgr.Timespan2FF_Floor( 0.02f ) == 1 );
	}

	[Fact]
	public void DataUtilParses()
	{
		// Each parser returns the given fallback on failure; -1 fails as a uint, giving 7.
		Assert.True( DataUtil.ParseAsInt( "12" ) == 12 && DataUtil.ParseAsInt( "x", 5 ) == 5 && DataUtil.ParseAsUint( "-1", 7 ) == 7 && DataUtil.ParseAsFloat( "1.5" ) == 1.5f );
		// A failed enum parse prints a message and returns 0.
		Assert.True( DataUtil.ParseAsEnum<LookAtMtd>( "ZX", typeof( LookAtMtd ) ) == LookAtMtd.ZX && DataUtil.ParseAsEnum<LookAtMtd>( "Q", typeof( LookAtMtd ) ) == 0 );
		Assert.True( Scene.Printed( "ParseAsEnum: failed to parse Q" ) );
	}

	[Fact]
	public void PathUtilSlashes()
	{
		Assert.Equal( Path.Combine( Application.persistentDataPath, "p" ), PathUtil.GetDocumentPath( "p" ) );
		// Backslashes become forward slashes.
		Assert.Equal( "a/b/c", PathUtil.Combine( "a\\b", "c" ) );
		// Only the last extension is removed.
		Assert.True( PathUtil.StripExtension( "dir/a.tar.gz" ) == "dir/a.tar" && PathUtil.StripExtension( "a.png" ) == "a" );
	}

	[Fact]
	public void JsonRoundTrips()
	{
		var d = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
		string pretty = Json.ToStr( d );
		// The default output is the same for repeated calls and longer than ToStr(d, false).
		Assert.True( pretty == Json.ToStr( d ) && pretty.Length > Json.ToStr( d, false ).Length );
		Assert.Equal( d, Json.ToObj<Dictionary<string, int>>( pretty ) );
	}

	[Fact]
	public void DumperWrites()
	{
		string path = Path.GetTempFileName();
		Dumper.Dump( new List<int> { 3, 4 }, path );
		Assert.Equal( new List<int> { 3, 4 }, Json.ToObj<List<int>>( File.ReadAllText( path ) ) );
	}

	[Fact]
	public void IOUtilWrites()
	{
		string path = Path.GetTempFileName();
		IOUtil.WriteAllText( path, "text" );
		Assert.Equal( "text", File.ReadAllText( path ) );
		// Writing again overwrites the file's contents.
		IOUtil.WriteAllBytes( path, new byte[] { 1, 2 } );
		Assert.Equal( new byte[] { 1, 2 }, File.ReadAllBytes( path ) );
	}

	[Fact]
	public void QUtilRotations()
	{
		Vector3[] ax = { Vector3.right, Vector3.up, Vector3.forward };
		Vector3 look = new Vector3( 1, 2, 3 ), rf = new Vector3( 0, 1, -1 ), nm = new Vector3( 1, 2, 0 ).normalized;
		foreach ( LookAtMtd m in Enum.GetValues( typeof( LookAtMtd ) ) ) {
			string n = m.ToString();
			Quaternion q = QUtil.LookAt( m, look, rf );
			// Each mode name is two axis letters, mapped by subtracting 'X' to indexes 0..2; the
			// first axis is turned onto the look direction.
			Near( look.normalized, q * ax[n[0] - 'X'] );
			// The second axis ends up perpendicular to the look direction, on rf's side.
			Assert.True( Mathf.Abs( Vector3.Dot( q * ax[n[1] - 'X'], look ) ) < 1e-3f && Vector3.Dot( q * ax[n[1] - 'X'], rf ) > 0, n );
		}
		// A value outside the enum gives identity.
		Assert.Equal( Quaternion.identity, QUtil.LookAt( (LookAtMtd)9, look, rf ) );
		Quaternion r = Quaternion.Euler( 10, 20, 30 );
		// Each reflect function mirrors the two named axes of r across the plane with normal nm,
		// matching Vector3.Reflect for each axis.
		var fams = new (Func<Quaternion, Vector3, Quaternion>, string)[] { ( QUtil.Reflect_YZ, "YZ" ), ( QUtil.Reflect_XZ, "ZX" ), ( QUtil.Reflect_XY, "XY" ) };
		foreach ( var (f, axes) in fams )
			foreach ( char c in axes )
				Near( Vector3.Reflect( r * ax[c - 'X'], nm ), f( r, nm ) * ax[c - 'X'] );
		Assert.Equal( 1f, QUtil.Normalize( new Quaternion( 0, 0, 0, 2 ) ).w );
	}

	[Fact]
	public void ExtensionMethods()
	{
		Scene.Start( "Lv2" );
		var d = new Dictionary<string, string> { { "a", "1" } };
		// TryGet returns null on a miss; ForceGet inserts the given value when the key is absent
		// and returns the existing value otherwise.
		Assert.True( d.TryGet( "a" ) == "1" && d.TryGet( "b" ) == null && d.ForceGet( "c", "3" ) == "3" && d.ForceGet( "c", "x" ) == "3" );
		Assert.True( d.ForceGet( "e" ) == null && d.ContainsKey( "e" ) );
		var l = new List<int>();
		l.AddMany( 1, 2, 3 );
		// ExtGet(-1) counts from the end, giving the last element.
		Assert.True( l.ExtGet( -1 ) == 3 && l.ExtGet( 0 ) == 1 && new[] { 1, 2 }.Contains( 2 ) && !new[] { 1 }.Contains( 3 ) );
		Assert.True( new BitArray( 3, true ).IsAll( true ) && !new BitArray( 3, true ).IsAll( false ) );

		GameObject o = new GameObject( "O" );
		Transform rt = new GameObject( "R" ).transform, kt = new GameObject( "Kid" ).transform, ot = o.transform;
		rt.tag = "Weapon";
		kt.tag = "Device";
		kt.parent = rt;
		rt.position = new Vector3( 1, 2, 3 );
		kt.localPosition = Vector3.up;
		// FindByName and FindWithTag search below a transform, FindParentWithTag above it.
		Assert.True( rt.FindByName( "Kid" ) == kt && rt.FindWithTag( "Device" ) == kt && kt.FindParentWithTag( "Weapon" ) == rt && ot.FindWithTag( "Device" ) == null );
		ot.CopyWorld( kt );
		// CopyWorld takes Kid's world position: (1,2,3) plus the local (0,1,0).
		Near( new Vector3( 1, 3, 3 ), ot.position );
		o.SetLocalPosition( GOExt.FIELD.XZ, 5, 6 );
		// XZ sets x and z and keeps y at 3.
		Near( new Vector3( 5, 3, 6 ), ot.localPosition );
		// A second call returns the collider already added.
		Assert.Same( o.ForceGetComponent<BoxCollider>(), o.ForceGetComponent<BoxCollider>() );
		o.SilentDestroyComponent<BoxCollider>();
		Host.Step();
		// The removal is seen only after a step.
		Assert.Null( o.GetComponent<BoxCollider>() );
	}

	[Fact]
	public void InventoryExamples()
	{
		Scene.Start( "Lv2" );
		var hat = new GameObject( "Hat" );
		Host.RegisterResource( "Hat", hat );
		const InvBaseItem.Slot Head = InvBaseItem.Slot.Head;
		new GameObject( "DB" ).AddComponent<InvDatabase>().items.Add( new InvBaseItem { id = 7, name = "Cap", slot = Head, attachment = hat, maxItemLevel = 4 } );
		var hero = new GameObject( "Hero" );
		var point = new GameObject( "HeadPoint" ).AddComponent<InvAttachmentPoint>();
		point.slot = Head;
		point.transform.parent = hero.transform;
		hero.AddComponent<EquipItems>().itemIDs = new[] { 99, 7 };
		Host.Step( 2 );
		var eq = hero.GetComponent<InvEquipment>();
		var cap = eq.GetItem( Head );
		Assert.True( cap.name == "Cap" && cap.itemLevel <= 4 && point.transform.childCount == 1 );
		// ID 99 is not in the database and prints a warning; 7 is equipped on the Head point, and
		// EquipItems removes itself afterwards.
		Assert.True( Scene.Printed( "[Warning] Can't resolve the item ID of 99" ) && hero.GetComponent<EquipItems>() == null );

		UILabel l1 = new GameObject( "L1" ).AddComponent<UILabel>(), l2 = new GameObject( "L2" ).AddComponent<UILabel>();
		var es = new GameObject( "ES" ).AddComponent<UIEquipmentSlot>();
		es.equipment = eq; es.slot = Head; es.label = l1;
		var ss = new GameObject( "SS" ).AddComponent<UIStorageSlot>();
		ss.storage = new GameObject( "Bag" ).AddComponent<UIItemStorage>(); ss.slot = 2; ss.label = l2;
		Host.Step();
		// The equipment slot shows the equipped Cap; storage slot 2 starts empty.
		Assert.True( l1.text == "Cap" && l2.text == "" );
		es.SendMessage( "OnClick" );	// into the hand
		ss.SendMessage( "OnClick" );	// into the bag
		Host.Step();
		// Clicking the equipment slot and then the storage slot moves the Cap from the hero into
		// the bag and takes its attachment off.
		Assert.True( l1.text == "" && l2.text == "Cap" && point.transform.childCount == 0 );
		hero.AddComponent<EquipRandomItem>().equipment = eq;
		hero.SendMessage( "OnClick" );
		Host.Step();
		// With the Cap as the only database item, the random equip puts it back on the Head point.
		Assert.True( l1.text == "Cap" && point.transform.childCount == 1 );
	}
}
