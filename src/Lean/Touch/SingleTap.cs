using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	// This script lets you detect single finger taps
	public class SingleTap : MonoBehaviour
	{
		[System.Serializable] public class TapEvent : UnityEvent<Vector2> {}

		// This is called when a single tap happens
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
		/// TapCount is not checked, so every tap off the GUI fires, including each tap that makes
		/// up a double tap.
		/// </summary>
		private void Tap(LeanFinger finger)
		{
			// Ignore this tap?
			if (finger.IsOverGui == false)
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
