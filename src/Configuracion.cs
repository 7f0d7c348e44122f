/*
 * Declares every tunable setting of the mod as a BepInEx ConfigEntry and binds them all in the
 * constructor. Each one gets a section, a key, a default value and a description. The other
 * classes read these public fields through Plugin.Cfg. Some are read only once, when the enemy
 * prefab is built, and others are read on each use.
 */
using BepInEx.Configuration;

namespace BarbaroLC
{
    /// Todos los ajustes del mod, editables en el archivo de configuración de BepInEx.
    public class Configuracion
    {
        /// <summary>
        /// The AcceptableValueRange attached to its binding limits this chance to 0 to 1. The
        /// default of 0.5 gives even odds between the two personalities.
        /// </summary>
        public ConfigEntry<float> ProbAmigable;
        /// <summary>
        /// Limited to exactly the three strings listed in its AcceptableValueList.
        /// </summary>
        public ConfigEntry<string> ForzarModo;
        public ConfigEntry<int> Rareza;
        /// <summary>
        /// Fabrica copies this value into the prefab when it builds it, so enemies start with the
        /// value read at that moment.
        /// </summary>
        public ConfigEntry<int> Vida;
        public ConfigEntry<int> DanioAJugador;
        public ConfigEntry<int> DanioAEnemigos;
        public ConfigEntry<float> EsperaEntreGolpes;
        public ConfigEntry<float> VelocidadAgresivo;
        public ConfigEntry<float> VelocidadAmigable;
        public ConfigEntry<float> DistanciaSeguir;
        public ConfigEntry<float> RadioDefensa;
        public ConfigEntry<bool> SeEnfadaSiLePegas;
        public ConfigEntry<bool> DepuracionActivada;
        /// <summary>
        /// Also read only while the prefab is being built. When it is false, no solid capsule is
        /// added at all.
        /// </summary>
        public ConfigEntry<bool> ColisionSolida;
        public ConfigEntry<bool> MostrarVida;
        public ConfigEntry<int> GolpesAntesDeIrse;
        public ConfigEntry<float> TiempoRetirada;
        public ConfigEntry<float> TiempoMaxPersecucion;

        /// <summary>
        /// Binds each entry against the given ConfigFile. The section and key strings passed to
        /// Bind are what identify the saved value, so renaming either one makes the entry start
        /// again from its default.
        /// </summary>
        public Configuracion(ConfigFile cfg)
        {
            ProbAmigable = cfg.Bind("Personalidad", "ProbabilidadAmigable", 0.5f,
                new ConfigDescription("Probabilidad (0 a 1) de que el bárbaro salga amigable al aparecer.",
                    new AcceptableValueRange<float>(0f, 1f)));
            ForzarModo = cfg.Bind("Personalidad", "ForzarModo", "Azar",
                new ConfigDescription("Para probar: Azar, Agresivo o Amigable.",
                    new AcceptableValueList<string>("Azar", "Agresivo", "Amigable")));
            SeEnfadaSiLePegas = cfg.Bind("Personalidad", "SeEnfadaSiLePegas", true,
                "Si un jugador le pega al bárbaro amigable, se vuelve agresivo (y se le pone la cara roja).");

            Rareza = cfg.Bind("Aparicion", "Rareza", 40,
                "Peso de aparición en todas las lunas (más alto = sale más a menudo).");

            Vida = cfg.Bind("Combate", "Vida", 6,
                "Puntos de vida (cada golpe de pala quita 1).");
            MostrarVida = cfg.Bind("Combate", "MostrarVida", true,
                "Muestra la vida en el escáner (clic derecho).");
            GolpesAntesDeIrse = cfg.Bind("Combate", "GolpesAntesDeIrse", 3,
                "Hachazos que te acierta el agresivo antes de dejarte en paz un rato.");
            TiempoRetirada = cfg.Bind("Combate", "TiempoRetirada", 5f,
                "Segundos que se aleja y pasa de los jugadores después de atacar.");
            TiempoMaxPersecucion = cfg.Bind("Combate", "TiempoMaxPersecucion", 25f,
                "Si en este tiempo no te ha alcanzado, se cansa y se retira.");
            ColisionSolida = cfg.Bind("Combate", "ColisionSolida", true,
                "El bárbaro es sólido: no se le puede atravesar andando.");
            DanioAJugador = cfg.Bind("Combate", "DanioAJugador", 30,
                "Daño por espadazo al jugador (vida máxima 100).");
            DanioAEnemigos = cfg.Bind("Combate", "DanioAEnemigos", 1,
                "Daño por espadazo a otros monstruos (en modo amigable).");
            EsperaEntreGolpes = cfg.Bind("Combate", "EsperaEntreGolpes", 1.0f,
                "Segundos entre espadazos.");

            VelocidadAgresivo = cfg.Bind("Movimiento", "VelocidadAgresivo", 5.5f,
                "Velocidad persiguiendo.");
            VelocidadAmigable = cfg.Bind("Movimiento", "VelocidadAmigable", 6f,
                "Velocidad siguiendo a su jugador.");
            DistanciaSeguir = cfg.Bind("Movimiento", "DistanciaSeguir", 3f,
                "A qué distancia se queda de su jugador.");

            // This is the master switch for the debug keys. Depuracion and ParcheInvencible read
            // its Value on each use, not just once.
            DepuracionActivada = cfg.Bind("Depuracion", "Activado", false,
                "Teclas de prueba: F5 bárbaro agresivo, F6 amigable (solo host), F7 visión nocturna, F8 invencible, F9 panel de info, F10 matar bárbaros (solo host).");

            // This entry is bound last, but the section name given here, not the position of the
            // call, is what files it under Movimiento.
            RadioDefensa = cfg.Bind("Movimiento", "RadioDefensa", 12f,
                "Radio en el que ataca a monstruos cuando es amigable.");
        }
    }
}
