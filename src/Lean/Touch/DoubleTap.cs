using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	// This script lets you detect double finger taps
	public class DoubleTap : MonoBehaviour
	{
		[System.Serializable] public class TapEvent : UnityEvent<Vector2> {}

		// This is called when a double tap happens
		public TapEvent OnTap;

		private void OnEnable()
		{
			// Hook into the OnFingerTap event
			LeanTouch.OnFingerTap += Tap;
		}

		private void OnDisable()
		{
			// Unhook into the OnFingerTap event
			LeanTouch.OnFingerTap -= Tap;
		}

		/// <summary>
		/// Only a tap whose TapCount is exactly 2 fires. A third or later tap in the same sequence
		/// is ignored, as is any tap over the GUI.
		/// </summary>
		private void Tap(LeanFinger finger)
		{
			// Ignore this tap?
			if (finger.IsOverGui == false && finger.TapCount == 2)
			{
				// Call generic event?
				if (OnTap != null)
				{
					OnTap.Invoke(finger.ScreenPosition);
				}
			}
		}
	}
}
