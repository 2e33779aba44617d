namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Water import (WaterUserSettings).
    /// </summary>
    public sealed class Water : FeatureSettings<Water>
    {
    }
}
