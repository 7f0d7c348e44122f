/*
 * An enemy AI for an axe-wielding barbarian. On spawn, the server picks one of two modes and
 * stores it in a network variable. In aggressive mode the enemy loops through search, chase, swing
 * and retreat, then searches again. In friendly mode it follows the nearest valid player and
 * strikes killable enemies near them. Update runs on each instance for visuals: face, colliders,
 * scan text, animator and turning during a swing. DoAIInterval dispatches on
 * currentBehaviourStateIndex. A landed axe swing is checked in a coroutine and the damage is
 * applied through a ClientRpc on the struck player's own client.
 */
using System.Collections;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

namespace BarbaroLC;

/// <summary>
/// Bárbaro con hacha. Al aparecer es agresivo, y entonces persigue, da hachazos y luego se retira.
/// Si no, es amigable: sigue a un jugador y le defiende de otros enemigos.
/// Una variable de red decide el modo.
/// </summary>
public class BarbaroAI : EnemyAI
{
    /// <summary>
    /// Indices here line up with coloresOriginales, which GuardarColoresCara fills from the same
    /// array.
    /// </summary>
    [Header("Cara (se pone roja si está enfadado)")]
    [Tooltip("Renderers de la cara/cabeza del bárbaro.")]
    public Renderer[] rendersCara;

    [Tooltip("Si no hay materiales, se tiñe la cara con este color.")]
    public Color colorEnfadado = new Color(0.68f, 0.36f, 0.30f);

    [Tooltip("Tinte para caras con textura (multiplica la textura).")]
    public Color colorEnfadadoTextura = new Color(1f, 0.68f, 0.62f);

    [Tooltip("Opcional: material de la cara normal. Si los dos están puestos, se intercambian.")]
    public Material materialCaraNormal;

    [Tooltip("Opcional: material de la cara roja.")]
    public Material materialCaraEnfadada;

    [Tooltip("Piezas que solo se ven en modo agresivo (cara gritando, dientes afilados, cejas en V).")]
    public GameObject[] soloAgresivo;

    [Tooltip("Piezas que solo se ven en modo amigable (cara sonriente, dientes alineados).")]
    public GameObject[] soloAmigable;

    [Header("Sonidos (opcionales)")]
    public AudioClip[] gritos;
    public AudioClip sonidoEspadazo;

    /// <summary>
    /// Defaults to aggressive and is written only by server code, in Start and HitEnemy; every
    /// instance's Update reads it to swap the face and the solid collider.
    /// </summary>
    private readonly NetworkVariable<bool> amigable = new NetworkVariable<bool>(false);

    public bool EsAmigable => amigable.Value;
    /// <summary>
    /// The cast relies on the Estado declaration order matching the integers sent through
    /// SwitchToBehaviourClientRpc.
    /// </summary>
    public string EstadoTexto => ((Estado)currentBehaviourStateIndex).ToString();

    private const string PARAM_RUNNING = "Corriendo";
    private const string PARAM_DEAD = "Muerto";
    private const string PARAM_ATTACK = "Atacar";

    // Vida y estado del ataque.
    private int vidaMax;
    /// <summary>
    /// Starting at -1 makes the first Update with the scanner enabled write the health text, unless
    /// enemyHP is itself -1.
    /// </summary>
    private int vidaMostrada = -1;
    private bool muertoMostrado;
    /// <summary>
    /// While Time.time is below this, the chase holds still and Update turns toward the target;
    /// setting it to 0 ends the window at once.
    /// </summary>
    private float atacandoHasta;
    /// <summary>
    /// Set only by CambiarEstado; the chase and retreat time limits are measured from it, so states
    /// entered through a direct SwitchToBehaviourClientRpc call do not reset it.
    /// </summary>
    private float inicioEstado;
    /// <summary>
    /// Counts swings that connected; it resets only when CambiarEstado enters Perseguir.
    /// </summary>
    private int golpesDados;
    private const float DistanciaHachazo = 2.5f;
    private const float AlcanceHachazo = 2.8f;
    private const float RetrasoHachazo = 0.42f;
    /// <summary>
    /// DuracionHachazo also serves as the 0.9 m radius inside which DanioAlBajar lands the blow
    /// regardless of facing.
    /// </summary>
    private const float DuracionHachazo = 0.9f;

    /// <summary>
    /// Null until the first Update, so the comparison there is true on the first frame and the face
    /// is always applied once.
    /// </summary>
    private bool? caraAplicada;
    private Color[] coloresOriginales;
    private MaterialPropertyBlock bloque;
    /// <summary>
    /// Shared by the defender's strikes and the player-collision throttle; Update counts it down
    /// and it may go slightly negative.
    /// </summary>
    private float esperaGolpe;
    private float esperaHachazo;
    private PlayerControllerB duenio;
    private EnemyAI presa;

    [Header("Vida")]
    public ScanNodeProperties nodoEscaner;

    [Tooltip("Cuerpo sólido (solo está activo cuando es agresivo, para que el amigable no te encierre).")]
    public Collider colisionSolida;

    [Tooltip("Caja de golpes (pala, espadazos). Se apaga al morir.")]
    public Collider colisionGolpes;

    const float AlcanceVista = 30f;
    const float AnguloVista = 160f;
    const float SentidoCercano = 7f;
    /// <summary>
    /// Static, so all barbarians share one 16-slot buffer; hits beyond the sixteenth are not seen
    /// by VistaLibre.
    /// </summary>
    private static readonly RaycastHit[] impactos = new RaycastHit[16];

    public override void Start()
    {
        base.Start();
        enemyHP = Plugin.Cfg.Vida.Value;
        // Clamped to at least 1 so the "Vida: x/y" text never shows a zero maximum.
        vidaMax = Mathf.Max(1, enemyHP);
        // Runs before GuardarColoresCara, so the colors captured are those of the materials after
        // this call.
        Materiales.Convertir(gameObject);
        GuardarColoresCara();
        // Only the server chooses the mode; other instances receive it through the network
        // variable.
        if (IsServer)
        {
            amigable.Value = DecidirModo();
            Plugin.Log.LogInfo("Ha aparecido un bárbaro " + (amigable.Value ? "AMIGABLE" : "AGRESIVO") + ".");
            SwitchToBehaviourClientRpc(amigable.Value ? (int)Estado.Seguir : (int)Estado.Buscar);
            if (!amigable.Value) GritarClientRpc();
        }
    }

    /// <summary>
    /// Precedence is: a one-shot debug override, which is cleared on use, then the ForzarModo
    /// string, then a random roll. For example, with ProbAmigable 0.3, a roll of 0.25 gives
    /// friendly and a roll of 0.4 gives aggressive.
    /// </summary>
    private static bool DecidirModo()
    {
        if (Depuracion.ModoSiguiente.HasValue)
        {
            var m = Depuracion.ModoSiguiente.Value;
            Depuracion.ModoSiguiente = null;
            return m;
        }
        switch (Plugin.Cfg.ForzarModo.Value)
        {
            case "Amigable": return true;
            case "Agresivo": return false;
            default: return Random.value < Plugin.Cfg.ProbAmigable.Value;
        }
    }

    public override void Update()
    {
        base.Update();
        if (esperaGolpe > 0f) esperaGolpe -= Time.deltaTime;
        if (esperaHachazo > 0f) esperaHachazo -= Time.deltaTime;
        // caraAplicada holds the amigable value last applied, so AplicarCara runs only when the
        // mode changes.
        if (caraAplicada != amigable.Value) AplicarCara(!amigable.Value);
        if (colisionSolida != null)
        {
            // The solid body is active only for a living aggressive barbarian.
            bool solidaQueria = !amigable.Value && !isEnemyDead;
            if (colisionSolida.enabled != solidaQueria) colisionSolida.enabled = solidaQueria;
        }
        // Toggles the hit box only when its state disagrees with death; a live enemy gets an
        // enabled box and a dead one a disabled box.
        if (colisionGolpes != null && colisionGolpes.enabled == isEnemyDead)
            colisionGolpes.enabled = !isEnemyDead;

        // Vida al escanear.
        if (nodoEscaner != null && Plugin.Cfg.MostrarVida.Value
            && (vidaMostrada != enemyHP || muertoMostrado != isEnemyDead))
        {
            vidaMostrada = enemyHP;
            muertoMostrado = isEnemyDead;
            nodoEscaner.subText = isEnemyDead ? "Muerto" : $"Vida: {Mathf.Max(0, enemyHP)}/{vidaMax}";
        }
        // A squared speed of 0.25 means the running animation starts above 0.5 m/s.
        if (creatureAnimator != null && agent != null)
            creatureAnimator.SetBool(PARAM_RUNNING, !isEnemyDead && agent.velocity.sqrMagnitude > 0.25f);

        // Only the owner turns the body, and only inside the swing window; at 60 fps, 540°/s gives
        // 9° per frame.
        if (!IsOwner || isEnemyDead || Time.time >= atacandoHasta || targetPlayer == null) return;
        Vector3 dir = targetPlayer.transform.position - transform.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 0.01f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir),
                540f * Time.deltaTime);
    }

    /// <summary>
    /// Use this instead of the bare RPC whenever the state timer or the hit count must restart.
    /// </summary>
    private void CambiarEstado(Estado e)
    {
        inicioEstado = Time.time;
        if (e == Estado.Perseguir) golpesDados = 0;
        SwitchToBehaviourClientRpc((int)e);
    }

    // ------------------------------------------------------------------ IA

    public override void DoAIInterval()
    {
        base.DoAIInterval();
        if (isEnemyDead || StartOfRound.Instance.allPlayersDead) return;
        switch ((Estado)currentBehaviourStateIndex)
        {
            case Estado.Buscar: IABuscar(); break;
            case Estado.Perseguir: IAPerseguir(); break;
            case Estado.Seguir: IASeguir(); break;
            case Estado.Defender: IADefender(); break;
            case Estado.Retirarse: IARetirarse(); break;
        }
    }

    private void IABuscar()
    {
        // Searching moves at 60% of chase speed, so a configured speed of 10 gives 6.
        agent.speed = Plugin.Cfg.VelocidadAgresivo.Value * 0.6f;
        agent.isStopped = false;
        var p = VerJugador();
        if (p != null)
        {
            targetPlayer = p;
            // The roaming search is stopped before the chase so the two do not compete for the
            // agent's destination.
            StopSearch(currentSearch);
            CambiarEstado(Estado.Perseguir);
            GritarClientRpc();
        }
        else if (currentSearch == null || !currentSearch.inProgress)
        {
            StartSearch(transform.position);
        }
    }

    private void IAPerseguir()
    {
        agent.speed = Plugin.Cfg.VelocidadAgresivo.Value;
        // The target is re-picked when it dies, loses control or moves beyond 30 m; if no player
        // is visible, the enemy drops back to Buscar.
        if (targetPlayer == null || targetPlayer.isPlayerDead || !targetPlayer.isPlayerControlled
            || Vector3.Distance(transform.position, targetPlayer.transform.position) > AlcanceVista)
        {
            targetPlayer = VerJugador();
            if (targetPlayer == null) { CambiarEstado(Estado.Buscar); return; }
        }
        if (Time.time < atacandoHasta) { agent.isStopped = true; return; } // quieto mientras sube el hacha
        agent.isStopped = false;
        // The enemy retreats after the configured number of connected hits or once the chase has
        // lasted longer than TiempoMaxPersecucion since entering Perseguir.
        if (golpesDados >= Plugin.Cfg.GolpesAntesDeIrse.Value
            || Time.time - inicioEstado > Plugin.Cfg.TiempoMaxPersecucion.Value)
        {
            EmpezarRetirada();
            return;
        }
        SetDestinationToPosition(targetPlayer.transform.position);
        // Hachazo applies its own cooldown and state checks, so calling it on every interval
        // within 2.5 m is harmless.
        if (Vector3.Distance(transform.position, targetPlayer.transform.position) < DistanciaHachazo)
            Hachazo(targetPlayer);
    }

    /// <summary>Levanta el hacha y suelta el golpe ~0.4 s después.</summary>
    private void Hachazo(PlayerControllerB objetivo)
    {
        // Swings only happen while chasing, and never in friendly mode, when dead, or during
        // cooldown.
        if (esperaHachazo > 0f || isEnemyDead || amigable.Value || objetivo == null) return;
        if (currentBehaviourStateIndex != (int)Estado.Perseguir) return;
        // The cooldown is at least the swing duration, so an EsperaEntreGolpes of 0.5 still gives
        // 0.9 s and windows cannot overlap.
        esperaHachazo = Mathf.Max(Plugin.Cfg.EsperaEntreGolpes.Value, DuracionHachazo);
        atacandoHasta = Time.time + DuracionHachazo;
        targetPlayer = objetivo;
        agent.isStopped = true;
        EspadazoClientRpc();
        StartCoroutine(DanioAlBajar(objetivo));
    }

    /// <summary>Corrutina del tajo. El tajo es un volumen, no un rayo a la cara: conecta si el
    /// objetivo sigue cerca y delante. El daño se aplica en el cliente del jugador golpeado.</summary>
    private IEnumerator DanioAlBajar(PlayerControllerB objetivo)
    {
        // After the wind-up, the target is rechecked because it may have died or moved in the
        // meantime.
        yield return new WaitForSeconds(RetrasoHachazo);
        if (isEnemyDead || objetivo == null || objetivo.isPlayerDead || !objetivo.isPlayerControlled) yield break;
        Vector3 toTarget = objetivo.transform.position - transform.position;
        toTarget.y = 0f;
        // The blow lands within 2.8 m horizontally if the target is closer than 0.9 m or lies in
        // front, where a dot product above 0.3 means about 72.5° from forward. For example, at 2 m
        // and 60° the dot is 0.5, so the blow lands.
        if (toTarget.magnitude < AlcanceHachazo
            && (toTarget.magnitude < DuracionHachazo
                || Vector3.Dot(transform.forward, toTarget.normalized) > 0.3f))
        {
            golpesDados++;
            // Only the struck player's client applies the damage, in HachazoDaClientRpc.
            HachazoDaClientRpc((int)objetivo.playerClientId);
        }
    }

    private void EmpezarRetirada()
    {
        // Clears any swing window so IAPerseguir's freeze and Update's turning stop.
        atacandoHasta = 0f;
        agent.isStopped = false;
        // The enemy flees to the node farthest from the target, or from itself if the target is
        // gone.
        Vector3 pos = targetPlayer != null ? targetPlayer.transform.position : transform.position;
        Transform lejos = ChooseFarthestNodeFromPosition(pos);
        if (lejos != null) SetDestinationToPosition(lejos.position);
        targetPlayer = null;
        CambiarEstado(Estado.Retirarse);
    }

    private void IARetirarse()
    {
        agent.speed = Plugin.Cfg.VelocidadAgresivo.Value * 0.7f;
        agent.isStopped = false;
        // Once TiempoRetirada has passed since the retreat began, the enemy searches again.
        if (Time.time - inicioEstado > Plugin.Cfg.TiempoRetirada.Value)
            CambiarEstado(Estado.Buscar);
    }

    // ---------------------------------------------------------------- amigable

    private void IASeguir()
    {
        agent.speed = Plugin.Cfg.VelocidadAmigable.Value;
        // ¿Hay alguien a quien defender?
        presa = BuscarPresa();
        // Defending takes priority over following; Defender is entered with a bare RPC, so
        // inicioEstado is left unchanged.
        if (presa != null)
        {
            StopSearch(currentSearch);
            SwitchToBehaviourClientRpc((int)Estado.Defender);
            GritarClientRpc();
            return;
        }
        // A new owner is picked only when the current one is dead, uncontrolled or on the other
        // side of the facility door.
        if (!DuenioValido(duenio)) duenio = JugadorMasCercano();
        if (duenio == null)
        {
            if (currentSearch == null || !currentSearch.inProgress) StartSearch(transform.position);
            return;
        }
        StopSearch(currentSearch);
        float d = Vector3.Distance(transform.position, duenio.transform.position);
        // Beyond DistanciaSeguir the enemy walks to the owner; closer than 1.6 m it steps aside;
        // in between it stops by targeting its own position.
        if (d > Plugin.Cfg.DistanciaSeguir.Value) SetDestinationToPosition(duenio.transform.position);
        else if (d < 1.6f)
        {
            // pegado al dueño: me aparto un poco para no taparle
            Vector3 fuera = transform.position - duenio.transform.position;
            fuera.y = 0f;
            // When standing exactly on the owner, it steps backwards instead.
            if (fuera.sqrMagnitude < 0.01f) fuera = -transform.forward;
            // The target point 2 m away is sampled within a 2 m radius; if no navmesh is found,
            // the enemy stays put.
            if (NavMesh.SamplePosition(transform.position + fuera.normalized * 2f, out NavMeshHit h, 2f, NavMesh.AllAreas))
                SetDestinationToPosition(h.position);
        }
        else SetDestinationToPosition(transform.position);
    }

    private void IADefender()
    {
        agent.speed = Plugin.Cfg.VelocidadAmigable.Value;
        // When the prey dies, leaves or moves past the keep radius, the enemy goes back to
        // following.
        if (!PresaValida(presa))
        {
            presa = null;
            SwitchToBehaviourClientRpc((int)Estado.Seguir);
            return;
        }
        Vector3 d = presa.transform.position - transform.position;
        SetDestinationToPosition(presa.transform.position);
        // The strike damages the prey locally on this instance, then plays the swing animation and
        // sound on all clients.
        if (d.magnitude < DistanciaHachazo && esperaGolpe <= 0f)
        {
            esperaGolpe = Plugin.Cfg.EsperaEntreGolpes.Value;
            presa.HitEnemyOnLocalClient(Plugin.Cfg.DanioAEnemigos.Value, d.normalized);
            EspadazoClientRpc();
        }
    }

    // ------------------------------------------------------------ percepción

    private bool EnMiZona(PlayerControllerB p) => p.isInsideFactory == !isOutside;

    private bool DuenioValido(PlayerControllerB p)
        => p != null && p.isPlayerControlled && !p.isPlayerDead && EnMiZona(p);

    /// <summary>
    /// Returns the closest valid player not held in an enemy animation who is within 30 m and has a
    /// clear ray from the eyes to the head.
    /// </summary>
    private PlayerControllerB VerJugador()
    {
        PlayerControllerB mejor = null;
        float mejorDist = float.MaxValue;
        Vector3 ojos = eye != null ? eye.position : transform.position + Vector3.up * 1.4f;
        foreach (var p in StartOfRound.Instance.allPlayerScripts)
        {
            if (!DuenioValido(p) || p.inAnimationWithEnemy != null) continue;
            Vector3 cabeza = p.gameplayCamera != null
                ? p.gameplayCamera.transform.position : p.transform.position + Vector3.up * 1.5f;
            Vector3 a = cabeza - ojos;
            float dist = a.magnitude;
            // Candidates no closer than the current best are skipped before the raycast.
            if (dist > AlcanceVista || dist >= mejorDist) continue;
            Vector3 plano = a; plano.y = 0f;
            // The 160° cone applies only beyond 7 m. A player 10 m away at 85° off forward is
            // ignored, while the same angle at 5 m passes.
            if (dist > SentidoCercano && Vector3.Angle(transform.forward, plano) > AnguloVista * 0.5f) continue;
            if (VistaLibre(ojos, cabeza)) { mejor = p; mejorDist = dist; }
        }
        return mejor;
    }

    // El rayo ignora triggers y a los propios bárbaros.
    private static bool VistaLibre(Vector3 desde, Vector3 hasta)
    {
        // Any hit collider that does not belong to a barbarian blocks the line; triggers are
        // ignored by the query.
        Vector3 dir = hasta - desde;
        int n = Physics.RaycastNonAlloc(desde, dir.normalized, impactos, dir.magnitude,
            StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore);
        for (int i = 0; i < n; i++)
            if (impactos[i].collider.GetComponentInParent<BarbaroAI>() == null) return false;
        return true;
    }

    private PlayerControllerB JugadorMasCercano()
    {
        PlayerControllerB mejor = null;
        float mejorDist = float.MaxValue;
        foreach (var p in StartOfRound.Instance.allPlayerScripts)
        {
            if (!DuenioValido(p)) continue;
            float d = Vector3.Distance(transform.position, p.transform.position);
            if (d < mejorDist) { mejorDist = d; mejor = p; }
        }
        return mejor;
    }

    /// <summary>
    /// Prey must be a living, killable non-barbarian on the same side and within 1.5 ×
    /// RadioDefensa. BuscarPresa only picks prey inside RadioDefensa, so with a radius of 10 a
    /// target found under 10 m is kept until it passes 15 m.
    /// </summary>
    private bool PresaValida(EnemyAI e)
        => e != null && e != this && !e.isEnemyDead && e.enemyType != null && e.enemyType.canDie
           && !(e is BarbaroAI) && e.isOutside == isOutside
           && Vector3.Distance(transform.position, e.transform.position) < Plugin.Cfg.RadioDefensa.Value * 1.5f;

    private EnemyAI BuscarPresa()
    {
        EnemyAI mejor = null;
        float mejorDist = Plugin.Cfg.RadioDefensa.Value;
        foreach (var e in RoundManager.Instance.SpawnedEnemies)
        {
            if (!PresaValida(e)) continue;
            float d = Vector3.Distance(transform.position, e.transform.position);
            if (d < mejorDist) { mejorDist = d; mejor = e; }
        }
        return mejor;
    }

    /// <summary>Chocarse con el agresivo mientras persigue provoca un hachazo.</summary>
    public override void OnCollideWithPlayer(Collider other)
    {
        base.OnCollideWithPlayer(other);
        // Only a living aggressive barbarian that is chasing reacts; the 0.3 s throttle is local
        // to this client.
        if (amigable.Value || isEnemyDead || esperaGolpe > 0f) return;
        if (currentBehaviourStateIndex != (int)Estado.Perseguir) return;
        var player = MeetsStandardPlayerCollisionConditions(other);
        if (player == null) return;
        esperaGolpe = 0.3f;
        // Any client may call this; the server then runs Hachazo with its own checks.
        HachazoServerRpc((int)player.playerClientId);
    }

    /// <summary>Recibe pala u otro golpe - el amigable se enfada (si así está configurado), el agresivo va a por quien le ha pegado.</summary>
    public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
    {
        base.HitEnemy(force, playerWhoHit, playHitSFX, hitID);
        if (isEnemyDead) return;
        // Health is subtracted after the base call; only the owner performs the kill.
        enemyHP -= force;
        if (enemyHP <= 0)
        {
            if (IsOwner) KillEnemyOnOwnerClient();
            return;
        }
        // Server only: when configured to, a hit from a player turns a friendly barbarian
        // aggressive against the attacker, and CambiarEstado resets the hit count.
        if (IsServer && playerWhoHit != null && amigable.Value && Plugin.Cfg.SeEnfadaSiLePegas.Value)
        {
            amigable.Value = false;
            presa = null;
            targetPlayer = playerWhoHit;
            StopSearch(currentSearch);
            CambiarEstado(Estado.Perseguir);
            GritarClientRpc();
        }
        else if (IsServer && playerWhoHit != null && !amigable.Value && currentBehaviourStateIndex != (int)Estado.Perseguir)
        {
            targetPlayer = playerWhoHit;
            StopSearch(currentSearch);
            CambiarEstado(Estado.Perseguir);
            GritarClientRpc();
        }
    }

    public override void KillEnemy(bool destroy = false)
    {
        base.KillEnemy(destroy);
        if (creatureAnimator != null) creatureAnimator.SetBool(PARAM_DEAD, true);
    }

    // ---------------------------------------------------------------- RPCs

    [ServerRpc(RequireOwnership = false)]
    private void HachazoServerRpc(int jugadorId)
    {
        var jugadores = StartOfRound.Instance.allPlayerScripts;
        // Ids outside the player array are ignored.
        if (jugadorId < 0 || jugadorId >= jugadores.Length) return;
        Hachazo(jugadores[jugadorId]);
    }

    /// <summary>Aplica el daño del hachazo en el cliente del jugador golpeado.</summary>
    [ClientRpc]
    private void HachazoDaClientRpc(int jugadorId)
    {
        var local = GameNetworkManager.Instance.localPlayerController;
        // Runs on every client but acts only on the struck player's own client, pushing them 5
        // units away from the barbarian.
        if (local == null || (int)local.playerClientId != jugadorId || local.isPlayerDead) return;
        Vector3 empuje = (local.transform.position - transform.position).normalized * 5f;
        local.DamagePlayer(Plugin.Cfg.DanioAJugador.Value, true, true, CauseOfDeath.Bludgeoning,
            deathAnimation: 0, fallDamage: false, force: empuje);
    }

    [ClientRpc]
    private void EspadazoClientRpc()
    {
        if (creatureAnimator != null) creatureAnimator.SetTrigger(PARAM_ATTACK);
        if (sonidoEspadazo != null && creatureSFX != null) creatureSFX.PlayOneShot(sonidoEspadazo);
    }

    [ClientRpc]
    private void GritarClientRpc()
    {
        if (gritos == null || gritos.Length == 0 || creatureVoice == null) return;
        // Random.Range with int bounds excludes the upper bound, so every index is valid.
        creatureVoice.PlayOneShot(gritos[Random.Range(0, gritos.Length)]);
    }

    // ---------------------------------------------------------------- cara

    private void GuardarColoresCara()
    {
        // For each face renderer, records the material's _BaseColor, else _Color, else white, so
        // the calm face can be restored.
        if (rendersCara == null) return;
        bloque = new MaterialPropertyBlock();
        coloresOriginales = new Color[rendersCara.Length];
        for (int i = 0; i < rendersCara.Length; i++)
        {
            var mat = rendersCara[i] != null ? rendersCara[i].sharedMaterial : null;
            coloresOriginales[i] = mat == null ? Color.white
                : mat.HasProperty("_BaseColor") ? mat.GetColor("_BaseColor")
                : mat.HasProperty("_Color") ? mat.color : Color.white;
        }
    }

    private void AplicarCara(bool enfadado)
    {
        // Stores the amigable value that the shown face now matches.
        caraAplicada = !enfadado;
        if (soloAgresivo != null)
            foreach (var g in soloAgresivo) if (g != null) g.SetActive(enfadado);
        if (soloAmigable != null)
            foreach (var g in soloAmigable) if (g != null) g.SetActive(!enfadado);
        if (rendersCara == null) return;
        // When both materials are assigned, they are swapped. Otherwise the face is tinted through
        // a property block, with both common color names set.
        bool soloIntercambio = materialCaraNormal != null && materialCaraEnfadada != null;
        for (int i = 0; i < rendersCara.Length; i++)
        {
            var r = rendersCara[i];
            if (r == null) continue;
            if (soloIntercambio) { r.sharedMaterial = enfadado ? materialCaraEnfadada : materialCaraNormal; continue; }
            Color tinte = Materiales.TieneTextura(r) ? colorEnfadadoTextura : colorEnfadado;
            // A calm face gets back the color captured at start.
            Color destino = enfadado ? tinte : coloresOriginales[i];
            r.GetPropertyBlock(bloque);
            bloque.SetColor("_BaseColor", destino);
            bloque.SetColor("_Color", destino);
            r.SetPropertyBlock(bloque);
        }
    }

    /// <summary>
    /// The declaration order defines the integers sent over the network and read back in
    /// EstadoTexto.
    /// </summary>
    private enum Estado
    {
        Buscar,
        Perseguir,
        Seguir,
        Defender,
        Retirarse
    }
}
