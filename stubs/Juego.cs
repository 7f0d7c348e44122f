// Sustituto del juego (Lethal Company): solo los tipos y miembros que llama el mod, con el
// comportamiento del juego en su forma más simple.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public enum CauseOfDeath { Bludgeoning }

public class EnemyBehaviourState
{
    public string name;
    public string parameterString;
    public bool boolValue;
}

public class AISearchRoutine
{
    public bool inProgress;
}

public class EnemyType : ScriptableObject
{
    public string enemyName;
    public GameObject enemyPrefab;
    public AnimationCurve probabilityCurve, numberSpawnedFalloff;
    public bool useNumberSpawnedFalloff, isOutsideEnemy, canDie, destroyOnDeath, canBeStunned;
    public int MaxCount;
    public float PowerLevel, stunTimeMultiplier, doorSpeedMultiplier;
}

public class TerminalNode : ScriptableObject
{
    public string creatureName, displayText;
    public bool clearPreviousText;
    public int maxCharactersToType;
}

public class TerminalKeyword : ScriptableObject
{
    public string word;
}

public class ScanNodeProperties : MonoBehaviour
{
    public string headerText, subText;
    public int nodeType, minRange, maxRange, creatureScanID;
    public bool requiresLineOfSight;
}

public class QuickMenuManager : MonoBehaviour
{
    public bool isMenuOpen;
}

public class EnemyAI : NetworkBehaviour
{
    public EnemyType enemyType;
    public NavMeshAgent agent;
    public Animator creatureAnimator;
    public AudioSource creatureSFX, creatureVoice;
    public Transform eye;
    public float AIIntervalTime = 0.2f;
    public int enemyHP = 3;
    public EnemyBehaviourState[] enemyBehaviourStates;
    public int currentBehaviourStateIndex;
    public bool isEnemyDead, isOutside, moveTowardsDestination;
    public PlayerControllerB targetPlayer;
    public AISearchRoutine currentSearch;
    public Vector3 destination;
    private float esperaIA;

    /// Lo que el juego prepara al empezar ya lo deja puesto quien crea el enemigo.
    public virtual void Start() { }

    /// En el dueño, y mientras vive, piensa cada AIIntervalTime segundos.
    public virtual void Update()
    {
        if (isEnemyDead || !IsOwner) return;
        esperaIA -= Time.deltaTime;
        if (esperaIA > 0f) return;
        esperaIA = AIIntervalTime;
        DoAIInterval();
    }

    public virtual void DoAIInterval()
    {
        // Una búsqueda en curso pasa al siguiente nodo al llegar al que iba.
        if (currentSearch != null && currentSearch.inProgress && Vector3.Distance(transform.position, destination) < 1f)
            IrANodo();
        if (moveTowardsDestination) agent.SetDestination(destination);
    }

    public void SetDestinationToPosition(Vector3 position)
    {
        moveTowardsDestination = true;
        destination = position;
    }

    public void StartSearch(Vector3 startOfSearch)
    {
        currentSearch = new AISearchRoutine { inProgress = true };
        IrANodo();
    }

    private void IrANodo()
    {
        var nodos = RoundManager.Instance.insideAINodes;
        if (nodos.Length > 0) SetDestinationToPosition(nodos[Random.Range(0, nodos.Length)].transform.position);
    }

    public void StopSearch(AISearchRoutine routine)
    {
        if (routine != null) routine.inProgress = false;
    }

    public Transform ChooseFarthestNodeFromPosition(Vector3 pos)
    {
        Transform lejos = null;
        foreach (var nodo in RoundManager.Instance.insideAINodes)
            if (lejos == null || Vector3.Distance(pos, nodo.transform.position) > Vector3.Distance(pos, lejos.position))
                lejos = nodo.transform;
        return lejos;
    }

    public PlayerControllerB MeetsStandardPlayerCollisionConditions(Collider other)
    {
        var p = other.GetComponent<PlayerControllerB>();
        if (isEnemyDead || p == null || p != GameNetworkManager.Instance.localPlayerController
            || p.isPlayerDead || !p.isPlayerControlled) return null;
        return p;
    }

    /// <summary>
    /// Here this only sets the index on this instance, whereas in the game it is a Netcode
    /// ClientRpc, sent from the server so that every client switches its copy of the enemy.
    /// </summary>
    public void SwitchToBehaviourClientRpc(int stateIndex) => currentBehaviourStateIndex = stateIndex;

    public void HitEnemyOnLocalClient(int force = 1, Vector3 hitDirection = default, PlayerControllerB playerWhoHit = null,
        bool playHitSFX = false, int hitID = -1) => HitEnemy(force, playerWhoHit, playHitSFX, hitID);

    public virtual void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1) { }

    public void KillEnemyOnOwnerClient(bool overrideDestroy = false) => KillEnemy(overrideDestroy);

    public virtual void KillEnemy(bool destroy = false)
    {
        isEnemyDead = true;
        if (agent != null) agent.isStopped = true;
    }

    public virtual void OnCollideWithPlayer(Collider other) { }
}

/// En el juego, la física avisa de lo que entra en el disparador; aquí lo llama el anfitrión.
public class EnemyAICollisionDetect : MonoBehaviour
{
    public EnemyAI mainScript;

    public void OnTriggerStay(Collider other) => mainScript.OnCollideWithPlayer(other);
}

public class RoundManager : NetworkBehaviour
{
    public static RoundManager Instance;
    public List<EnemyAI> SpawnedEnemies = new List<EnemyAI>();
    public GameObject[] insideAINodes = new GameObject[0];

    private void Awake() => Instance = this;

    /// Copia el prefab del tipo en ese punto, girado yRot grados, y lo apunta entre los enemigos.
    public GameObject SpawnEnemyGameObject(Vector3 spawnPosition, float yRot, int enemyNumber, EnemyType enemyType = null)
    {
        var go = Object.Instantiate(enemyType.enemyPrefab, spawnPosition, Quaternion.Euler(0f, yRot, 0f));
        SpawnedEnemies.Add(go.GetComponent<EnemyAI>());
        return go;
    }
}

public class StartOfRound : NetworkBehaviour
{
    public static StartOfRound Instance;
    public PlayerControllerB[] allPlayerScripts = new PlayerControllerB[0];
    public bool allPlayersDead;
    public int collidersAndRoomMaskAndDefault;

    private void Awake() => Instance = this;
}

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance;
    public PlayerControllerB localPlayerController;

    private void Awake() => Instance = this;
}

public class HUDManager : NetworkBehaviour
{
    public static HUDManager Instance;

    private void Awake() => Instance = this;

    /// <summary>
    /// This only prints the tip to the console, whereas the game shows it in a panel on the
    /// player's HUD.
    /// </summary>
    public void DisplayTip(string headerText, string bodyText, bool isWarning = false, bool useSave = false, string prefsKey = "LC_Tip1") =>
        System.Console.WriteLine($"[Consejo] {headerText}: {bodyText}");
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public int health = 100;
        public bool isPlayerDead, isPlayerControlled, isInsideFactory, isTypingChat, inTerminalMenu;
        public ulong playerClientId;
        public string playerUsername = "Player";
        public EnemyAI inAnimationWithEnemy;
        public Camera gameplayCamera;
        public Light nightVision;
        public QuickMenuManager quickMenuManager;
        /// Empuje recibido, que se va apagando.
        public Vector3 externalForceAutoFade;

        private void Update()
        {
            transform.position += externalForceAutoFade * Time.deltaTime;
            externalForceAutoFade = externalForceAutoFade * Mathf.Max(0f, 1f - 2f * Time.deltaTime);
        }

        // Sin inlining, para que los parches de Harmony se apliquen en cada llamada.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DamagePlayer(int damageNumber, bool hasDamageSFX = true, bool callRPC = true,
            CauseOfDeath causeOfDeath = CauseOfDeath.Bludgeoning, int deathAnimation = 0, bool fallDamage = false, Vector3 force = default)
        {
            health -= damageNumber;
            externalForceAutoFade += force;
            if (health <= 0)
            {
                health = 0;
                KillPlayer(force);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillPlayer(Vector3 bodyVelocity)
        {
            isPlayerDead = true;
            isPlayerControlled = false;
        }
    }
}
