/*
 * Adds Harmony prefixes on PlayerControllerB that return false, which skips the original
 * DamagePlayer or KillPlayer. This happens only for the local player, and only while both the
 * debug setting and the F8 flag are on.
 */
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

namespace BarbaroLC
{
    /// Modo invencible de la depuración (F8), para el jugador local.
    [HarmonyPatch(typeof(PlayerControllerB))]
    internal static class ParcheInvencible
    {
        private static bool EsYoInvencible(PlayerControllerB p)
        {
            return Depuracion.Invencible && Plugin.Cfg.DepuracionActivada.Value &&
                   GameNetworkManager.Instance != null &&
                   p == GameNetworkManager.Instance.localPlayerController;
        }

        /// <summary>
        /// For any other player, or when the flag is off, the original method runs.
        /// </summary>
        [HarmonyPatch("DamagePlayer")]
        [HarmonyPrefix]
        private static bool SinDanio(PlayerControllerB __instance) => !EsYoInvencible(__instance);

        [HarmonyPatch("KillPlayer")]
        [HarmonyPrefix]
        private static bool SinMuerte(PlayerControllerB __instance) => !EsYoInvencible(__instance);
    }
}
