namespace MoreMountains.NiceVibrations
{
	/// <summary>
	/// A set of haptic types
	/// </summary>
	public enum HapticTypes
	{
		Selection = 0,
		Success = 1,
		Warning = 2,
		Failure = 3,
		LightImpact = 4,
		MediumImpact = 5,
		HeavyImpact = 6
	}
}
