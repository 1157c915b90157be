/// <summary>
/// Purpose: Sorted dictionary
/// </summary>

using System;
using System.Collections.Generic;

/// <summary>
/// A sorted map stored as a skip list of pooled KVPair objects ordered by key. Create it through
/// Acquire, which sets m_Cont; the constructor leaves m_Cont null, and most members use it.
/// </summary>
public class MSortedDictionary<K,V> : IRecyclable
{
	public class Comparer : IComparer<KVPair>
	{
		public IComparer<K> m_Comp;

		public Comparer(IComparer<K> comp) { m_Comp = comp; }

		public int Compare(KVPair lhs, KVPair rhs)
		{
			// Only keys are compared, so a probe pair holding default(V) matches the stored pair
			// with the same key.
			return m_Comp.Compare(lhs.Key, rhs.Key);
		}
	}

	public class KVPair : IRecyclable
	{
		K m_Key;
		V m_Value;

		public KVPair()
		{}

		public static KVPair Acquire(K k, V v)
		{
			// Pairs come from one static pool per K,V type pair, shared by all those dictionaries
			// and created by the first constructor call.
			KVPair inst = ms_prPool.Spawn();

			inst.m_Key = k;
			inst.m_Value = v;

			return inst;
		}

		public void Release()
		{
			ms_prPool.Despawn(this);
		}

		public K Key
		{
			get { return m_Key; }
		}

		public V Value
		{
			get { return m_Value; }
		}
	
		//------------------------------------------------------- implementing interface(IRecyclable) ------------------------------------------------
		public void OnSpawn()
		{
		}

		public void OnDespawn()
		{
			// Resetting the fields stops pooled pairs from keeping old keys and values reachable.
			m_Key = default(K);
			m_Value = default(V);
		}
	}

	public struct Enumerator
	{
		SkipList<KVPair>.Enumerator m_ie;

		public Enumerator(MSortedDictionary<K,V> dict)
		{
			m_ie = dict.m_Cont.GetEnumerator();
		}

		public bool MoveNext()
		{
			return m_ie.MoveNext();
		}

		public KVPair Current
		{
			get { return m_ie.Current; }
		}
	}

	//------------------------------------------------------- implementing interface(IRecyclable) ------------------------------------------------
	public void OnSpawn()
	{}

	public void OnDespawn()
	{
		// After recycling, m_Cont is null, so the instance needs Acquire again before use.
		m_Cont.Release();
		m_Cont = null;
	}
	//-------------------------------------------------------------------------------

	static ObjectPool<KVPair> ms_prPool;

    private SkipList<KVPair> m_Cont;

    public MSortedDictionary()
	{
		if(ms_prPool == null)
		{
			ms_prPool = new ObjectPool<KVPair>("typepool");
		}
	}

	public Enumerator GetEnumerator()
	{
		return new Enumerator(this);
	}

    public int Count
    {
        get { return m_Cont.Count; }
    }

    public void Add(K key, V val)
    {
		KVPair pr = KVPair.Acquire(key, val);

		m_Cont.CheckedAdd(pr);
    }

	public V this[K key]
	{
		get 
		{
			// Lookups spawn a temporary probe pair and release it right after Find; the node read
			// afterwards holds the stored pair, not the probe.
			KVPair pr = KVPair.Acquire(key, default(V));
			SkipList<KVPair>._Node nd = m_Cont.Find(pr);
			pr.Release();

			Dbg.Assert(nd != null, "MSortedDictionary.indexer.get: cannot find entry by key: {0}", key);

			return nd.payload.Value;
		}
		set
		{
			KVPair pr = KVPair.Acquire(key, value);
			m_Cont.ForceAdd(pr);
		}
	}

    public void Clear()
    {
        m_Cont.Clear();
    }

    public bool ContainsKey(K key)
    {
		KVPair pr = KVPair.Acquire(key, default(V));

		bool contains = m_Cont.Contains(pr);

		pr.Release();

		return contains;
    }

    public bool ContainsValue(V val)
	{
		IComparer<V> comp = Comparer<V>.Default;

		// The value search walks every pair in key order and uses Comparer<V>.Default, so it is
		// linear, and V must be comparable or Compare throws.
		foreach (KVPair pr in m_Cont)
		{
			if (comp.Compare(pr.Value, val) == 0)
			{
				return true;
			}
		}
		return false;
    }

    public bool Remove(K key)
    {
		KVPair pr = KVPair.Acquire(key, default(V));

		bool ret = m_Cont.Remove(pr);

		pr.Release();

		return ret;
    }

    public bool TryGetValue(K key, out V val)
	{
		KVPair pr = KVPair.Acquire(key, default(V));

		SkipList<KVPair>._Node nd = m_Cont.Find(pr);
		
		pr.Release();

		if (nd != null)
		{
			val = nd.payload.Value;
			return true;
		}
		val = default(V);
		return false;
    }

    public static MSortedDictionary<K, V> Acquire(IComparer<K> comp = null)
    {
		MSortedDictionary<K, V> inst = OBDEZA.Mem.New<MSortedDictionary<K,V>>(); // for the purpose of keeping object lifecycle management

		if(comp == null)
		{
			comp = Comparer<K>.Default;
		}

		// The skip list gets _KVPairReleaseFunc, which returns a pair to the shared pool.
		inst.m_Cont = SkipList<KVPair>.Acquire(new Comparer(comp), inst._KVPairReleaseFunc);

		return inst;
    }

	public void Release()
	{
		OBDEZA.Mem.Del(this);
	}

	void _KVPairReleaseFunc(KVPair pr)
	{
		pr.Release();
	}
}
