/*
 * Keeps items ordered by an IComparer in a skip list of up to 16 levels, where level 0 links every
 * node and higher levels skip ahead. The node pool, random generator and Reverter are static, so
 * all lists of the same T share them. Each insert picks a level from _RandLevel, descends from the
 * top while moving right past items not greater than the new one, and links the node at every
 * level up to its own. m_Version lets an Enumerator assert that nothing changed mid-loop.
 */
using OBDEZA;
using System;
using System.Collections.Generic;

/// <summary>
/// a generic impl of skiplist
/// </summary>
public class SkipList<T> : IRecyclable
{
    public class _Node : IRecyclable
    {
        public T payload;
        public _Node[] nextArr = new _Node[MAXLV]; // use array instead of List to improve performance 

        public _Node() { }

        public static _Node Acquire(T payload) {
            var node = ms_NodePool.Spawn();
            node.payload = payload;
            return node;
        }
        /// <summary>
        /// The callback sees the payload before the node returns to the pool, where OnDespawn wipes
        /// its payload and links, so a reused node starts unlinked.
        /// </summary>
        public void Release(Action<T> releaseFunc) {
            if (releaseFunc != null) {
                releaseFunc(payload);
            }
            ms_NodePool.Despawn(this);
        }
        public void ClearPtr() {
            for (int i = 0; i < nextArr.Length; ++i) {
                nextArr[i] = null;
            }
        }
        public void OnSpawn() { }
        public void OnDespawn() {
            payload = default(T);
            ClearPtr();
        }
    }

    public struct Enumerator
    {
        private SkipList<T> m_Cont;
        private _Node m_CurNode;
        private int m_CachedVer;

        /// <summary>
        /// Starts on the head sentinel, so the first MoveNext lands on the first real item; reading
        /// Current before that returns the head's default payload.
        /// </summary>
        public Enumerator(SkipList<T> cont) {
            m_Cont = cont;
            m_CurNode = cont.m_Head;
            m_CachedVer = cont.m_Version;
        }
        public bool MoveNext() {
            Dbg.Assert(m_CachedVer == m_Cont.m_Version, "SkipList.Enumerator: the container is changed during loop: {0}", m_Cont);

            m_CurNode = m_CurNode.nextArr[0];
            return m_CurNode != null;
        }
        public T Current{ get { return m_CurNode.payload; } }
    }

    /// insertion helper 
    public class Reverter
    {
        SkipList<T> m_owner;
        _Node[] m_Prevs = new _Node[MAXLV];
        /// <summary>
        /// MAXLV means no level has been noted yet; the first TakeNote, made at the highest linked
        /// level, sets the start.
        /// </summary>
        int m_startLv = MAXLV;

        public Reverter(SkipList<T> owner) { m_owner = owner; }

        public void TakeNote(int lv, _Node prev) {
            m_Prevs[lv] = prev;
            if (m_startLv == MAXLV) {
                m_startLv = lv; // find the start position for reverting
            }
        }

        /// kick out the newly inserted node, useful while dup-insertion is been checked 
        public void RevertAll(_Node newNode) {
            // Unlinks top-down from the highest noted level; links are made at consecutive levels,
            // so the first null entry means nothing below was linked. Example: a level-2 node that
            // meets a duplicate on level 1 was linked only at level 2, so level 2 is restored and
            // level 1 stops the loop.
            for (int i = Math.Min(m_startLv, MAXLV - 1); i >= 0; --i) {
                var prev = m_Prevs[i];
                if (prev == null) break; // no previous rec 
                prev.nextArr[i] = newNode.nextArr[i];
                newNode.nextArr[i] = null;
            }

            newNode.Release(m_owner.m_TReleaseFunc);
        }

        /// <summary>
        /// Must run before each checked insert, because the same instance serves every list of T
        /// and still holds the notes from the previous insert.
        /// </summary>
        public void Begin(SkipList<T> owner) {
            m_owner = owner; // the reverter is shared by every list of T
            for (int i = 0; i < m_Prevs.Length; ++i) {
                m_Prevs[i] = null;
            }
            m_startLv = MAXLV;
        }
    }

    const int MAXLV = 16;

    public SkipList() {
        if (ms_NodePool == null) {
            ms_NodePool = new ObjectPool<_Node>("SkipListNodePool");
        }

        if (ms_Reverter == null)
        {
            ms_Reverter = new Reverter(this);
        }

        m_Head = _Node.Acquire(default(T));
        m_MaxLv = 1;
        ms_Rnd.SetSeedFromSystemTime();
    }



    static ObjectPool<_Node> ms_NodePool = null;
    static RNG ms_Rnd = new RNG();
    static Reverter ms_Reverter = null;

    IComparer<T> m_Comp;
    _Node m_Head;
    int m_Count;
    Action<T> m_TReleaseFunc;
    int m_Version;
    int m_MaxLv;

    public IComparer<T> Comparer {
        private get { return m_Comp; }
        set {
            // Changing the order of a non-empty list would leave its existing links unsorted,
            // hence the assertion.
            Dbg.Assert(m_Count == 0, "SkipList.Comparer.set: the container is not empty!");
            m_Comp = value;
        }
    }
    public int Count { get { return m_Count; } }
    public int Level { get { return m_MaxLv; } }

    public void Clear() {
        // Level 0 reaches every node, so walking it releases each one exactly once; the head
        // itself is kept and only its links are cleared.
        var node = m_Head.nextArr[0];
        while (node != null) {
            var pNode = node;
            node = pNode.nextArr[0];

            pNode.Release(m_TReleaseFunc);
        }

        m_Head.ClearPtr();

        m_Count = 0;
        m_MaxLv = 1;
        ++m_Version;
    }

    public void Add(T payload) {
        // Read before _RandLevel, which may raise m_MaxLv; the descent starts at the old top, and
        // rndLv never exceeds it.
        int curMaxLv = m_MaxLv;
        int rndLv = _RandLevel();

        _Node newNode = _Node.Acquire(payload);
        _Node tail = m_Head;

        for (int i = curMaxLv; i >= 0; --i) {
            // Moves right while the new payload is not smaller, so equal items stay in insertion
            // order and the new one goes after them.
            for ( ; tail.nextArr[i] != null; tail = tail.nextArr[i]) {
                var n = tail.nextArr[i];
                int comRet = m_Comp.Compare(payload, n.payload);
                if (comRet < 0) {
                    break;
                }
            }

            // Because tail only moves forward while descending, on each level where the node is
            // linked it is the last node before the insertion point.
            if (i <= rndLv) {
                newNode.nextArr[i] = tail.nextArr[i];
                tail.nextArr[i] = newNode;
            }
        }

        ++m_Count;
        ++m_Version;
    }

    public void CheckedAdd(T payload) {
        int curMaxLv = m_MaxLv;
        int rndLv = _RandLevel();

        _Node newNode = _Node.Acquire(payload);
        _Node tail = m_Head;

        ms_Reverter.Begin(this);

        for (int i = curMaxLv; i >= 0; --i) {
            for ( ; tail.nextArr[i] != null; tail = tail.nextArr[i]) {
                var n = tail.nextArr[i];
                int comRet = m_Comp.Compare(payload, n.payload);
                // A duplicate can surface after the node is already linked on higher levels, so
                // RevertAll undoes those links; the rejected payload is passed to the release
                // callback.
                if (comRet == 0) {
                    Dbg.LogErr("SkipList.CheckedAdd: there is already an element same as payload: {0}", payload);
                    ms_Reverter.RevertAll(newNode);
                    return; // already there is an element same as node's, insertion fail!
                }

                if (comRet < 0) {
                    break;
                }
            }

            if (i <= rndLv) {
                ms_Reverter.TakeNote(i, tail);

                newNode.nextArr[i] = tail.nextArr[i];
                tail.nextArr[i] = newNode;
            }
        }

        ++m_Count;
        ++m_Version;
    }

    public void ForceAdd(T payload) {
        int curMaxLv = m_MaxLv;
        int rndLv = _RandLevel();

        _Node newNode = _Node.Acquire(payload);
        _Node tail = m_Head;

        ms_Reverter.Begin(this);

        for (int i = curMaxLv; i >= 0; --i) {
            for ( ; tail.nextArr[i] != null; tail = tail.nextArr[i]) {
                var n = tail.nextArr[i];
                int comRet = m_Comp.Compare(payload, n.payload);
                if (comRet == 0) {
                    // Swaps payloads so the existing node keeps its place and links, while the
                    // spare node carries the old payload into the release callback; Count is
                    // unchanged.
                    newNode.payload = n.payload; // the old payload is released with the new node
                    n.payload = payload;
                    ms_Reverter.RevertAll(newNode);
                    return; // the existing element takes the new payload
                }

                if (comRet < 0) {
                    break;
                }
            }

            if (i <= rndLv) {
                ms_Reverter.TakeNote(i, tail);

                newNode.nextArr[i] = tail.nextArr[i];
                tail.nextArr[i] = newNode;
            }
        }

        ++m_Count;
        ++m_Version;
    }

    public bool Remove(T payload) {
        bool bDeleted = false;

        _Node tail = m_Head;
        _Node matched = null;

        // Unlinks the equal node on each level where the descent meets it, then drops down from
        // the same tail; matched ends as the node found on level 0 and is released once.
        for (int i = m_MaxLv; i >= 0; --i) {
            for ( ; tail.nextArr[i] != null; tail = tail.nextArr[i]) {
                var n = tail.nextArr[i];
                int comRet = m_Comp.Compare(payload, n.payload);
                if (comRet == 0) {
                    matched = n;

                    tail.nextArr[i] = matched.nextArr[i];
                    matched.nextArr[i] = null;
                    bDeleted = true;
                    break;
                }

                if (comRet < 0) {
                    break;
                }
            }
        }

        if (bDeleted) {
            matched.Release(m_TReleaseFunc);

            ++m_Version;
            --m_Count;
        }

        return bDeleted;
    }

    public bool Contains(T payload) {
        _Node r = Find(payload);
        return r != null;
    }

    public _Node Find(T payload) {
        _Node tail = m_Head;

        for (int i = m_MaxLv; i >= 0; --i) {
            for ( ; tail.nextArr[i] != null; tail = tail.nextArr[i]) {
                var n = tail.nextArr[i];
                int comRet = m_Comp.Compare(payload, n.payload);
                if (comRet == 0) {
                    return n;
                }

                if (comRet < 0) {
                    break;
                }
            }
        }

        return null;
    }

    public Enumerator GetEnumerator() {
        return new Enumerator(this);
    }

    /////
    public static SkipList<T> Acquire() {
        return Acquire(null, null);
    }
    public static SkipList<T> Acquire(IComparer<T> comp) {
        return Acquire(comp, null);
    }
    public static SkipList<T> Acquire(IComparer<T> comp, Action<T> releaseFunc) {
        SkipList<T> r = Mem.New<SkipList<T>>();
        if (comp != null) {
            r.m_Comp = comp;
        }
        else {
            // A null comparer falls back to Comparer<T>.Default; a list built with the plain
            // constructor has no comparer until Comparer is set.
            r.m_Comp = Comparer<T>.Default;
        }

        r.m_TReleaseFunc = releaseFunc;
        return r;
    }

    public void Release() {
        Mem.Del(this);
    }

    public void OnSpawn() { }
    public void OnDespawn() {
        Clear();
        m_Version = 0;
    }

    /// pick a random level with 50% probility
    int _RandLevel() {
        uint rndVal = ms_Rnd.GetUint();
        int lv = Misc.CountZeroOnRight(rndVal);
        // Keeps levels at most one above what searches reach: with m_MaxLv 1, a draw of 3 is cut
        // to 1 and m_MaxLv becomes 2, never past 15.
        if (lv >= m_MaxLv) { // max level is 16, or the level that is larger than current max level+1 will never be searched!
            lv = m_MaxLv;
            m_MaxLv = Math.Min(MAXLV - 1, m_MaxLv + 1);  // increase current max level
        }
        return lv;
    }
}
