// Ejemplo: hace de BepInEx y del juego para arrancar el mod en el anfitrión sustituto (stubs/).
// Argumentos: una tecla de F5 a F10 se pulsa un fotograma; un número corre esos segundos de juego.
using System;
using System.Globalization;
using BarbaroLC;
using GameNetcodeStuff;
using UnityEngine;
using UnityEngine.InputSystem;

var yo = Partida.Cargar();
foreach (var paso in args.Length > 0 ? args : new[] { "F6", "2", "F5", "1", "1", "1", "3", "F9", "F10", "1" })
{
    if (float.TryParse(paso, NumberStyles.Float, CultureInfo.InvariantCulture, out var segundos))
        Motor.Ejecutar(segundos);
    else
    {
        Keyboard.current.Pulsar(paso);
        Motor.Ejecutar(0.02f);
    }
    Console.WriteLine($"-- {paso}: vida del jugador local {yo.health}");
}

/// Lo que en el juego hacen BepInEx y la partida. Las pruebas también empiezan así.
public static class Partida
{
    /// Carga el mod y prepara una ronda con dos jugadores dentro del edificio; da el jugador local.
    public static PlayerControllerB Cargar()
    {
        // Como BepInEx: añade el Plugin a un GameObject nuevo y su Awake carga el mod.
        new GameObject("BepInEx").AddComponent<Plugin>();

        // Como el juego: este proceso es el host.
        var yo = Jugador("Yo", 0, Vector3.zero);
        var companero = Jugador("Compañero", 1, new Vector3(6f, 0f, 0f));
        var ronda = new GameObject("Ronda");
        ronda.AddComponent<GameNetworkManager>().localPlayerController = yo;
        ronda.AddComponent<StartOfRound>().allPlayerScripts = new[] { yo, companero };
        ronda.AddComponent<RoundManager>().insideAINodes = new[] { Nodo(20f, 0f), Nodo(-20f, 0f), Nodo(0f, 20f), Nodo(0f, -20f) };
        ronda.AddComponent<HUDManager>();
        // Como el editor de configuración del juego: activa las teclas de depuración.
        Plugin.Cfg.DepuracionActivada.Value = true;
        return yo;
    }

    private static PlayerControllerB Jugador(string nombre, ulong id, Vector3 posicion)
    {
        var go = new GameObject(nombre);
        go.transform.position = posicion;
        var p = go.AddComponent<PlayerControllerB>();
        p.playerUsername = nombre;
        p.playerClientId = id;
        p.isPlayerControlled = true;
        p.isInsideFactory = true;
        // La cámara a la altura de los ojos, con la luz de visión nocturna del jugador.
        var camara = new GameObject("Camara");
        camara.transform.SetParent(go.transform, false);
        camara.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        p.gameplayCamera = camara.AddComponent<Camera>();
        var luz = new GameObject("VisionNocturna");
        luz.transform.SetParent(camara.transform, false);
        p.nightVision = luz.AddComponent<Light>();
        return p;
    }

    private static GameObject Nodo(float x, float z)
    {
        var nodo = new GameObject("AINode");
        nodo.transform.position = new Vector3(x, 0f, z);
        return nodo;
    }
}
