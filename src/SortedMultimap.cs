/*
 * Maps keys, held in an MSortedDictionary built with the given comparer or null, to lists of
 * distinct values, counting pairs in m_ElemCnt and keys through the dictionary. Lists come from
 * m_Alloc and go back through m_Dealloc, which by default use a List<V> pool. A list is returned
 * as soon as it empties, so enumeration in the dictionary's key order never meets an empty list.
 */
using System.Collections.Generic;
using System;

public class SortedMultimap<K, V>
{
    int m_ElemCnt;
    int m_EstimateCap4List;
    MSortedDictionary<K, List<V>> m_Cont;

    Func<List<V>> m_Alloc;
    Action<List<V>> m_Dealloc;
    ObjectPool<List<V>> m_VLstPool;

    public SortedMultimap() : this(0) { }
    
    public SortedMultimap(int estimateCapacity4List)
    {
        m_EstimateCap4List = estimateCapacity4List;
        m_Cont = MSortedDictionary<K, List<V>>.Acquire(null);
        _InitDefPoolSolution();
    }

    /// <summary>
    /// Leaves m_EstimateCap4List at 0, so new lists get no reserved capacity.
    /// </summary>
    public SortedMultimap(IComparer<K> comp)
    {
        m_Cont = MSortedDictionary<K, List<V>>.Acquire(comp);
        _InitDefPoolSolution();
    }

    public SortedMultimap(int estimate, IComparer<K> comp)
    {
        m_EstimateCap4List = estimate;
        m_Cont = MSortedDictionary<K, List<V>>.Acquire(comp);
        _InitDefPoolSolution();
    }

    /// <summary>
    /// No pool is created here; the caller's functions must supply and take back lists, and m_Alloc
    /// must return empty ones.
    /// </summary>
    public SortedMultimap(Func<List<V>> alloc, Action<List<V>> dealloc)
    {
        m_Cont = MSortedDictionary<K, List<V>>.Acquire(null);
        m_Alloc = alloc;
        m_Dealloc = dealloc;
    }

    public SortedMultimap(IComparer<K> comp, Func<List<V>> alloc, Action<List<V>> dealloc)
    {
        m_Cont = MSortedDictionary<K, List<V>>.Acquire(comp);
        m_Alloc = alloc;
        m_Dealloc = dealloc;
    }





    public int Count { get { return m_ElemCnt; } }
    public int KeyCount { get { return m_Cont.Count; } }

    /// <summary>
    /// Returns the live list, so edits made through it bypass Count.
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
            // Setting Capacity below the list's Count throws, so a list from m_Alloc must be
            // empty; _DefDealloc clears lists for this reason.
            valLst.Capacity = m_EstimateCap4List;
            m_Cont[key] = valLst; 
        }

        bool bContained = valLst.Contains(val);
        if (bContained)
        {
            // A repeated pair is rejected; the scan of the key's list is linear.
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
            // Count drops by the whole list length, e.g. three values under the key lower it by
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
        // Only the first match is removed; returning at once after m_Cont.Remove means the
        // enumeration never resumes over a changed collection.
        foreach (var kvp in m_Cont)
        {
            var lst = kvp.Value;
            bool rmed = lst.Remove(val);
            if (rmed)
            {
                --m_ElemCnt;
                if (lst.Count == 0)
                {
                    m_Dealloc(lst);
                    m_Cont.Remove(kvp.Key);
                }

                return true;
            }
        }

        return false;
    }
    /// this will delloc the value List<V> but keep the key object. so don't need to recreate new dict 
    public void Clear()
    {
        // Every list is handed back before the dictionary is emptied, so pooled lists are not
        // lost.
        foreach (var kvp in m_Cont)
        {
            var lst = kvp.Value;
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
        var it = m_Cont.GetEnumerator();
        while (it.MoveNext())
        {
            var lst = it.Current.Value;
            var it2 = lst.GetEnumerator();
            while (it2.MoveNext())
            {
                // object.Equals treats two nulls as equal and accepts null on either side.
                if (object.Equals(it2.Current, val)) return true;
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
        private MSortedDictionary<K, List<V>>.Enumerator m_IE;
        private SortedMultimap<K, V> m_mmap;
        public KeyEnumerator(SortedMultimap<K, V> mmap)
        {
            m_mmap = mmap;
            m_IE = m_mmap.m_Cont.GetEnumerator();
        }
        public K Current { get { return m_IE.Current.Key; } }
        public bool MoveNext() { return m_IE.MoveNext(); }
    }
    /// <summary>
    /// Flattens the map into pairs in the dictionary's key order: keys A:[1,2] and B:[3] give
    /// (A,1), (A,2), (B,3), then false.
    /// </summary>
    public struct MultimapEnumerator
    {
        private MSortedDictionary<K, List<V>>.Enumerator m_IE; // if ValueType, don't need to be allocated 
        /// <summary>
        /// Held as IEnumerator&lt;V&gt;, so the list's enumerator is boxed; null marks that no key
        /// has been entered yet.
        /// </summary>
        private IEnumerator<V> m_ValIE;
        private SortedMultimap<K, V> m_mmap;

        public MultimapEnumerator(SortedMultimap<K, V> mmap)
        {
            m_mmap = mmap;
            m_IE = m_mmap.m_Cont.GetEnumerator();
            m_ValIE = null;
            Reset(); // have to call it, because "m_IE" being struct will not be initialized automatically
        }

        /// <summary>
        /// False only for a default-constructed enumerator.
        /// </summary>
        public bool Valid { get { return m_mmap != null; } }
        public MultiMapKeyValuePair Current { get { return new MultiMapKeyValuePair(m_IE.Current.Key, m_ValIE.Current); } }

        public bool MoveNext()
        {
            // A null or exhausted value enumerator moves the outer enumerator to the next key; the
            // unchecked MoveNext on the new list relies on stored lists never being empty.
            if (m_ValIE == null || !m_ValIE.MoveNext())
            {
                bool bOk = m_IE.MoveNext();
                if (!bOk)
                {
                    return false;
                }

                var lst = m_IE.Current.Value;
                m_ValIE = lst.GetEnumerator();
                m_ValIE.MoveNext();
            }

            return true;
        }

        public void Reset()
        {
            // Restarts from a fresh dictionary enumerator; the null value enumerator makes the
            // next MoveNext enter the first key.
            m_IE = m_mmap.m_Cont.GetEnumerator();
            m_ValIE = null;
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
        // Only constructors without delegate parameters build this pool.
        m_VLstPool = ObjectPool<List<V>>.ForceAcquire();
        m_Alloc = _DefAlloc;
        m_Dealloc = _DefDealloc;
    }

    List<V> _DefAlloc() { return m_VLstPool.Spawn(); }
    void _DefDealloc(List<V> lst) { lst.Clear(); m_VLstPool.Despawn(lst); }
    #endregion
}
