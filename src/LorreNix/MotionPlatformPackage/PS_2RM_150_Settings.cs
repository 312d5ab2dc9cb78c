/*
 * Settings type that adds no members to the base settings.
 */
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    public class PS_2RM_150_Settings : MotionPlatform_Settings
    {
       
    }
}
