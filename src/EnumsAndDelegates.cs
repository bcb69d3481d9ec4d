/*
 * Shared enums for achievement tracking modes, achievement report states and pet poses, each
 * ending in a size member equal to the count of real values. Also delegates for easing, progress,
 * completion and touch callbacks.
 */
using UnityEngine;

using CutiePetsJumpRope;

public enum AchievementMode {
	Increment,
	Highest,
	Lowest,
	size
}

public enum AchievementStatus {
	None,
	ObtainedUnreported,
	SuccessfullyReported,
	size
}

public enum PoseType
{
	Flop,
	Jump,
	Stand,
	size
}

public delegate float ProgressBarDelegate (float targetProgress);

public delegate float EasingDelegate (float t);
public delegate void OnCompleteDelegate (UIElement self); 
public delegate void TouchEventCallback (UIElement sender); 
