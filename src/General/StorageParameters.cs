/*
 * Declares one shared string constant, IsGeoLocated, in a static class.
 */
namespace WelraDex
{
    public static class StorageParameters
    {
        public const string IsGeoLocated = "IsGeoLocation";
    }
}
