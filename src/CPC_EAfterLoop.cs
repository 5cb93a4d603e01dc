/// <summary>
/// The two choices after a loop ends: repeat it or stop.
/// </summary>
public enum CPC_EAfterLoop
{
	RepeatLoop,
	Stop
}
