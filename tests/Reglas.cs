/*
 * Tests the rules and edge branches the jobs rely on: invincibility scope, host-only keys, ignored
 * keys, collision blows, chase timeout, the friendly defender's radius, hit reactions and the
 * missing-shader fallback. Each test calls Ronda.Empezar, optionally with INI-style config text,
 * and gets the local player back. Time is driven with Motor.Ejecutar or Ronda.Hasta, and the test
 * then checks enemy state and the text captured in Ronda.Salida. Shader.hayHdrp is static, so the
 * test that changes it restores it in a finally block.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace BarbaroLC.Pruebas
{
    /// Las reglas y ramas en las que se apoyan los trabajos.
    public class Reglas
    {
        [Fact]
        public void InvencibleSoloElJugadorLocalYConDepuracionActivada()
        {
            // F8 makes the local player immune, but Ronda.Otro still dies from 100 damage.
            var yo = Ronda.Empezar();
            Ronda.Tecla("F8");
            Ronda.Otro.DamagePlayer(100);
            Assert.True(Ronda.Otro.isPlayerDead);
            yo.KillPlayer(Vector3.zero);
            Assert.False(yo.isPlayerDead);
            // Turning debugging off must cancel the protection that F8 left on, so 30 damage takes
            // health from 100 to 70.
            Plugin.Cfg.DepuracionActivada.Value = false;
            yo.DamagePlayer(30);
            Assert.Equal(70, yo.health);
        }

        [Fact]
        public void UnClienteRecibeElAvisoYNoApareceNiMuereNada()
        {
            Ronda.Empezar();
            Ronda.Tecla("F5");
            // F5 ran as host and spawned one barbarian, which is the single enemy checked below;
            // as a client, F6 and F10 must only print the host-only hints.
            RoundManager.Instance.IsServer = false;
            Ronda.Tecla("F6");
            Ronda.Tecla("F10");
            var b = Assert.Single(RoundManager.Instance.SpawnedEnemies);
            Assert.False(b.isEnemyDead);
            Assert.Contains("[Consejo] Bárbaro: Solo el host puede hacer aparecer bárbaros.", Ronda.Salida.ToString());
            Assert.Contains("[Consejo] Bárbaro: Solo el host puede matar bárbaros.", Ronda.Salida.ToString());
        }

        [Fact]
        public void LasTeclasNoHacenNadaAlEscribirNiDesactivadas()
        {
            var yo = Ronda.Empezar();
            // While the chat box is open, F5 must not spawn anything.
            yo.isTypingChat = true;
            Ronda.Tecla("F5");
            yo.isTypingChat = false;
            Plugin.Cfg.DepuracionActivada.Value = false;
            // The output is cleared so the final empty check covers only F6 and F8 pressed with
            // debugging off.
            Ronda.Salida.GetStringBuilder().Clear();
            Ronda.Tecla("F6");
            Ronda.Tecla("F8");
            Assert.Empty(RoundManager.Instance.SpawnedEnemies);
            Assert.False(Depuracion.Invencible);
            Assert.Equal("", Ronda.Salida.ToString());
        }

        [Fact]
        public void ChocarLeProvocaUnTajoQueFallaSiElObjetivoSeAparta()
        {
            // VelocidadAgresivo = 0 keeps the barbarian at z = 5, so only the player's teleports
            // change the distance.
            var yo = Ronda.Empezar("[Movimiento]\nVelocidadAgresivo = 0\n");
            var contacto = yo.gameObject.AddComponent<CapsuleCollider>();
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 5f), false);
            var detector = b.colisionGolpes.GetComponent<EnemyAICollisionDetect>();
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Perseguir", 0.5f));

            yo.transform.position = new Vector3(0f, 0f, 4f);
            // A trigger contact with the player's collider must start a swing, which shows as the
            // agent being stopped.
            detector.OnTriggerStay(contacto);
            Assert.True(b.agent.isStopped, "el choque empieza un hachazo");
            // Moving 10 m away before the blow lands must make it miss, so health stays 100 after
            // 1.1 s.
            yo.transform.position = new Vector3(0f, 0f, -5f);
            Motor.Ejecutar(1.1f);
            Assert.Equal(100, yo.health);

            // When the player stays in reach, the second contact's blow lands within 0.5 s and
            // takes health from 100 to 70.
            yo.transform.position = new Vector3(0f, 0f, 4f);
            detector.OnTriggerStay(contacto);
            Motor.Ejecutar(0.5f);
            Assert.Equal(70, yo.health);
        }

        [Fact]
        public void SeCansaDePerseguirSinAlcanzar()
        {
            // TiempoMaxPersecucion = 1 with zero speed means the barbarian never reaches its
            // target.
            Ronda.Empezar("[Combate]\nTiempoMaxPersecucion = 1\n[Movimiento]\nVelocidadAgresivo = 0\n");
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 5f), false);
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Perseguir", 0.5f));
            // Chasing must still be in progress after 0.9 s, and Hasta is expected to return false
            // here.
            Assert.False(Ronda.Hasta(() => b.EstadoTexto == "Retirarse", 0.9f));
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Retirarse", 0.5f));
        }

        [Fact]
        public void ElAmigableSeApartaYSueltaLaPresaMasAllaDeUnaVezYMedia()
        {
            // RadioDefensa = 4 puts the point where the prey is dropped at 1.5 × 4 = 6 m.
            var yo = Ronda.Empezar("[Movimiento]\nRadioDefensa = 4\n");
            var b = Ronda.Aparecer(new Vector3(0f, 0f, 0.5f), true);
            Motor.Ejecutar(0.5f);
            // A friendly barbarian spawned 0.5 m away is expected to step back to between 1.6 and
            // 3 m.
            Assert.InRange(Vector3.Distance(b.transform.position, yo.transform.position), 1.6f, 3f);

            var presa = Monstruo.Crear(b.transform.position + new Vector3(3f, 0f, 0f));
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Defender", 0.5f));
            // At 5.5 m the prey is past the 4 m radius but under 6 m, so the barbarian keeps
            // defending.
            presa.transform.position = b.transform.position + new Vector3(5.5f, 0f, 0f);
            Motor.Ejecutar(0.2f);
            Assert.Equal("Defender", b.EstadoTexto);
            // At 6.5 m, which is beyond 6 m, it drops the prey and goes back to following.
            presa.transform.position = b.transform.position + new Vector3(6.5f, 0f, 0f);
            Assert.True(Ronda.Hasta(() => b.EstadoTexto == "Seguir", 0.5f));
        }

        [Fact]
        public void UnGolpeSegunElModoYElAjuste()
        {
            // With SeEnfadaSiLePegas = false, a player's hit costs the friendly barbarian 1 HP (6
            // to 5) but does not turn it hostile.
            var yo = Ronda.Empezar("[Personalidad]\nSeEnfadaSiLePegas = false\n");
            var amigo = Ronda.Aparecer(new Vector3(0f, 0f, 50f), true);
            amigo.HitEnemy(1, yo);
            Assert.True(amigo.EsAmigable);
            Assert.Equal("Seguir", amigo.EstadoTexto);
            Assert.Equal(5, amigo.enemyHP);

            var furioso = Ronda.Aparecer(new Vector3(0f, 0f, -50f), false);
            Assert.Equal("Buscar", furioso.EstadoTexto);
            // A furious barbarian that is still searching must switch to chasing whoever hit it,
            // here Ronda.Otro.
            furioso.HitEnemy(1, Ronda.Otro);
            Assert.Equal("Perseguir", furioso.EstadoTexto);
            Assert.Same(Ronda.Otro, furioso.targetPlayer);
        }

        [Fact]
        public void SinHdrpUnSoloAvisoYQuedanLosMaterialesDelBundle()
        {
            Ronda.Empezar();
            Shader.hayHdrp = false;
            // Reflection clears the private static fields lit and avisado, so the shader lookup
            // and its warning can run again in this test.
            typeof(Materiales).GetField("lit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(Materiales).GetField("avisado", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            try
            {
                Depuracion.TipoBarbaro = Fabrica.CrearEnemigo(Ronda.Modelo());
                var b = Ronda.Aparecer(new Vector3(0f, 0f, 50f), true);
                // A second spawn checks that the warning is logged only once.
                Ronda.Aparecer(new Vector3(0f, 0f, -50f), true);
                Assert.Equal("Cara", b.rendersCara[0].sharedMaterial.name);
                Assert.Single(Regex.Matches(Ronda.Salida.ToString(), "No encuentro el shader HDRP/Lit"));
            }
            finally
            {
                // Restores the static flag so other tests still see HDRP.
                Shader.hayHdrp = true;
            }
        }
    }
}
