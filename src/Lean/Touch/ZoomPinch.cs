using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	// This reports the pinch/zoom gesture as a ratio each frame
	public class ZoomPinch : MonoBehaviour
	{
		[System.Serializable] public class PinchEvent : UnityEvent<float> {}

		// Called when pinching
		public PinchEvent OnPinch;

		/// <summary>
		/// Invoked every frame, so handlers apply the ratio each frame rather than treating it as a
		/// total since the pinch began.
		/// </summary>
		protected void LateUpdate()
		{
			// Get all fingers
			var fingers = LeanSelectable.GetFingers(true, false, 0, null);

			// Get the pinch expressed as a ratio: e.g. fingers far apart = 1.1f, fingers close together = 0.9f
			var scale = LeanGesture.GetPinchRatio(fingers, -0.1f);
			
			// Call generic pinch event
			if (OnPinch != null) OnPinch.Invoke(scale);
		}
	}
}
