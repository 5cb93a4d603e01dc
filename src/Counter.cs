using UnityEngine;

/// <summary>
/// Timer counting up from zero toward length. Clamp keeps it within 0..length, and Wrap folds it
/// around the ends.
/// </summary>
public class Counter
{
	float _tick;
	float _counter;
	bool _clamp;
	bool _wrap;
	public Counter(float tick)
	{
		_tick = tick;
		_counter = 0;
	}
	public float duration
	{
		get{
			return _counter;
		}
		set{
			_counter = value;
		}
	}
	
	public void Wrap()
	{
		_wrap = true;
	}
	public void Clamp()
	{
		_clamp = true;
	}
	
	public float length
	{
		get{
			return _tick;
		}
		set{
			_tick = value;
		}
	}
	
	public void Tick(float deltaTime)
	{
		_counter += deltaTime;
		
		if(_clamp)
			_counter = Mathf.Max(Mathf.Min(_tick, _counter), 0);
		else if(_wrap)
		{
			if(_counter < 0)
				_counter = _tick + _counter;
			if(_counter > _tick)
				_counter = _counter - _tick;
		}
	}
	
	public bool IsExpired()
	{
		// A negative count also counts as expired, as when it is ticked backwards without clamp.
		return _counter >= _tick || _counter < 0;
	}
	
	public void Reset()
	{
		_counter = 0;
	}
	public void Reset(float tick)
	{
		_tick = tick;
		Reset();
	}
	
	public float Percent()
	{
		// A zero length gives 0 rather than dividing by zero.
		return _tick != 0 ? _counter / _tick : 0;
	}
}
