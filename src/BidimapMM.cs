using System;
using System.Collections.Generic;

/// <summary>
/// Many-to-many map. Each pair is stored twice, as key-&gt;val in m_l2r and as val-&gt;key in
/// m_r2l, and both sides must always change together.
/// </summary>
public class BidimapMM<K, V>
{
	Multimap<K, V> m_l2r;
	Multimap<V, K> m_r2l;

    /// <summary>
    /// ctor
    /// </summary>
    public BidimapMM()
    {
        m_l2r = new Multimap<K, V>();
        m_r2l = new Multimap<V, K>();
    }

    /// <summary>
    /// ctor
    /// </summary>
    public BidimapMM(Func<List<K>> allocK, Action<List<K>> deallocK,
                     Func<List<V>> allocV, Action<List<V>> deallocV)
    {
        // The allocators cross over: m_l2r's lists hold vals, so it takes allocV, and m_r2l's
        // lists hold keys, so it takes allocK.
        m_l2r = new Multimap<K, V>(allocV, deallocV);
        m_r2l = new Multimap<V, K>(allocK, deallocK);
    }

    /// <summary>
    /// Clear internal containers
    /// </summary>
	public void Clear()
	{
		m_l2r.Clear();
		m_r2l.Clear();
	}

    /// <summary>
    /// get count() of distinct keys
    /// </summary>
    public int KeyCount
    {
        get { return m_l2r.KeyCount; }
    }

    /// <summary>
    /// get count() of distinct vals
    /// </summary>
    public int ValCount
    {
        // The keys of m_r2l are the distinct vals.
        get { return m_r2l.KeyCount; }
    }

    /// <summary>
    /// add a key-val pair
    /// </summary>
	public void Add(K key, V val)
	{
		// There is no uniqueness check here. Both inserts must always happen as a pair, or lookups
		// in one direction will disagree with the other.
		m_l2r.Add(key, val);
		m_r2l.Add(val, key);
	}

    /// <summary>
    /// remove all pairs by key
    /// </summary>
	public bool RemoveByKey(K key)
	{
        List<V> valL;
        if (m_l2r.TryGetValue(key, out valL))
        {
            // The loop removes only from m_r2l, so valL, which belongs to m_l2r, stays intact
            // until the key is dropped after the loop.
            foreach (V val in valL)
            { 
                bool ret = m_r2l.Remove(val, key); // key->val found in L2R, then val->key must exist in R2L
                Dbg.Assert(ret, "BidimapMM.RemoveByKey: <key:{0}, val:{1}>, failed to find pair in m_r2l", key, val);
            }

			m_l2r.RemoveByKey(key);
			return true;
		}
		return false;
	}

    /// <summary>
    /// remove all pairs by val
    /// </summary>
	public bool RemoveByVal(V val)
	{
        List<K> keyL;
        if (m_r2l.TryGetValue(val, out keyL))
		{
            // This mirrors RemoveByKey: keyL belongs to m_r2l and is left alone until the loop
            // ends.
            foreach (K key in keyL)
            {
                bool ret = m_l2r.Remove(key, val); // val->key found in R2L, then key->val must exist in L2R
                Dbg.Assert(ret, "BidimapMM.RemoveByVal: <key:{0}, val:{1}>, failed to find pair in m_l2r", key, val);
            }

			m_r2l.RemoveByKey(val);
			return true;
		}
		return false;
	}

    /// <summary>
    /// find values for given key. return NULL if expected pair doesn't exist
    /// </summary>
	public List<V> GetByKey(K key)
	{
        List<V> valL;
        if (m_l2r.TryGetValue(key, out valL))
        {
            // This returns the stored list, not a copy. Changing it alters m_l2r without updating
            // m_r2l.
            return valL;
        }
        else
        {
            Dbg.LogErr("BidimapMM.GetByKey: failed to find key: {0}", key);
            return null;
        }
	}

    /// <summary>
    /// find keys for given val. return NULL if expected pair doesn't exist
    /// </summary>
	public List<K> GetByVal(V val)
	{
        List<K> keyL;
        if (m_r2l.TryGetValue(val, out keyL))
		{
			return keyL;
		}
		else
		{
            Dbg.LogErr("BidimapMM.GetByVal: failed to find val: {0}", val);
			return null;
		}
	}

    /// <summary>
    /// see if given key exists
    /// </summary>
    public bool ContainsKey(K key)
    {
        return m_l2r.ContainsKey(key);
    }

    /// <summary>
    /// see if given val exists
    /// </summary>
	public bool ContainsVal(V val)
	{
		return m_r2l.ContainsKey(val);
	}

	public KeyEnumerator GetKeyEnumerator()
	{
		return new KeyEnumerator(m_l2r);
	}

	public ValueEnumerator GetValEnumerator()
	{
		return new ValueEnumerator(m_r2l);
	}

	public Enumerator GetEnumerator()
	{
		return new Enumerator(m_l2r);
	}

	public struct Enumerator
	{
		Multimap<K,V>.MultimapEnumerator m_E;

        public Enumerator(Multimap<K,V> mm)
		{
			m_E = mm.GetEnumerator();
        }

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

        public KeyValuePair<K, V> Current
		{
			get
			{
				Multimap<K, V>.MultiMapKeyValuePair current = m_E.Current;
                return new KeyValuePair<K, V>(current.Key, current.Value);
			}
		}
	}

	public struct KeyEnumerator
	{
		Multimap<K,V>.KeyEnumerator m_E;

        public KeyEnumerator(Multimap<K,V> mm)
		{
			m_E = mm.Keys;
        }

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

        public K Current
		{
			get
			{
				return m_E.Current;
			}
		}
	}

	public struct ValueEnumerator
	{
		/// <summary>
		/// This walks the keys of m_r2l, which gives each distinct val once.
		/// </summary>
		Multimap<V,K>.KeyEnumerator m_E;
        public ValueEnumerator(Multimap<V, K> mm)
		{
			m_E = mm.Keys;
		}

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

		public V Current
		{
			get
			{
				return m_E.Current;
			}
		}
	}
}
