namespace WelraDex
{
    /// <summary>
    /// Feature provider for OpenStreetMap data.
    /// </summary>
    class OSM : FeatureProvider
    {
        /// <summary>
        /// Creates the OpenStreetMap provider for the given import type.
        /// </summary>
        public OSM(ImportType type, Sources source) : base(type, source)
        {
        }
    }
}
