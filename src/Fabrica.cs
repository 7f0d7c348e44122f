/*
 * Builds at runtime everything the enemy needs: an EnemyType whose network prefab holds a copy of
 * the bundled model, a NavMeshAgent, two 3D audio sources, an eye point, the BarbaroAI component
 * with its references, a hit trigger, an optional solid collider and a scan node. It also builds
 * the bestiary terminal node and keyword. CrearEnemigo must run after the configuration is loaded,
 * because it reads the health and solid-collision settings once and bakes them into the prefab.
 * The helpers at the end create audio sources, look up named model children and build behaviour
 * states.
 */
using System.Collections.Generic;
using LethalLib.Modules;
using UnityEngine;
using UnityEngine.AI;

namespace BarbaroLC
{
    /// Construye el EnemyType, el NetworkPrefab y el nodo del terminal por código.
    public static class Fabrica
    {
        public static EnemyType CrearEnemigo(GameObject modeloBundle)
        {
            var tipo = ScriptableObject.CreateInstance<EnemyType>();
            tipo.name = "BarbaroEnemy";
            tipo.enemyName = "Barbaro";
            // The probability curve is a flat value of 1 over 0 to 1. The falloff curve is also
            // flat and is switched off.
            tipo.probabilityCurve = AnimationCurve.Constant(0f, 1f, 1f);
            tipo.numberSpawnedFalloff = AnimationCurve.Constant(0f, 1f, 1f);
            tipo.useNumberSpawnedFalloff = false;
            tipo.MaxCount = 2;
            tipo.PowerLevel = 1f;
            tipo.isOutsideEnemy = false;
            tipo.canDie = true;
            // The body stays in the scene after death instead of being destroyed.
            tipo.destroyOnDeath = false;
            tipo.canBeStunned = true;
            tipo.stunTimeMultiplier = 1f;
            tipo.doorSpeedMultiplier = 1f;

            // LethalLib creates the networked root object, and every part below is added to it as
            // a child or a component.
            var prefab = NetworkPrefabs.CreateNetworkPrefab("BarbaroLC_Enemigo");

            // Modelo visual (el prefab del bundle).
            var modelo = Object.Instantiate(modeloBundle, prefab.transform);
            modelo.name = "Modelo";
            modelo.transform.localPosition = Vector3.zero;
            modelo.transform.localRotation = Quaternion.identity;

            // Navegación por el mapa.
            var nav = prefab.AddComponent<NavMeshAgent>();
            nav.speed = 5f;
            nav.angularSpeed = 400f;
            nav.acceleration = 12f;
            nav.radius = 0.4f;
            nav.height = 1.6f;
            nav.stoppingDistance = 0.5f;

            var sfx = CrearAudio(prefab, "SFX");
            var voz = CrearAudio(prefab, "Voz");

            // El "ojo" por el que ve: a la altura y en la frente del modelo.
            var eye = new GameObject("Ojo").transform;
            eye.SetParent(prefab.transform, false);
            eye.localPosition = new Vector3(0f, 1.36f, 0.17f);

            var ai = prefab.AddComponent<BarbaroAI>();
            ai.enemyType = tipo;
            ai.agent = nav;
            ai.creatureAnimator = modelo.GetComponentInChildren<Animator>();
            ai.creatureSFX = sfx;
            ai.creatureVoice = voz;
            ai.eye = eye;
            ai.AIIntervalTime = 0.2f;
            // Health is copied from the setting only here, so every enemy spawned from this prefab
            // starts with the value read at build time.
            ai.enemyHP = Plugin.Cfg.Vida.Value;
            // All five states are driven by the same animator parameter name. Their order fixes
            // each state's index, from Buscar at 0 to Retirarse at 4.
            ai.enemyBehaviourStates = new EnemyBehaviourState[]
            {
                Estado("Buscar"), Estado("Perseguir"), Estado("Seguir"), Estado("Defender"), Estado("Retirarse")
            };

            // Las dos caras: la normal ('Cabeza') y la amigable ('Cabeza_Amigable').
            var caraAgresiva = modelo.transform.Find("Cabeza");
            var caraAmigable = modelo.transform.Find("Cabeza_Amigable");
            // rendersCara holds two renderers when both heads exist and one when only the normal
            // head exists. If there is no Cabeza, it stays unassigned.
            if (caraAgresiva != null && caraAmigable != null)
                ai.rendersCara = new[] { caraAgresiva.GetComponent<Renderer>(), caraAmigable.GetComponent<Renderer>() };
            else if (caraAgresiva != null)
                ai.rendersCara = new[] { caraAgresiva.GetComponent<Renderer>() };
            // When a friendly head exists, the normal head is also treated as an aggressive-only
            // part. Buscar skips the null name, so without a friendly head only Gesto_Agresivo is
            // looked up.
            ai.soloAgresivo = Buscar(modelo, caraAmigable != null ? "Cabeza" : null, "Gesto_Agresivo");
            ai.soloAmigable = Buscar(modelo, "Cabeza_Amigable", "Gesto_Amigable");

            // Colisión para golpes y contactos: trigger en la capa Enemies.
            var coliderGolpes = new GameObject("Colision");
            coliderGolpes.transform.SetParent(prefab.transform, false);
            coliderGolpes.layer = LayerMask.NameToLayer("Enemies");
            var box = coliderGolpes.AddComponent<BoxCollider>();
            // This is a trigger, so it registers hits and contacts without physically blocking
            // anything. The separate capsule below does the blocking.
            box.isTrigger = true;
            box.center = new Vector3(0f, 0.82f, 0f);
            box.size = new Vector3(0.8f, 1.64f, 0.8f);
            // Rigidbody cinemático en el mismo objeto, para que el trigger detecte contactos.
            var rbGolpes = coliderGolpes.AddComponent<Rigidbody>();
            rbGolpes.isKinematic = true;
            rbGolpes.useGravity = false;
            // mainScript links this collider's object to the BarbaroAI on the root.
            var detect = coliderGolpes.AddComponent<EnemyAICollisionDetect>();
            detect.mainScript = ai;
            ai.colisionGolpes = box;

            // Colisión sólida: un capsule collider en la capa Colliders (o Room), para que nadie
            // pueda atravesarlo andando contra él.
            if (Plugin.Cfg.ColisionSolida.Value)
            {
                var sol = new GameObject("ColisionSolida");
                sol.transform.SetParent(prefab.transform, false);
                int capa = LayerMask.NameToLayer("Colliders");
                // NameToLayer returns -1 when no layer has the given name, and in that case Room
                // is used instead.
                sol.layer = capa >= 0 ? capa : LayerMask.NameToLayer("Room");
                var cap = sol.AddComponent<CapsuleCollider>();
                cap.center = new Vector3(0f, 0.8f, 0f);
                cap.height = 1.6f;
                // A radius of 0.3 keeps the solid capsule inside both the 0.4 agent radius and the
                // 0.8 m hit box.
                cap.radius = 0.3f;
                ai.colisionSolida = cap;
            }

            // Nodo para el escáner: caja en la capa ScanNode.
            var nodoEscaner = new GameObject("ScanNode");
            nodoEscaner.transform.SetParent(prefab.transform, false);
            nodoEscaner.transform.localPosition = new Vector3(0f, 1.2f, 0f);
            nodoEscaner.layer = LayerMask.NameToLayer("ScanNode");
            var cajaScan = nodoEscaner.AddComponent<BoxCollider>();
            cajaScan.isTrigger = true;
            cajaScan.size = Vector3.one;
            var scanProps = nodoEscaner.AddComponent<ScanNodeProperties>();
            scanProps.headerText = "Bárbaro";
            scanProps.subText = "¿Amigo o enemigo?";
            scanProps.nodeType = 1; // hostil
            // The scanner picks it up only between 1 and 40 m, and only with a clear line of
            // sight.
            scanProps.minRange = 1;
            scanProps.maxRange = 40;
            scanProps.requiresLineOfSight = true;
            scanProps.creatureScanID = -1;
            ai.nodoEscaner = scanProps;

            // The prefab is attached only at the end, after every component has been added and
            // wired.
            tipo.enemyPrefab = prefab;
            return tipo;
        }

        /// <summary>
        /// Builds the bestiary entry in code as a TerminalNode. Its text explains how the two faces
        /// tell the moods apart.
        /// </summary>
        public static TerminalNode CrearNodoTerminal()
        {
            var nodo = ScriptableObject.CreateInstance<TerminalNode>();
            nodo.name = "BarbaroTN";
            nodo.creatureName = "Bárbaro";
            nodo.clearPreviousText = true;
            nodo.maxCharactersToType = 35;
            nodo.displayText =
                "BÁRBARO\n\nHumanoide de bigote enorme y espada.\n\n" +
                "Su humor es impredecible: si tiene la cara ROJA está " +
                "furioso y atacará a cualquiera. Si tiene la cara normal, acompañará a la tripulación " +
                "y peleará contra otras criaturas.\n\n" +
                "Se recomienda no golpearlo nunca.\n\n";
            return nodo;
        }

        public static TerminalKeyword CrearPalabraTerminal()
        {
            var palabra = ScriptableObject.CreateInstance<TerminalKeyword>();
            palabra.name = "BarbaroTK";
            // This is the word the player types: lowercase and without the accent used in the
            // display name.
            palabra.word = "barbaro";
            return palabra;
        }

        /// <summary>
        /// For each name, in order, returns the direct child of the model root with that name. Null
        /// names and names with no match are skipped, so the array can be empty.
        /// </summary>
        private static GameObject[] Buscar(GameObject modelo, params string[] nombres)
        {
            var lista = new List<GameObject>();
            foreach (var n in nombres)
            {
                var t = n == null ? null : modelo.transform.Find(n);
                if (t != null) lista.Add(t.gameObject);
            }
            return lista.ToArray();
        }

        /// <summary>
        /// Each source sits 1.2 m up and does not play on wake. It is fully 3D, with linear rolloff
        /// from full volume at 2 m down to silence at 30 m.
        /// </summary>
        private static AudioSource CrearAudio(GameObject raiz, string nombre)
        {
            var go = new GameObject(nombre);
            go.transform.SetParent(raiz.transform, false);
            go.transform.localPosition = new Vector3(0f, 1.2f, 0f);
            var src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.spatialBlend = 1f;
            src.rolloffMode = AudioRolloffMode.Linear;
            src.minDistance = 2f;
            src.maxDistance = 30f;
            return src;
        }

        /// <summary>
        /// Every state uses the animator parameter name Estado and starts with boolValue false.
        /// </summary>
        private static EnemyBehaviourState Estado(string nombre)
        {
            return new EnemyBehaviourState { name = nombre, parameterString = "Estado", boolValue = false };
        }
    }
}
