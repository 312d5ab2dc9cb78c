/*
 * Platform-specific factors, with nothing added to the base factors.
 */
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    public class P5MP_Factors: MotionPlatform_Factors
    {
       
    }
}
