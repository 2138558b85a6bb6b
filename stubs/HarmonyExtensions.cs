// Stand-in for HarmonyX's Harmony.PatchAll(Type), which the real Lib.Harmony package lacks:
// it patches with the one class, as HarmonyX does.
using System;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }
    }
}
