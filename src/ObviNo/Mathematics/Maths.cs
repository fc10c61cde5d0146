namespace ObviNo.Mathematics {

    /// <summary>
    /// Integer maths for the closed-form counts of the tile grids.
    /// </summary>
    public static class Maths {

        /// <summary>
        /// The exact integer power: value to the power of exponent.
        /// </summary>
        public static int Pow (int value, uint exponent) {
            int result = 1;
            for (uint i = 0; i < exponent; i++) {
                result *= value;
            }
            return result;
        }
    }
}
