/*
 * Runs one test per job: loading and registration, config clamping, spawning and mode, aggressive
 * and friendly behaviour, taking hits, appearance, materials, the bestiary entry and the debug
 * keys. Base reads a renderer's per-instance tint from its property block, and Pieza looks up a
 * named child under "Modelo". Tests that inspect model parts first rebuild Depuracion.TipoBarbaro
 * from Ronda.Modelo(). Monstruo is a minimal EnemyAI that registers itself as spawned and only
 * counts the force of hits, which gives the friendly barbarian something to defend.
 */
using System.IO;
using LethalLib.Modules;
using UnityEngine;
using Xunit;

namespace BarbaroLC.Pruebas
{
    /// Una prueba por trabajo de ../shared/JOBS.md.
    public class Trabajos
    {
        /// <summary>
        /// Reads _BaseColor from the MaterialPropertyBlock rather than the shared material, so a
        /// tint set per renderer can be told apart from the material's own colour.
        /// </summary>
        private static Color Base(Renderer r)
        {
            var bloque = new MaterialPropertyBlock();
            r.GetPropertyBlock(bloque);
            return bloque.GetColor("_BaseColor");
        }

        /// <summary>
        /// Throws if "Modelo" or the part is missing, because Transform.Find returns null.
        /// </summary>
        private static GameObject Pieza(BarbaroAI b, string nombre) => b.transform.Find("Modelo").Find(nombre).gameObject;

        [Fact]
        public void T1_CargarElMod()
        {
            var yo = Ronda.Empezar();
            // The config file must be written with the default Rareza = 40, the same rarity that
            // the registration uses.
            Assert.Contains("Rareza = 40", File.ReadAllText(Ronda.RutaCfg));
            // Exactly one enemy is registered, and it must be the same type the debug keys spawn.
            var registro = Assert.Single(Enemies.registrados);
            Assert.Same(Depuracion.TipoBarbaro, registro.tipo);
            Assert.NotNull(registro.tipo.enemyPrefab.GetComponent<BarbaroAI>());
            Assert.Equal(40, registro.rareza);
            Assert.Equal(Levels.LevelTypes.All, registro.lunas);
            Assert.NotNull(Depuracion.Instancia);
            Assert.Contains("BarbaroLC cargado.", Ronda.Salida.ToString());
            // El parche de Harmony: con F8 el jugador local no recibe daño.
            Ronda.Tecla("F8");
            yo.DamagePlayer(30);
            Assert.Equal(100, yo.health);
        }

        [Fact]
        public void T2_AjustesDelArchivo()
        {
            // Out-of-range values are expected to be corrected on load: ProbabilidadAmigable 5 is
            // clamped to 1, and the unknown mode "Furioso" falls back to "Azar".
            Ronda.Empezar("[Personalidad]\nProbabilidadAmigable = 5\nForzarModo = Furioso\n[Combate]\nVida = 9\n");
            Assert.Equal(1f, Plugin.Cfg.ProbAmigable.Value);
            Assert.Equal("Azar", Plugin.Cfg.ForzarModo.Value);
            // Passing null leaves the mode to the config, and with a probability of 1 the spawn is
            // friendly.
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 50f), null);
            Assert.Equal(9, b.enemyHP);
            Assert.True(b.EsAmigable);
        }

        [Fact]
        public void T3_AparecerYModo()
        {
            Ronda.Empezar("[Personalidad]\nForzarModo = Agresivo\n");
            var grito = new AudioClip();
            // The shout clip is set on the prefab before spawning so the later check can see that
            // spawning played it.
            Depuracion.TipoBarbaro.enemyPrefab.GetComponent<BarbaroAI>().gritos = new[] { grito };
            // F6 manda sobre ForzarModo, y solo para ese bárbaro.
            Ronda.Tecla("F6");
            Motor.Ejecutar(0.02f);
            var amigo = (BarbaroAI)RoundManager.Instance.SpawnedEnemies[0];
            Assert.True(amigo.EsAmigable);
            Assert.Equal("Seguir", amigo.EstadoTexto);
            // With no override pending, ForzarModo = Agresivo decides, so this barbarian starts
            // hostile and searching.
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 100f), null);
            Assert.False(b.EsAmigable);
            Assert.Equal("Buscar", b.EstadoTexto);
            Assert.Same(grito, b.creatureVoice.ultimoSonido);
            Assert.Equal(6, b.enemyHP);
            // The F6 override is consumed by one spawn, so it must be cleared afterwards.
            Assert.Null(Depuracion.ModoSiguiente);
        }

        [Fact]
        public void T4_BarbaroAgresivo()
        {
            // One hit before leaving and 25 damage mean the player drops from 100 to 75 once, then
            // the barbarian retreats for 1 s and returns to searching.
            var yo = Ronda.Empezar("[Combate]\nGolpesAntesDeIrse = 1\nTiempoRetirada = 1\nDanioAJugador = 25\n");
            Ronda.Tecla("F5");
            var b = (BarbaroAI)RoundManager.Instance.SpawnedEnemies[0];
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Perseguir"));
            Assert.True(Ronda.Hasta(() => yo.health < 100));
            Assert.Equal(75, yo.health);
            Motor.Ejecutar(0.1f);
            Assert.True(yo.transform.position.z < 0f, "el hachazo empuja al jugador");
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Retirarse", 1f));
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Buscar", 1.5f));
        }

        [Fact]
        public void T5_BarbaroAmigable()
        {
            var yo = Ronda.Empezar("[Combate]\nEsperaEntreGolpes = 0.5\nDanioAEnemigos = 2\n");
            Ronda.Tecla("F6");
            var b = (BarbaroAI)RoundManager.Instance.SpawnedEnemies[0];
            // Moved 10 m away, the friendly barbarian must walk back to 1.6 to 3.5 m within 3 s.
            b.transform.position = new Vector3(0f, 0f, 10f);
            Motor.Ejecutar(3f);
            float d = Vector3.Distance(b.transform.position, yo.transform.position);
            Assert.InRange(d, 1.6f, 3.5f);
            Assert.Equal("Seguir", b.EstadoTexto);

            var monstruo = Monstruo.Crear(new Vector3(0f, 0f, 10f));
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Defender", 1f));
            // Hasta returns on the first hit (2 damage), and 0.45 s later the 0.5 s wait has not
            // passed, so the count stays at 2.
            Assert.True(Ronda.Hasta(() => monstruo.golpes > 0, 3f));
            Motor.Ejecutar(0.45f);
            Assert.Equal(2, monstruo.golpes);
            // At 0.65 s the second hit lands, bringing the count to 4.
            Motor.Ejecutar(0.2f);
            Assert.Equal(4, monstruo.golpes);
            // Marking the monster dead must end the defence and send the barbarian back to
            // following.
            monstruo.isEnemyDead = true;
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Seguir", 1f));
        }

        [Fact]
        public void T6_RecibirGolpes()
        {
            var yo = Ronda.Empezar();
            // The type is rebuilt from the model so that parts such as colisionGolpes and
            // nodoEscaner exist on the spawn.
            Depuracion.TipoBarbaro = Fabrica.CrearEnemigo(Ronda.Modelo());
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 50f), true);
            // With the default settings, a player's hit turns a friendly barbarian hostile against
            // that player and costs 6 to 5 HP.
            b.HitEnemy(1, yo);
            Assert.Equal(5, b.enemyHP);
            Assert.False(b.EsAmigable);
            Assert.Equal("Perseguir", b.EstadoTexto);
            Assert.Same(yo, b.targetPlayer);
            // Five more damage brings HP to 0; one short step later the death animation flag, the
            // disabled hit collider and the "Muerto" scan text are expected.
            b.HitEnemy(5, yo);
            Motor.Ejecutar(0.02f);
            Assert.True(b.isEnemyDead);
            Assert.True(b.creatureAnimator.GetBool("Muerto"));
            Assert.False(b.colisionGolpes.enabled);
            Assert.Equal("Muerto", b.nodoEscaner.subText);
        }

        [Fact]
        public void T7_AspectoSegunModo()
        {
            Ronda.Empezar();
            Depuracion.TipoBarbaro = Fabrica.CrearEnemigo(Ronda.Modelo());
            var furioso = Ronda.Aparecer(new Vector3(0f, 0f, 50f), false);
            var amigo = Ronda.Aparecer(new Vector3(0f, 0f, -50f), true);

            // A furious face is tinted with colorEnfadado through the property block, and its scan
            // node shows the full 6/6 health.
            Assert.Equal(furioso.colorEnfadado, Base(furioso.rendersCara[0]));
            Assert.True(Pieza(furioso, "Gesto_Agresivo").activeSelf);
            Assert.False(Pieza(furioso, "Gesto_Amigable").activeSelf);
            Assert.True(furioso.colisionSolida.enabled);
            Assert.Equal("Vida: 6/6", furioso.nodoEscaner.subText);

            // A friendly face keeps its material's own colour, hides "Cabeza" and the angry
            // gesture, and has its solid collider off.
            Assert.Equal(amigo.rendersCara[1].sharedMaterial.GetColor("_BaseColor"), Base(amigo.rendersCara[1]));
            Assert.False(Pieza(amigo, "Gesto_Agresivo").activeSelf);
            Assert.False(Pieza(amigo, "Cabeza").activeSelf);
            Assert.True(Pieza(amigo, "Gesto_Amigable").activeSelf);
            Assert.False(amigo.colisionSolida.enabled);
        }

        [Fact]
        public void T8_Materiales()
        {
            Ronda.Empezar();
            Depuracion.TipoBarbaro = Fabrica.CrearEnemigo(Ronda.Modelo());
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 50f), false);
            Material Mat(string pieza) => Pieza(b, pieza).GetComponent<Renderer>().sharedMaterial;

            // Bundle materials are expected to be rebuilt on HDRP/Lit with fixed base colours.
            Assert.Equal("HDRP/Lit", Mat("Cabeza").shader.name);
            Assert.Equal(new Color(0.56f, 0.47f, 0.40f), Mat("Cabeza").GetColor("_BaseColor"));
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f), Mat("Gesto_Amigable").GetColor("_BaseColor"));
            Assert.Same(Ronda.Pelo, Mat("Pelo").GetTexture("_BaseColorMap"));
            Assert.Same(Ronda.Relieve, Mat("Pelo").GetTexture("_NormalMap"));
            // Hair and beard must share one material carrying Ronda.Pelo as colour map and
            // Ronda.Relieve as normal map.
            Assert.Same(Mat("Pelo"), Mat("Barba"));
        }

        [Fact]
        public void T9_EntradaDelBestiario()
        {
            Ronda.Empezar();
            var registro = Assert.Single(Enemies.registrados);
            // The bestiary text and the "barbaro" keyword come from the single registration.
            Assert.Contains("cara ROJA", registro.nodo.displayText);
            Assert.Equal("barbaro", registro.palabra.word);
        }

        [Fact]
        public void T10_TeclasDeDepuracion()
        {
            var yo = Ronda.Empezar();
            Ronda.Tecla("F5");
            Ronda.Tecla("F6");
            var enemigos = RoundManager.Instance.SpawnedEnemies;
            Assert.Equal(2, enemigos.Count);
            // Both spawns appear about 4 m from the player (checked to one decimal), and the
            // printed status line reports mode, state, health, distance and target.
            Assert.Equal(4f, Vector3.Distance(enemigos[0].transform.position, yo.transform.position), 1);
            Assert.Contains("agresivo</color> · Buscar · vida 6 · 4 m · dentro · objetivo -", Ronda.Salida.ToString());

            Ronda.Tecla("F7");
            // F7 toggles a light named BarbaroLC_Vision under the player's gameplay camera.
            var luz = yo.gameplayCamera.transform.Find("BarbaroLC_Vision").GetComponent<Light>();
            Assert.True(luz.enabled);
            Ronda.Tecla("F7");
            Assert.False(luz.enabled);

            Ronda.Tecla("F8");
            yo.DamagePlayer(50);
            Assert.Equal(100, yo.health);

            Ronda.Tecla("F9");
            // The output is cleared after F9, so the last line can only come from F10, which
            // reports the 2 kills.
            Ronda.Salida.GetStringBuilder().Clear();
            Ronda.Tecla("F10");
            Assert.Equal("[Consejo] Bárbaro: Bárbaros eliminados: 2", Ronda.Salida.ToString().Trim().Split('\n')[^1]);
            Assert.All(enemigos, e => Assert.True(e.isEnemyDead));
        }
    }

    /// Otro monstruo del juego, que cuenta el daño que recibe.
    public class Monstruo : EnemyAI
    {
        /// <summary>
        /// Adds up the force of every hit received; the monster never dies on its own.
        /// </summary>
        public int golpes;

        public static Monstruo Crear(Vector3 donde)
        {
            var go = new GameObject("Monstruo");
            go.transform.position = donde;
            var m = go.AddComponent<Monstruo>();
            // canDie is set and the monster is added to SpawnedEnemies so it exists as a live
            // enemy the barbarian can target.
            m.enemyType = new EnemyType { canDie = true };
            RoundManager.Instance.SpawnedEnemies.Add(m);
            return m;
        }

        /// <summary>
        /// Only counts the force, so death has to be set by hand through isEnemyDead.
        /// </summary>
        public override void HitEnemy(int force = 1, GameNetcodeStuff.PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) =>
            golpes += force;
    }
}
