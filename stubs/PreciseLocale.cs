// Stand-in for the PreciseLocale plug-in: the region of the process's culture, empty when the
// culture names none.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        try
        {
            return new RegionInfo(CultureInfo.CurrentCulture.Name).TwoLetterISORegionName;
        }
        catch (System.ArgumentException)
        {
            return "";
        }
    }
}
