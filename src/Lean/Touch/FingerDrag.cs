using UnityEngine;
using UnityEngine.Events;

namespace Lean.Touch
{
	// This script reports how far the center of all fingers moved on the screen each frame
	public class FingerDrag : MonoBehaviour
	{
		[System.Serializable] public class DragEvent : UnityEvent<Vector2> {}

		public DragEvent OnFingerDrag;

		/// <summary>
		/// Fires every frame whatever the finger count. The value is this frame's centre minus last
		/// frame's centre, in screen coordinates.
		/// </summary>
		protected void Update()
		{
			// Get all fingers
			var fingers = LeanTouch.GetFingers(true, false, 0);

			// Get the last and current screen centers of the fingers
			Vector2 oldScreen = LeanGesture.GetLastScreenCenter(fingers);
			Vector2 newScreen = LeanGesture.GetScreenCenter(fingers);

			// Call the generic event
			if (OnFingerDrag != null)
			{
				OnFingerDrag.Invoke(newScreen - oldScreen);
			}
		}
	}
}
