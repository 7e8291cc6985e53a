/*
 * Declares enums for simulated object types and simulator versions.
 */
namespace AiTrackerX
{
    public enum SIMOBJECTTYPES
    {
        simobject,
    }


    public enum SIMULATOR
    {
        FSX,
        FSX_SE,
        P3D_V1,
        P3D_V2,
        P3D_V3,
        P3D_V4,
    };
}
