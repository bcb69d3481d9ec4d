/// <summary>
/// Easing curves used as EasingDelegate. Not clamped: past t = 1 they keep going, which is what ends
/// the transitions.
/// </summary>
public static class Easing {
	public static class Linear {
		public static float easeIn(float t) {
			return t;
		}
	}

	public static class Quintic {
		public static float easeInOut(float t) {
			t *= 2f;
			if (t < 1f) {
				return 0.5f * t * t * t * t * t;
			}
			t -= 2f;
			return 0.5f * (t * t * t * t * t + 2f);
		}
	}
}
