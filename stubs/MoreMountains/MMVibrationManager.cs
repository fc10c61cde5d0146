// Stand-in for NiceVibrations' MMVibrationManager: the phone's haptic motor is a device, so it records
// the last haptic type and prints it. HapticTypes stays in src/.
using System;

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        /// <summary>The last haptic played, null before the first.</summary>
        public static HapticTypes? LastHaptic { get; set; }

        public static void Haptic(HapticTypes type)
        {
            LastHaptic = type;
            Console.WriteLine("device: haptic " + type);
        }
    }
}
