/*
 * Runs a hidden debug object that, while the debug setting is on, reads function keys each frame.
 * The keys spawn or remove the modded enemy, toggle a boosted night-vision light and toggle an
 * invincibility flag, and OnGUI draws a status panel of every spawned BarbaroAI. Crear must run
 * once to create the object; after that, Update handles the keys and keeps the light in step. The
 * static ModoSiguiente, Invencible and TipoBarbaro fields are the state this class shares with the
 * rest of the mod. Spawning and killing are refused unless RoundManager reports that this instance
 * is the server.
 */
using GameNetcodeStuff;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using LethalLib.Modules;

namespace BarbaroLC
{
    /// Teclas de prueba (solo si DepuracionActivado en el cfg):
    ///   F5 bárbaro agresivo · F6 amigable (solo host) · F7 visión nocturna · F8 invencible · F9 panel · F10 matar bárbaros del host
    public class Depuracion : MonoBehaviour
    {
        /// <summary>
        /// This single instance is created by Crear. While it exists, later calls to Crear return
        /// early.
        /// </summary>
        public static Depuracion Instancia;
        /// El EnemyType del bárbaro, para hacerlo aparecer.
        public static EnemyType TipoBarbaro;
        /// Modo forzado para el próximo bárbaro que aparezca.
        public static bool? ModoSiguiente;
        /// <summary>
        /// ParcheInvencible reads this flag, and it also requires the debug setting and applies
        /// only to the local player.
        /// </summary>
        public static bool Invencible;

        private bool vision;
        private bool panel = true;
        private Light luzVision;

        public static void Crear()
        {
            // Prevents a second debug object from being created. Unity's null check also treats a
            // destroyed instance as null, so one would be created again in that case.
            if (Instancia != null) return;
            var go = new GameObject("BarbaroLC_Depuracion");
            // HideAndDontSave keeps the object out of the hierarchy and out of saved scenes.
            // DontDestroyOnLoad keeps it alive across scene changes, so the keys keep working.
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            Instancia = go.AddComponent<Depuracion>();
        }

        private static bool Activo => Plugin.Cfg.DepuracionActivada.Value;

        private static PlayerControllerB Yo =>
            GameNetworkManager.Instance != null ? GameNetworkManager.Instance.localPlayerController : null;

        private static bool EsHost =>
            RoundManager.Instance != null && RoundManager.Instance.IsServer;

        private void Update()
        {
            if (!Activo || Keyboard.current == null) return;
            var yo = Yo;
            // Si estás escribiendo (chat, terminal) o hay un menú abierto, estas teclas no hacen nada.
            if (yo == null || yo.isTypingChat || yo.inTerminalMenu ||
                (yo.quickMenuManager != null && yo.quickMenuManager.isMenuOpen))
            {
                // The light is still managed on this early-return path, so vision stays as toggled
                // (or switches off) even while keys are ignored.
                MantenerVision(yo);
                return;
            }
            var k = Keyboard.current;
            if (k.f5Key.wasPressedThisFrame) Aparecer(yo, false);
            if (k.f6Key.wasPressedThisFrame) Aparecer(yo, true);
            if (k.f7Key.wasPressedThisFrame) { vision = !vision; Aviso("Visión nocturna", vision ? "ACTIVADA" : "desactivada"); }
            if (k.f8Key.wasPressedThisFrame) { Invencible = !Invencible; Aviso("Invencible", Invencible ? "ACTIVADO" : "desactivado"); }
            if (k.f9Key.wasPressedThisFrame) panel = !panel;
            if (k.f10Key.wasPressedThisFrame) MatarTodos();
            MantenerVision(yo);
        }

        private void Aparecer(PlayerControllerB yo, bool amigable)
        {
            if (!EsHost) { Aviso("Bárbaro", "Solo el host puede hacer aparecer bárbaros."); return; }
            if (TipoBarbaro == null) return;
            // Delante del jugador o, si no, donde está él.
            if (!NavMesh.SamplePosition(yo.transform.position + yo.transform.forward * 4f, out var hit, 8f, NavMesh.AllAreas) &&
                !NavMesh.SamplePosition(yo.transform.position, out hit, 8f, NavMesh.AllAreas))
            { Aviso("Bárbaro", "Aquí no hay suelo navegable. Prueba en la luna o dentro del edificio."); return; }
            // Stored before the spawn call so that the requested mode is already in place when the
            // new enemy is created.
            ModoSiguiente = amigable;
            // This is the yaw of the direction from the spawn point to the player, so the enemy
            // appears facing them. For example, a spawn point straight ahead along +Z gives a
            // direction along -Z and a yaw of 180 degrees.
            float rot = Quaternion.LookRotation(yo.transform.position - hit.position).eulerAngles.y;
            RoundManager.Instance.SpawnEnemyGameObject(hit.position, rot, -1, TipoBarbaro);
            Aviso("Bárbaro", amigable ? "Ha aparecido uno AMIGABLE" : "Ha aparecido uno AGRESIVO");
        }

        /// Mata a todos los bárbaros de los que el host es dueño.
        private void MatarTodos()
        {
            if (!EsHost) { Aviso("Bárbaro", "Solo el host puede matar bárbaros."); return; }
            int n = 0;
            // Iterates over an array copy of SpawnedEnemies rather than the live list. It counts
            // only living BarbaroAI instances that this host owns.
            foreach (var e in RoundManager.Instance.SpawnedEnemies.ToArray())
                if (e is BarbaroAI b && !b.isEnemyDead && b.IsOwner)
                {
                    b.KillEnemyOnOwnerClient(false);
                    n++;
                }
            Aviso("Bárbaro", $"Bárbaros eliminados: {n}");
        }

        /// <summary>
        /// Builds one light lazily, the first time vision is wanted, and afterwards only enables or
        /// disables it. If any requirement is missing, an existing light is switched off.
        /// </summary>
        private void MantenerVision(PlayerControllerB yo)
        {
            if (!Activo || !vision || yo == null || yo.gameplayCamera == null)
            {
                if (luzVision != null) luzVision.enabled = false;
                return;
            }
            if (luzVision == null)
            {
                // Copia de la luz de visión nocturna del jugador, en su cámara, con mucha más
                // potencia y alcance.
                if (yo.nightVision == null) return;
                // Cloned as a child of the gameplay camera at its origin, so it moves and turns
                // with the view.
                var luz = Object.Instantiate(yo.nightVision.gameObject, yo.gameplayCamera.transform);
                luz.name = "BarbaroLC_Vision";
                luz.transform.localPosition = Vector3.zero;
                luz.transform.localRotation = Quaternion.identity;
                luzVision = luz.GetComponent<Light>();
                luzVision.type = LightType.Point;
                luzVision.range = 120f;
                // The intensity is raised to at least 1 before the ×25 boost. For example, an
                // original intensity of 0.5 becomes 25, and one of 3 becomes 75.
                luzVision.intensity = Mathf.Max(luzVision.intensity, 1f) * 25f;
                luzVision.shadows = LightShadows.None;
                luzVision.color = Color.white;
            }
            luzVision.enabled = true;
        }

        /// <summary>
        /// Rebuilds the whole panel text on every GUI call from the spawned enemies. It shows each
        /// BarbaroAI's mode, state, health, distance, inside or outside, target and death.
        /// </summary>
        private void OnGUI()
        {
            if (!Activo || !panel || RoundManager.Instance == null) return;
            var yo = Yo;
            var estilo = new GUIStyle(GUI.skin.label) { fontSize = 15, richText = true };
            string texto = "<b>BarbaroLC · depuración</b>\n" +
                "F5 agresivo · F6 amigable · F7 visión · F8 invencible · F9 panel · F10 matar\n" +
                $"Visión: {(vision ? "sí" : "no")}   Invencible: {(Invencible ? "sí" : "no")}   Host: {(EsHost ? "sí" : "no")}\n";
            int n = 0;
            foreach (var e in RoundManager.Instance.SpawnedEnemies)
            {
                // Skips other enemy types and any entries that Unity reports as destroyed.
                if (!(e is BarbaroAI b) || b == null) continue;
                n++;
                string modo = b.EsAmigable ? "<color=#7CFC00>amigable</color>" : "<color=#FF4040>agresivo</color>";
                string dist = yo != null ? $"{Vector3.Distance(yo.transform.position, b.transform.position):0} m" : "?";
                string objetivo = b.targetPlayer != null ? b.targetPlayer.playerUsername : "-";
                texto += $"#{n} {modo} · {b.EstadoTexto} · vida {b.enemyHP} · {dist} · " +
                         $"{(b.isOutside ? "fuera" : "dentro")} · objetivo {objetivo}{(b.isEnemyDead ? " · MUERTO" : "")}\n";
            }
            if (n == 0) texto += "No hay bárbaros en la partida.\n";

            // Bold tags are stripped before measuring. The box is at least 300 px wide plus 20 px
            // of padding, and it grows by 2 px per listed enemy on top of the text height plus 30.
            var tam = estilo.CalcSize(new GUIContent(texto.Replace("<b>", "").Replace("</b>", "")));
            var rect = new Rect(10, 10, Mathf.Max(tam.x, 300) + 20, tam.y + 30 + n * 2);
            // Draws a semi-transparent black box by tinting the white texture. GUI.color is then
            // reset to white so the label is not tinted as well.
            GUI.color = new Color(0, 0, 0, 0.6f);
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
            GUI.color = Color.white;
            GUI.Label(new Rect(rect.x + 10, rect.y + 5, rect.width - 20, rect.height - 10), texto, estilo);
        }

        /// <summary>
        /// Always writes the message to the log. The on-screen tip is shown only when a HUDManager
        /// instance exists.
        /// </summary>
        private static void Aviso(string titulo, string texto)
        {
            Plugin.Log.LogInfo($"[Depuración] {titulo}: {texto}");
            if (HUDManager.Instance != null)
                HUDManager.Instance.DisplayTip(titulo, texto, false, false, "LC_Tip1");
        }
    }
}
