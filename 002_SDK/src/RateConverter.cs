/// <summary>
/// The formula simplifies to a × 0.0006, so 1000 gives 0.6; zero gives 0.
/// </summary>
internal sealed class RateConverter
{
    public RateConverter()
    {
    }

    public double ConvertToPerMinute(double a)
    {
        double result = 60000.0 / (1000000.0 / (a / 100.0));
        return result;
    }
}
