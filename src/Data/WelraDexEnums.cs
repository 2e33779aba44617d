/*
 * Declares the shared enums ConnectionType, ImportType, Sources and State, and the ISettings
 * interface, whose single member is a read-only alwaysShow flag.
 */
namespace WelraDex
{
    public enum ConnectionType
    {
        StartStart,
        StartEnd,
        EndStart,
        EndEnd
    }

    public interface ISettings
    {
        bool alwaysShow { get; }
    }

    public enum ImportType
    {
        Terrain,
        Imagery,
        Roads,
        Paths,
        Buildings,
        Water,
        Trees,
        Rails,
        SmartSite,
        TexturedMesh
    }

    public enum Sources
    {
        Microsoft,
        Ecopia,
        OSM,
        Cesium,
        Mapbox,
        Nearmap,
        DigitalGlobe,
        Hexagon,
        Bluesky,
        Maxar,
    }

    /// <summary>
    /// Members have explicit values from 200 to 206, so casts to and from int use those numbers
    /// rather than 0 to 6.
    /// </summary>
    public enum State
    {
        NOT_LICENSED = 200,
        LICENSED = 201,
        TRIAL = 202,
        TRIAL_EXPIRED = 203,
        LICENSE_ERROR = 204,
        LICENSE_EXPIRED = 205,
        LICENSE_RENEWED = 206,
    }


}
