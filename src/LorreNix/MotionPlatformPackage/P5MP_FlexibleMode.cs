/*
 * Platform-specific flexible mode, with nothing added to the base class.
 */
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    public class P5MP_FlexibleMode : MotionPlatform_FlexibleMode
    {
       
    }
}
