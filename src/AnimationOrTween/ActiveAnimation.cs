/*
 * Play direction plus enable and disable conditions; Reverse and DisableAfterReverse are -1, so
 * Forward and DisableAfterForward are 1.
 */
using AnimationOrTween;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
		IgnoreDisabledState
	}

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
