/*
 * Logging helpers that prefix a message with an optional coloured, bold tag taken from the enum
 * and with a caller name, using rich-text markup, then send it to Unity's console.
 */
using LorreNix.Debugger;
using UnityEngine;

namespace LorreNix.Debugger
{
    public class Debug : MonoBehaviour
    {
        public static void Log(string log, string callerName = "", DebugType? debugType = null)
        {
            string withFormat = string.Empty;

            // The tag comes first, so EVENT gives <color=#21669b><b>[EVENT]</b></color> followed
            // by a space.
            if(debugType != null)
                withFormat += "<color=" + GetColorHex((DebugType)debugType) + "><b>[" + ((DebugType)debugType).ToString() + "]</b></color> ";

            if(callerName != string.Empty)
                withFormat += callerName + " : ";

            withFormat += log;

            // Fully qualified because this class's own name hides UnityEngine.Debug here.
            UnityEngine.Debug.Log(withFormat);
        }

        public static void LogError(string log, string callerName = "", DebugType? debugType = null)
        {
            string withFormat = string.Empty;

            if(debugType != null)
                withFormat += "<color=" + GetColorHex((DebugType)debugType) + "><b>[" + ((DebugType)debugType).ToString() + "]</b></color> ";

            // The red span opens after the tag, so only the caller name and message turn red while
            // the tag keeps its own colour.
            withFormat += "<color=#ff0000>";

            if(callerName != string.Empty)
                withFormat += callerName + " : ";

            withFormat += log + "</color>";

            UnityEngine.Debug.LogError(withFormat);
        }

        public static string GetColorHex(DebugType debugType)
        {
            switch(debugType)
            {
                case DebugType.AWAKE:
                    return "#beb387";

                case DebugType.START:
                    return "#665a3f";

                case DebugType.EVENT:
                    return "#21669b";

                case DebugType.ACTION:
                    return "#844185";

                case DebugType.IA:
                    return "#3b745b";

                case DebugType.PLATFORM:
                    return "#ffa500";

                case DebugType.DEBUG:
                    return "#888888";

                // Any enum value without its own case gets this light grey.
                default:
                    return "#e8e8e8";
            }
        }
    }
}
