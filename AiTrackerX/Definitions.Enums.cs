/*
 * Lists simulator versions and a one-value sim object type enum.
 */
namespace AiTrackerX
{
    public enum SIMULATOR { FSX, FSX_SE, P3D_V1,P3D_V2,P3D_V3,P3D_V4 }

    public enum SIMOBJECTTYPES {simobject}


}
