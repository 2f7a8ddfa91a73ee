using UnityEngine.UI;

public static class DoubleExtension {
    static readonly string[] suffixes = { "" , "k", "m", "b", "t", "qa", "qi", "sx", "sp", "o", "n", "d", "ud", "du", "tr", "qua", "qui", "sxd", "spd", "od", "nd", "v" };


    public static string ToShortenedString(this double value) {
        // Digit count minus one picks the suffix group; zero gives Log10 of negative infinity.
        int unitIndex = (int)(System.Math.Floor(System.Math.Log10(System.Math.Abs(value))));
        // Past the last suffix the value keeps it, e.g. 10^66 shows as 1000v.
        unitIndex = System.Math.Min(unitIndex, suffixes.Length * 3 - 1);
        // Example: 1234567 has unitIndex 6, divided by 10^6 gives 1.23 with suffix m.
        double valueScaled = value / System.Math.Pow(10d, unitIndex / 3 * 3);
         
        // Below 10000 the full integer is shown, so 9735 stays as written.
        if(value < 10000) { // for under 10k numbers - displays 9735 for example
            return value.ToString("0.");
        } else {
            return valueScaled.ToString("0.##") + suffixes[unitIndex / 3];
        }
    }
}
