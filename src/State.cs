/*
 * Runs a small state machine on a MonoBehaviour. States are stored under the hash code of their
 * name, and State<T> sets that name to typeof(T).ToString(). The generic lookups and transitions
 * hash the same string, so they find a state added through AddState. Update and FixedUpdate
 * forward to the current state.
 */
using UnityEngine;
using System.Collections;

public class State<T> : BaseState
{
	public State()
	{
		base.name = (typeof(T)).ToString();
	}
}

public class StateManager : MonoBehaviour
{
	public  System.Collections.Generic.Dictionary<int,BaseState> _stateMap;
	public BaseState currentState = null;

	public void Awake()
	{
		_stateMap = new System.Collections.Generic.Dictionary<int,BaseState>();
	}

	public void Clear()
	{
		_stateMap.Clear();
		// Leaves _stateMap null rather than empty; Awake is what creates it.
		_stateMap = null;
	}

	public void SetState<T>(T state) where T: BaseState{
		// Only replaces a state already registered under this type; unknown types are ignored.
		int id = (typeof(T)).ToString().GetHashCode();
		if(_stateMap.ContainsKey(id)){
			_stateMap[id] = state;
			state.manager = this;
		}
	}

	public void AddState(BaseState state){
		int id = state.name.GetHashCode();
		state.manager = this;
		if(_stateMap.ContainsKey(id)){
			_stateMap[id] = state;
		}else{
			_stateMap.Add(id,state);
		}
	}

	public void RemoveState(BaseState state){
		int id = state.name.GetHashCode();
		if(_stateMap.ContainsKey(id)){
			_stateMap[id].CleanUp();
			_stateMap.Remove(id);
		}
	}
	
	public T GetState<T>() where T: BaseState{
		int id = (typeof(T)).ToString().GetHashCode();
		BaseState state;
		_stateMap.TryGetValue(id,out state);
		return state as T;
	}

	public bool IsInState<T>(){
		return currentState is T;
	}

	/// <summary>
	/// Must be run with StartCoroutine to take effect.
	/// </summary>
	public IEnumerator GoToState<T>(float delay){
		yield return new WaitForSeconds(delay);
		GoToState<T>();
	}

	public void GoToState(int code,object context = null){
		BaseState st;
		_stateMap.TryGetValue(code,out st);
		// Returns early only when the target is the current state with the same context reference.
		// An unknown code still exits the current state and leaves currentState null. The old
		// state's OnExit sees the new state, then the new state gets its context before its
		// OnEnter sees the old one.
		if(st == currentState && currentState!=null && currentState.context == context) return;
		if(currentState != null) {
			currentState.OnExit(st);
			currentState.context = null;
		}
		if(st != null) {
			st.context = context;
			st.OnEnter(currentState);
		}
		
		currentState = st;
	}

	public void GoToState(BaseState state,object context = null){
		// Finds the key by linear search; a state that is not in the map is ignored.
		if(_stateMap.ContainsValue(state)){
			foreach (var item in _stateMap) {
				if(item.Value == state) {
					GoToState(item.Key,context);
					break;
				}
			}
		}
	}
	
	public void GoToState<T>(object context)
	{
		int id = (typeof(T)).ToString().GetHashCode();
		GoToState(id,context);
	}
	public void GoToState<T>()
	{
		int id = (typeof(T)).ToString().GetHashCode();
		GoToState(id);
	}

	public void OnDestroy() {
		// The current state exits with null as its successor.
		if(currentState != null){
			currentState.OnExit(null);
			currentState = null;
		}
	}

	void FixedUpdate () {
		if(currentState != null) currentState.OnFixedUpdate();
	}
	
	// Update is called once per frame
	void Update () {
		if(currentState != null) currentState.OnUpdate();
	}
}
