/*
 * Maps each key to a list of distinct values, counting pairs in m_ElemCnt while the inner
 * dictionary counts keys. Value lists come from m_Alloc and go back through m_Dealloc, which by
 * default use a List<V> pool. A list is handed back as soon as it becomes empty, so no key keeps
 * an empty list. The struct enumerators walk the dictionary directly and rely on that non-empty
 * invariant.
 */
using System.Collections.Generic;
using System;

public class Multimap<K, V>
{
    int m_ElemCnt;
    int m_EstimateCap4List;
    Dictionary<K, List<V>> m_Cont;
    Func<List<V>> m_Alloc;
    Action<List<V>> m_Dealloc;
    ObjectPool<List<V>> m_VLstPool;

    public Multimap() : this(0) { }
    
    public Multimap(int estimateCapacity4List)
    {
        m_EstimateCap4List = estimateCapacity4List;
        m_Cont = new Dictionary<K, List<V>>();

        _InitDefPoolSolution();
    }
    public Multimap(Func<List<V>> alloc, Action<List<V>> dealloc)
    {
        m_EstimateCap4List = 0;
        m_Cont = new Dictionary<K, List<V>>();
        m_Alloc = alloc;
        m_Dealloc = dealloc;
    }




    public int Count { get { return m_ElemCnt; } }
    public int KeyCount { get { return m_Cont.Count; } }

    /// <summary>
    /// Throws KeyNotFoundException for an absent key; the returned list is the live storage, so
    /// changing it directly leaves Count out of step.
    /// </summary>
    public List<V> this[K key] { get { return m_Cont[key]; } }


    public KeyEnumerator Keys { get { return new KeyEnumerator(this); } }





    public MultimapEnumerator GetEnumerator()
    {
        return new MultimapEnumerator(this);
    }





    public void Add(K key, V val)
    {
        List<V> valLst = null;
        if (!m_Cont.TryGetValue(key, out valLst))
        {
            valLst = m_Alloc();
            // A custom m_Alloc must hand back an empty list, because setting Capacity below Count
            // throws ArgumentOutOfRangeException; the default pool meets this because _DefDealloc
            // clears lists before returning them.
            valLst.Capacity = m_EstimateCap4List;
            m_Cont[key] = valLst; 
        }

        // Linear scan of this key's list; a repeated pair throws instead of being stored twice.
        bool bContained = valLst.Contains(val);
        if (bContained)
        {
            throw new ArgumentException(string.Format("SortedMultimap.Add: pair <{0}, {1}> already added", key, val)); 
        }

        valLst.Add(val);
        ++m_ElemCnt;
    }
    /// Remove an element by <key and val> 
    public bool Remove(K key, V val)
    {
        List<V> valLst = null;
        if (!m_Cont.TryGetValue(key, out valLst))
        {
            return false;
        }

        bool bRmed = valLst.Remove(val);
        if (bRmed)
        {
            --m_ElemCnt;
            if (valLst.Count == 0)
            {
                m_Dealloc(valLst);
                m_Cont.Remove(key);
            }
        }

        return bRmed;
    }
    /// Remove an element by key 
    public bool RemoveByKey(K key)
    {
        List<V> valLst = null;
        if (m_Cont.TryGetValue(key, out valLst))
        {
            // Subtracts the whole list at once, e.g. a key holding three values lowers Count by
            // three.
            m_ElemCnt -= valLst.Count;
            m_Dealloc(valLst);
            m_Cont.Remove(key);
            return true;
        }
        return false; 
    }
    /// Remove an element by value, it's slow, do it carefully! 
    public bool RemoveByVal(V val)
    {
        // Removes only the first match found; returning right after changing m_Cont keeps the
        // foreach from advancing over a modified dictionary, which would throw.
        foreach (var kvp in m_Cont)
        {
            var lst = kvp.Value;
            bool rmed = lst.Remove(val);
            if (rmed)
            {
                if (lst.Count == 0)
                {
                    m_Dealloc(lst);
                    m_Cont.Remove(kvp.Key);
                }

                --m_ElemCnt;
                return true;
            }
        }

        return false;
    }
    /// this will delloc the value List<V> but keep the key object. so don't need to recreate new dict 
    public void Clear()
    {
        var it = m_Cont.GetEnumerator();
        while (it.MoveNext())
        {
            var kvp = it.Current;
            var lst = kvp.Value;
            // Each list goes back through m_Dealloc before the dictionary is emptied, so no pooled
            // list is lost.
            m_Dealloc(lst);
        }

        m_Cont.Clear();
        m_ElemCnt = 0;
    }
    /// Check the existence of a specified pair <key, val> 
    public bool ContainsPair(K key, V val)
    {
        List<V> valLst = null;
        if (!m_Cont.TryGetValue(key, out valLst))
        {
            return false;
        }

        return valLst.Contains(val);
    }
    /// Check the existence of a key 
    public bool ContainsKey(K key)
    {
        return m_Cont.ContainsKey(key);
    }
    /// Check the existence of a value, it's slow, do it carefully! 
    public bool ContainsValue(V val)
    {
        foreach (var lst in m_Cont.Values)
        {
            foreach (var e in lst)
            {
                if (object.Equals(e, val)) return true;
            }
        }

        return false;
    }
    /// Find the value list having key 
    public bool TryGetValue(K key, out List<V> val)
    {
        return m_Cont.TryGetValue(key, out val);
    }
    #region Definitions
    public struct KeyEnumerator
    {
        private Dictionary<K, List<V>>.Enumerator m_IE;
        private Multimap<K, V> m_mmap;
        public KeyEnumerator(Multimap<K, V> mmap)
        {
            m_mmap = mmap;
            m_IE = m_mmap.m_Cont.GetEnumerator();
        }
        public K Current { get { return m_IE.Current.Key; } }
        public bool MoveNext() { return m_IE.MoveNext(); }
    }
    /// <summary>
    /// Flattens the map into pairs: for keys A:[1,2] and B:[3], MoveNext yields (A,1), (A,2),
    /// (B,3), then false. Being a struct, each copy carries its own position.
    /// </summary>
    public struct MultimapEnumerator
    {
        private Dictionary<K, List<V>>.Enumerator m_IE;
        private List<V>.Enumerator m_ValIE;
        private Multimap<K, V> m_mmap;
        bool m_bNotFirstTime;

        public MultimapEnumerator(Multimap<K, V> mmap)
        {
            m_mmap = mmap;
            m_IE = m_mmap.m_Cont.GetEnumerator();
            m_ValIE = default(List<V>.Enumerator);
            m_bNotFirstTime = false;
        }

        /// <summary>
        /// False only for a default-constructed enumerator, which never received a map.
        /// </summary>
        public bool Valid { get { return m_mmap != null; } }
        public MultiMapKeyValuePair Current { get { return new MultiMapKeyValuePair(m_IE.Current.Key, m_ValIE.Current); } }

        public bool MoveNext()
        {
            // The first-time flag is needed because m_ValIE starts as a default List enumerator
            // with no list behind it, which must not be advanced; after that, an exhausted value
            // list moves the outer enumerator on to the next key.
            if (!m_bNotFirstTime || !m_ValIE.MoveNext())
            {
                bool bOk = m_IE.MoveNext();
                if (!bOk)
                {
                    return false;
                }

                var lst = m_IE.Current.Value;
                m_ValIE = lst.GetEnumerator();
                // Lands on the first value without checking the result, which holds because stored
                // lists are never empty.
                m_ValIE.MoveNext();

                m_bNotFirstTime = true; // 1st time calling of this method and the entry of valid pair
            }

            return true;
        }

        public void Reset()
        {
            m_IE = m_mmap.m_Cont.GetEnumerator();
            m_ValIE = default(List<V>.Enumerator);
            m_bNotFirstTime = false;
        }
    }
    public struct MultiMapKeyValuePair
    {
        private K m_Key;
        private V m_Value;
        public MultiMapKeyValuePair(K k, V v)
        {
            m_Key = k;
            m_Value = v;
        }

        public K Key { get { return m_Key; } }
        public V Value { get { return m_Value; } }
    }
    #endregion

    #region Private Routines
    void _InitDefPoolSolution()
    {
        // Only the parameterless and capacity constructors set up this pool; the delegate
        // constructor uses the caller's functions instead.
        m_VLstPool = ObjectPool<List<V>>.ForceAcquire();
        m_Alloc = _DefAlloc;
        m_Dealloc = _DefDealloc;
    }

    List<V> _DefAlloc() { return m_VLstPool.Spawn(); }
    void _DefDealloc(List<V> lst) { lst.Clear(); m_VLstPool.Despawn(lst); }
    #endregion
}
