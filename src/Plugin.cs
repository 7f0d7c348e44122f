using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using LethalLib.Modules;
using UnityEngine;

namespace BarbaroLC
{
    /// Punto de entrada que carga BepInEx: ajustes, enemigo, registro en LethalLib, parche y depuración.
    [BepInPlugin(GUID, "BarbaroLC", "1.0.0")]
    [BepInDependency("evaisa.lethallib")]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "BarbaroLC";

        public static Configuracion Cfg;
        public static ManualLogSource Log;

        private void Awake()
        {
            Log = Logger;
            Cfg = new Configuracion(Config);

            // El modelo viene en el bundle que va junto a la DLL del mod.
            string carpeta = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var bundle = AssetBundle.LoadFromFile(Path.Combine(carpeta, "barbaro.bundle"));
            var modelo = bundle.LoadAsset<GameObject>("Barbaro");

            // Rareza es el peso en todas las lunas.
            Depuracion.TipoBarbaro = Fabrica.CrearEnemigo(modelo);
            Enemies.RegisterEnemy(Depuracion.TipoBarbaro, Cfg.Rareza.Value, Levels.LevelTypes.All,
                Fabrica.CrearNodoTerminal(), Fabrica.CrearPalabraTerminal());

            new Harmony(GUID).PatchAll();
            Depuracion.Crear();
            Log.LogInfo("BarbaroLC cargado.");
        }
    }
}
