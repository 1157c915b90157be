/*
 * Keeps a one-to-one map as two dictionaries, key to value and value to key, so a lookup in either
 * direction is one hash lookup. Clear, Add and both removes update the two dictionaries together
 * to keep them in step. The nested struct enumerators wrap the dictionary enumerators, so changing
 * the map while walking it breaks them.
 */
using System.Collections.Generic;

public class Bidimap<K,V>
{
	private Dictionary<K,V>	m_l2r = new Dictionary<K,V>();
	private Dictionary<V,K> m_r2l = new Dictionary<V,K>();

	public Bidimap() {}

	public void Clear()
	{
		m_l2r.Clear();
		m_r2l.Clear();
	}

	public void Add(K key, V val)
	{
		// Both sides are checked before either dictionary is written, because reusing a key or
		// value would overwrite one side and leave an extra entry in the other.
		Dbg.Assert(!ContainsKey(key), "Bidimap.Add: key already in use: {0}", key);
		Dbg.Assert(!ContainsVal(val), "Bidimap.Add: val already in use: {0}", val);

		m_l2r[key] = val;
		m_r2l[val] = key;
	}

	public bool RemoveByKey(K key)
	{
		V val;
		// The value found here is needed to remove the reverse entry; with 1->"a", RemoveByKey(1)
		// removes "a" from m_r2l, then 1 from m_l2r, and returns true, while a missing key returns
		// false and changes nothing.
		if(m_l2r.TryGetValue(key, out val))
		{
			bool ret = m_r2l.Remove(val); // key->val found in L2R, then val->key must exist in R2L
			Dbg.Assert(ret, "Bidimap.RemoveByKey: <{0}, {1}>, failed to find val in m_r2l", key, val);
			m_l2r.Remove(key);
			return true;
		}
		return false;
	}

	public bool RemoveByVal(V val)
	{
		K key;
		if(m_r2l.TryGetValue(val, out key))
		{
			bool ret = m_l2r.Remove(key); // val->key found in R2L, then key->val must exist in L2R
			Dbg.Assert(ret, "Bidimap.RemoveByVal: <{0}, {1}>, failed to find key in m_l2r", key, val);
			m_r2l.Remove(val);
			return true;
		}
		return false;
	}

	public V GetByKey(K key)
	{
		V val;
		if(m_l2r.TryGetValue(key, out val))
		{
			return val;
		}
		else
		{
			Dbg.LogErr("Bidimap.GetByKey: failed to find key: {0}", key);
			// A missing key logs and returns default(V), such as null or 0, which looks the same
			// as a stored default, so check ContainsKey first when that matters.
			return default(V);
		}
	}

	public K GetByVal(V val)
	{
		K key;
		if(m_r2l.TryGetValue(val, out key))
		{
			return key;
		}
		else
		{
			Dbg.LogErr("Bidimap.GetByVal: failed to find val: {0}", val);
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

	public Enumerator GetEnumerator()
	{
		return new Enumerator(m_l2r);
	}

	public struct Enumerator
	{
		Dictionary<K, V>.Enumerator m_E;

		public Enumerator(Dictionary<K, V> dict)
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
				return m_E.Current;
			}
		}
	}

	public struct KeyEnumerator
	{
		Dictionary<K, V>.Enumerator m_E;

		public KeyEnumerator(Dictionary<K, V> dict)
		{
			m_E = dict.GetEnumerator();
		}

		public bool MoveNext()
		{
			return m_E.MoveNext();
		}

		public K Current
		{
			get
			{
				return m_E.Current.Key;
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
				// Values are the keys of the value-to-key dictionary, so their order follows that
				// dictionary, not GetKeyEnumerator.
				return m_E.Current.Key;
			}
		}
	}
}
