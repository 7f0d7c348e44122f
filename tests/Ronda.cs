using System;
using System.IO;
using GameNetcodeStuff;
using LethalLib.Modules;
using UnityEngine;
using UnityEngine.InputSystem;

// Las pruebas comparten el estado estático del mod y del sustituto: una detrás de otra.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BarbaroLC.Pruebas
{
    /// Cada prueba empieza con un .cfg nuevo y una ronda nueva, arrancada como en el ejemplo.
    public static class Ronda
    {
        public const string RutaCfg = "BepInEx/config/BarbaroLC.cfg";
        public static StringWriter Salida;

        /// 'cfg' es lo que el usuario ha escrito en el .cfg antes de arrancar.
        public static PlayerControllerB Empezar(string cfg = "")
        {
            Motor.Reiniciar();
            Enemies.registrados.Clear();
            Depuracion.Instancia = null;
            Depuracion.ModoSiguiente = null;
            Depuracion.Invencible = false;
            Directory.CreateDirectory(Path.GetDirectoryName(RutaCfg));
            File.WriteAllText(RutaCfg, cfg);
            Console.SetOut(Salida = new StringWriter());
            return Partida.Cargar();
        }

        public static PlayerControllerB Otro => StartOfRound.Instance.allPlayerScripts[1];

        public static void Tecla(string nombre)
        {
            Keyboard.current.Pulsar(nombre);
            Motor.Ejecutar(0.02f);
        }

        /// Aparece como en una luna, con el modo que se pida (null: el que decida el mod).
        public static BarbaroAI Aparecer(Vector3 donde, bool? amigable)
        {
            if (amigable.HasValue) Depuracion.ModoSiguiente = amigable;
            var go = RoundManager.Instance.SpawnEnemyGameObject(donde, 0f, -1, Depuracion.TipoBarbaro);
            Motor.Ejecutar(0.02f);
            return go.GetComponent<BarbaroAI>();
        }

        /// Corre fotogramas hasta que se cumpla la condición, como mucho 'max' segundos.
        public static bool Hasta(Func<bool> condicion, float max = 10f)
        {
            for (float t = 0f; t < max && !condicion(); t += 0.02f) Motor.Ejecutar(0.02f);
            return condicion();
        }

        public static Texture Pelo = new Texture(), Relieve = new Texture();

        /// Un modelo como el del bundle, con las piezas que busca Fabrica y materiales de la tabla.
        public static GameObject Modelo()
        {
            var modelo = new GameObject("Barbaro");
            modelo.AddComponent<Animator>();
            Pieza(modelo, "Cabeza", "Cara");
            Pieza(modelo, "Cabeza_Amigable", "Cara");
            Pieza(modelo, "Gesto_Agresivo", "Boca");
            Pieza(modelo, "Gesto_Amigable", "Desconocido");
            Pieza(modelo, "Pelo", "Pelo").mainTexture = Pelo;
            Pieza(modelo, "Barba", "Pelo (Instance)").mainTexture = Pelo;
            modelo.transform.Find("Pelo").GetComponent<Renderer>().sharedMaterial.SetTexture("_BumpMap", Relieve);
            return modelo;
        }

        private static Material Pieza(GameObject modelo, string nombre, string material)
        {
            var go = new GameObject(nombre);
            go.transform.SetParent(modelo.transform, false);
            return go.AddComponent<Renderer>().sharedMaterial = new Material(null) { name = material };
        }
    }
}
