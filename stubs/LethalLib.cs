// Sustituto de LethalLib (LethalLib.Modules): crea prefabs de red y guarda los enemigos registrados
// en una lista que la parte del juego (el ejemplo, las pruebas) puede leer.
using System.Collections.Generic;
using UnityEngine;

namespace LethalLib.Modules
{
    public static class NetworkPrefabs
    {
        /// Un objeto nuevo bajo un contenedor inactivo: el prefab no corre, sus copias sí.
        public static GameObject CreateNetworkPrefab(string name)
        {
            var contenedor = new GameObject(name + " (prefab)");
            contenedor.SetActive(false);
            var prefab = new GameObject(name);
            prefab.transform.SetParent(contenedor.transform, false);
            return prefab;
        }
    }

    public static class Levels
    {
        public enum LevelTypes { All = -1 }
    }

    public static class Enemies
    {
        public class Registro
        {
            public EnemyType tipo;
            public int rareza;
            public Levels.LevelTypes lunas;
            public TerminalNode nodo;
            public TerminalKeyword palabra;
        }

        public static readonly List<Registro> registrados = new List<Registro>();

        public static void RegisterEnemy(EnemyType enemy, int rarity, Levels.LevelTypes levelFlags,
            TerminalNode infoNode, TerminalKeyword infoKeyword) =>
            registrados.Add(new Registro { tipo = enemy, rareza = rarity, lunas = levelFlags, nodo = infoNode, palabra = infoKeyword });
    }
}
