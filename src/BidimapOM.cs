/// <summary>
/// Bidimap, for One(0)-to-Many(M) relationship.
/// usefull to define an relationship from Cast(C) --> Proto(P)
/// where mulitple castings will use same prototype, and we need to know Who(C) cast a certain Proto(P), which should be a O(1) operation
/// 
/// BidimapOM<Key,Value>:
/// Given a Key, can get Values
/// Given a Value, can get Key
/// 
/// </summary>
using System;
using System.Collections.Generic;

/// <summary>
/// Each key owns a list of vals in m_l2r, and m_r2l records the single owning key of each val. A
/// val appears under exactly one key.
/// </summary>
public class BidimapOM<K,V>
{
	private Multimap<K,V>	m_l2r;
	private Dictionary<V,K> m_r2l;

    /// <summary>
    /// ctor
    /// </summary>
    public BidimapOM()
    {
        m_l2r = new Multimap<K, V>();
        m_r2l = new Dictionary<V, K>();
    }

    /// <summary>
    /// ctor
    /// </summary>
    public BidimapOM(Func<List<V>> allocV, Action<List<V>> deallocV)
    {
        // allocV and deallocV go straight to the Multimap that holds the key-to-vals side.
        m_l2r = new Multimap<K, V>(allocV, deallocV);
        m_r2l = new Dictionary<V, K>();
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
    /// Add key-val pair
    /// 
    /// STL_COMPLIANCE: inserting an already exist key-val pair is (should be) an undefined behavior
    /// </summary>
	public void Add(K key, V val)
	{
        // Only the val is checked. An existing key simply gains another val, but a val already
        // owned by another key would leave it listed under both keys while m_r2l names only the
        // newest.
        Dbg.Assert(!ContainsVal(val), "BidimapOM.Add: val already in use: {0}", val);

		m_l2r.Add(key, val);
		m_r2l[val] = key;
	}

    /// <summary>
    /// Remove the key-val pair with given key
    /// </summary>
	public bool RemoveByKey(K key)
	{
        List<V> valL;
        if (m_l2r.TryGetValue(key, out valL))
        {
            // The val list is read before m_l2r.RemoveByKey because it belongs to m_l2r. Only
            // m_r2l is changed inside the loop, so the list is not altered while it is being
            // walked.
            foreach (V val in valL)
            {
                m_r2l.Remove(val); // key->val found in L2R, then val->key must exist in R2L
            }

			m_l2r.RemoveByKey(key);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Remove the key-val pair with given val
    /// </summary>
	public bool RemoveByVal(V val)
	{
		K key;
        if (m_r2l.TryGetValue(val, out key))
		{
			bool ret = m_l2r.Remove(key, val); // val->key found in R2L, then key->val must exist in L2R
            Dbg.Assert(ret, "BidimapOM.RemoveByVal: <{0}, {1}>, failed to find key in m_l2r", key, val);
			m_r2l.Remove(val);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Remove given key-val pair
    /// </summary>
    public bool Remove(K key, V val)
    {
        // first remove in m_l2r
        bool ret = m_l2r.Remove(key, val);
        // Nothing is touched unless this exact pair exists. A val owned by a different key stays
        // in both maps.
        if (!ret)
        {
            return false; // key-val pair doesn't exist
        }

        // then remove in m_r2l
        ret = m_r2l.Remove(val);
        Dbg.Assert(ret, "BidimapOM.Remove:<{0},{1}>, failed to find val in m_r2l", key, val);

        return true;
    }

    /// <summary>
    /// Get collection of Vals for Key 
    /// </summary>
    public List<V> GetByKey(K key)
	{
        List<V> valL;
        if (m_l2r.TryGetValue(key, out valL))
        {
            // NOTICE: return a copy in case client does add/remove opreation on that list 
            return new List<V>(valL);
        }
        else
        {
            // A missing key returns null, not an empty list, so callers must null-check.
            Dbg.LogErr("BidimapOM.GetByKey: failed to find key: {0}", key);
            return null;
        }
	}

    /// <summary>
    /// Get Key for Val
    /// </summary>
	public K GetByVal(V val)
	{
		K key;
        if (m_r2l.TryGetValue(val, out key))
		{
			return key;
		}
		else
		{
            Dbg.LogErr("BidimapOM.GetByVal: failed to find val: {0}", val);
			return default(K);
		}
	}

    /// <summary>
    /// see if exists Key in key sequence
    /// </summary>
    public bool ContainsKey(K key)
    {
        return m_l2r.ContainsKey(key);
    }
    
    /// <summary>
    /// see if exists Val in val sequence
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

	/// <summary>
	/// This walks m_r2l and flips each entry back to (key, val). That yields every pair exactly
	/// once, because each val has one key.
	/// </summary>
	public Enumerator GetEnumerator()
	{
		return new Enumerator(m_r2l);
	}

	public struct Enumerator
	{
		Dictionary<V, K>.Enumerator m_E;

		public Enumerator(Dictionary<V, K> dict)
		{
			m_E = dict.GetEnumerator();
		}

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

        public KeyValuePair<K, V> Current
		{
			get
			{
				KeyValuePair<V, K> current = m_E.Current;
                return new KeyValuePair<K,V>(current.Value,current.Key);
			}
		}
	}

	public struct KeyEnumerator
	{
		Multimap<K,V>.KeyEnumerator m_E;

        public KeyEnumerator(Multimap<K,V> mm)
		{
			// This yields each distinct key once, however many vals it has.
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
		Dictionary<V, K>.Enumerator m_E;

		public ValueEnumerator(Dictionary<V, K> dict)
		{
			m_E = dict.GetEnumerator();
		}

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

		public V Current
		{
			get
			{
				return m_E.Current.Key;
			}
		}
	}
}
