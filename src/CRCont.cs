using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A container of jobs (IEnumerator) stepped by Execute(), one call per frame of its owner.
/// Start runs a job at once up to its first yield. A job then resumes:
/// after `yield return 0/null` (or anything else) at the next Execute;
/// after WaitForFrame(n) n Executes later;
/// after WaitJob(work) once work has run to its end (work is stepped in the waiting job's place);
/// after WaitEvt(set, name) at the first Execute after that event was fired on that set.
/// </summary>
public class CRCont {
	int						m_FrameCnt;
	SortedSet<FrameTask>	m_Tasks = new SortedSet<FrameTask>();

	public void Start( IEnumerator job ) {
		FrameTask task = new FrameTask();
		task.m_task = _Flatten( job );
		_Step( task );
	}

	public void Execute() {
		m_FrameCnt++;
		while ( m_Tasks.Count > 0 && m_Tasks.Min.m_frameCnt <= m_FrameCnt ) {
			FrameTask task = m_Tasks.Min;
			m_Tasks.Remove( task );
			_Step( task );
		}
	}

	void _Step( FrameTask task ) {
		if ( !task.m_task.MoveNext() ) {
			return;
		}
		WaitForFrame waitFrame = task.m_task.Current as WaitForFrame;
		WaitEvt waitEvt = task.m_task.Current as WaitEvt;
		if ( waitEvt != null ) {
			waitEvt.m_Eventset.SubscribeEvent( waitEvt.m_evtname, ( arg ) => {
				task.m_frameCnt = m_FrameCnt + 1;
				m_Tasks.Add( task );
				return SubscribeSlot.RES.KILLME;
			} );
			return;
		}
		task.m_frameCnt = m_FrameCnt + ( waitFrame != null ? System.Math.Max( waitFrame.m_frameToWait, 1 ) : 1 );
		m_Tasks.Add( task );
	}

	// runs the jobs waited for by WaitJob inside the waiting job, so their own yields count too
	IEnumerator _Flatten( IEnumerator job ) {
		while ( job.MoveNext() ) {
			WaitJob waitJob = job.Current as WaitJob;
			if ( waitJob == null ) {
				yield return job.Current;
				continue;
			}
			IEnumerator sub = _Flatten( waitJob.m_work );
			while ( sub.MoveNext() ) {
				yield return sub.Current;
			}
		}
	}
}
