/*
 * Timer whose duration moves toward length through Tick, which also takes negative deltas. Clamp
 * keeps duration within [0, length] and wins over Wrap. Wrap folds it back by one length per tick.
 * Example: length 2 with clamp, then Tick(2.5) gives 2, IsExpired is true and Percent is 1.
 */
using UnityEngine;

public class Counter
{
	float _length;
	float _duration;
	bool _clamp;
	bool _wrap;
	public Counter(float length)
	{
		_length = length;
		_duration = 0;
	}
	public float duration
	{
		get{
			return _duration;
		}
		set{
			_duration = value;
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
			return _length;
		}
		set{
			_length = value;
		}
	}
	
	public void Tick(float deltaTime)
	{
		_duration += deltaTime;
		
		if(_clamp)
			_duration = Mathf.Max(Mathf.Min(_length, _duration), 0);
		else if(_wrap)
		{
			if(_duration < 0)
				_duration = _length + _duration;
			if(_duration > _length)
				_duration = _duration - _length;
		}
	}
	
	public bool IsExpired()
	{
		return _duration >= _length || _duration < 0;
	}
	
	public void Reset()
	{
		_duration = 0;
	}
	public void Reset(float length)
	{
		_length = length;
		Reset();
	}
	
	public float Percent()
	{
		// A zero length gives 0 instead of dividing by zero.
		return _length != 0 ? _duration / _length : 0;
	}
}
