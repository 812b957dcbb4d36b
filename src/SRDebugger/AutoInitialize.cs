/*
 * At startup, through RuntimeInitializeOnLoadMethod, this initializes SRDebugger only when its
 * settings have it enabled and set to auto load.
 */
using UnityEngine;

namespace SRDebugger
{
    public static class AutoInitialize
    {
        [RuntimeInitializeOnLoadMethod]
        public static void OnLoad()
        {
            if (Settings.Instance.IsEnabled && Settings.Instance.AutoLoad)
            {
                SRDebug.Init();
            }
        }
    }
}
