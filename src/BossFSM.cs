/*
 * Keeps named boss states, each holding handler names for entering the state, leaving it and
 * reaching the end of an animation. ChangeState runs the old state's leave handler and then the
 * new state's enter handler, and OnEndAniEvent runs the current state's end handler. Each handler
 * name is passed with its parameter to the boss's OnActionState.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossFSM
{
	#region constant & static

	// Inner class
	struct FSM
	{
		public string enter;
		public string enterparam;
		public string leave;
		public string leaveparam;
        public string endani;
        public string endaniparam;
	}

	#endregion

	#region constructors & destructor

	public BossFSM(BigBoss _boss)
	{
		boss = _boss;
        currentstate = string.Empty;
	}

	#endregion

	#region properties

	public BigBoss boss { get; set; }

    public string currentstate { get; private set; }

	#endregion

	#region methods

	private Dictionary<string, FSM> _statelist = new Dictionary<string, FSM>();

    public void AddState( string statename, string enter, string enterparam, string leave, string leaveparam, string endani, string endaniparam )
    {
        FSM _state;
        _state.enter = enter;
        _state.enterparam = enterparam;
        _state.leave = leave;
        _state.leaveparam = leaveparam;
        _state.endani = endani;
        _state.endaniparam = endaniparam;
        // Dictionary.Add throws an ArgumentException when the name is already registered.
        _statelist.Add(statename, _state);
    }

    public void ChangeState(string statename, bool force = false)
	{
		// Repeating the current state is ignored unless forced; a forced repeat runs enter again
		// but not leave, because the leave step needs a different target state.
		if(currentstate == statename && !force)
		{
			CommonTools.Log(string.Format("Same State {0}", currentstate));
			return;
		}
		
		CommonTools.Log(string.Format("Change State {0} --> {1}", currentstate, statename));

        string f, f_p, e, e_p;

        // 현재 스탯 탈출
        if (currentstate != string.Empty && currentstate != statename)
		{
			f = _statelist[currentstate].leave;
			f_p = _statelist[currentstate].leaveparam;		
			OnLeaveState(f, f_p);
		}

        // 새로운 스탯 진입 처리
        if (statename != string.Empty)
        {
            // Every named state must be added first, or the lookup throws KeyNotFoundException; an
            // empty name leaves the old state without entering a new one.
            e = _statelist[statename].enter;
            e_p = _statelist[statename].enterparam;			
            OnEnterState(e, e_p);
        }

        // 현재 스테이트 대체
		currentstate = statename;
	}

    // 스탯 진입시 처리
	public void OnEnterState(string func, string funcparam)
    {
        boss.OnActionState(func, funcparam);
    }

    // 스탯 탈출시 처리
	public void OnLeaveState(string func, string funcparam)
    {
        boss.OnActionState(func, funcparam);
    }

    // 현재 스탯 진행중 Animation End 처리
    public void OnEndAniEvent()
    {
        string f, f_p;
        // Needs a registered current state; before any state is set, the lookup of the empty name
        // throws.
        f = _statelist[currentstate].endani;
        f_p = _statelist[currentstate].endaniparam;

        boss.OnActionState(f, f_p);
    }

	#endregion
}
