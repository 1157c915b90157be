using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each subclass constructor fixes m_type, so the type value always matches the subclass.
/// </summary>
public class Yielder
{
	public TYPE m_type;

	public enum TYPE
	{
		WAIT_FRAME,
		WAIT_JOB_DONE,
		WAIT_EVT,
	};

	public Yielder(TYPE t) { m_type = t; }
}

public class WaitForFrame : Yielder
{
	public int m_frameToWait;

	public WaitForFrame(int frameToWait) : base(TYPE.WAIT_FRAME)
	{
		m_frameToWait = frameToWait;
	}
}

/// <summary>
/// wait for a job done
/// </summary>
public class WaitJob : Yielder
{
	public IEnumerator m_work;

	public WaitJob(IEnumerator task) : base(TYPE.WAIT_JOB_DONE)
	{
		m_work = task;
	}
}

/// <summary>
/// wait for an event
/// </summary>
public class WaitEvt : Yielder
{
	public string m_evtname;
	public EventSet m_Eventset;

	public WaitEvt(EventSet s, string name) : base(TYPE.WAIT_EVT)
	{
		m_Eventset = s;
		m_evtname = name;
	}
}

public class FrameTask : System.IComparable<FrameTask>
{
	public int m_frameCnt;
	public IEnumerator m_task;
	private int m_uid;

    public FrameTask()
    {
        // The tie-break in CompareTo relies on each task's uid being distinct.
        m_uid = (int)OBDEZA.UID.Get(OBDEZA.UID.Q.CR);
	}

	public int CompareTo(FrameTask other)
	{
        // Tasks sort by m_frameCnt, and equal frames fall back to uid so two tasks never compare
        // equal. For example, frame 5 with uid 3 against frame 5 with uid 7 gives -4, so the first
        // sorts earlier.
        int diff = this.m_frameCnt - other.m_frameCnt;

        // STL_COMPLIANCE: different entry should not return Zero, which will cause insertion ignored
        return (diff == 0) ? (this.m_uid - other.m_uid) : (diff);
	}
}
