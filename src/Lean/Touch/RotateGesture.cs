using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	// This script reports the twist of the fingers in degrees each frame
	public class RotateGesture : MonoBehaviour
	{
		[System.Serializable] public class RotateEvent : UnityEvent<float> {}

		// This is called when a rotation happens
		public RotateEvent OnRotate;

		/// <summary>
		/// Invoked every frame, so handlers should treat the value as this frame's twist only, not
		/// a running total.
		/// </summary>
		protected void Update()
		{
			// Get all fingers
			var fingers = LeanSelectable.GetFingers(true, false, 0, null);

			// Get the angles
			var twistDegrees = LeanGesture.GetTwistDegrees(fingers);

			// Call generic event?
			if (OnRotate != null)
			{
				OnRotate.Invoke(twistDegrees);
			}
		}
	}
}
