// Sustituto de los componentes de Unity que usa el mod (materiales, render, sonido, luces,
// colisionadores, GUI, bundles), de UnityEngine.AI y de UnityEngine.InputSystem. Guardan lo que se
// les pone para que se pueda mirar; no dibujan ni suenan nada.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Values set on these types are only stored, and queries answer from that stored state or from
    /// fixed tables, not from an engine: rays never hit, property lookups reflect only what was
    /// set, and agents walk in straight lines.
    /// </summary>
    public class Shader : Object
    {
        private static readonly Shader hdrpLit = new Shader { name = "HDRP/Lit" };
        /// La tubería del juego es HDRP: solo conoce HDRP/Lit (las pruebas pueden quitarlo).
        public static bool hayHdrp = true;

        /// <summary>
        /// Unity's Shader.Find returns any shader in the build; here only HDRP/Lit is found, and
        /// nothing while hayHdrp is false.
        /// </summary>
        public static Shader Find(string name) => hayHdrp && name == hdrpLit.name ? hdrpLit : null;
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" };
    }

    /// Guarda texturas, colores y números por nombre de propiedad.
    public class Material : Object
    {
        private readonly Dictionary<string, object> propiedades = new Dictionary<string, object>();
        private readonly HashSet<string> palabras = new HashSet<string>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>
        /// Unlike Unity, where this reflects the shader's declared properties, it is true only
        /// after a value was set under that name.
        /// </summary>
        public bool HasProperty(string name) => propiedades.ContainsKey(name);
        public void SetTexture(string name, Texture value) => propiedades[name] = value;
        public Texture GetTexture(string name) => propiedades.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetColor(string name, Color value) => propiedades[name] = value;
        public Color GetColor(string name) => propiedades.TryGetValue(name, out var v) && v is Color c ? c : default;
        public void SetFloat(string name, float value) => propiedades[name] = value;
        public void EnableKeyword(string keyword) => palabras.Add(keyword);

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color => GetColor("_Color");
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colores = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colores[name] = value;
        public Color GetColor(string name) => colores.TryGetValue(name, out var c) ? c : default;
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        private Dictionary<string, Color> bloque = new Dictionary<string, Color>();

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) =>
            properties.colores = new Dictionary<string, Color>(bloque);
        public void SetPropertyBlock(MaterialPropertyBlock properties) =>
            bloque = new Dictionary<string, Color>(properties.colores);
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parametros = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parametros[name] = value;
        public bool GetBool(string name) => parametros.TryGetValue(name, out var v) && v;
        public void SetTrigger(string name) => parametros[name] = true;
    }

    public class AudioClip : Object { }

    public enum AudioRolloffMode { Linear }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true;
        public float spatialBlend, minDistance = 1f, maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        /// El último sonido que ha sonado, para quien quiera comprobarlo.
        public AudioClip ultimoSonido { get; private set; }
        public void PlayOneShot(AudioClip clip) => ultimoSonido = clip;
    }

    public enum LightType { Point }
    public enum LightShadows { None }

    public class Light : Behaviour
    {
        public LightType type;
        public float range = 10f, intensity = 1f;
        public LightShadows shadows;
        public Color color = Color.white;
    }

    public class Camera : Behaviour { }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float height = 2f, radius = 0.5f;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic, useGravity = true;
    }

    public enum QueryTriggerInteraction { Ignore }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// Sin geometría de nivel, ningún rayo choca con nada.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance,
            int layerMask, QueryTriggerInteraction queryTriggerInteraction) => 0;
    }

    public static class LayerMask
    {
        private static readonly string[] capas = { "Default", "Room", "Colliders", "Enemies", "ScanNode" };
        /// <summary>
        /// Layers come from this fixed five-name table, not from project settings.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(capas, layerName);
    }

    /// Nadie evalúa las curvas en el sustituto: solo hace falta que existan.
    public class AnimationCurve
    {
        /// <summary>
        /// The arguments are ignored, unlike Unity, which builds a curve holding the given value.
        /// </summary>
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve();
    }

    /// El bundle real tiene el arte del modelo, que no está en este repositorio: aquí solo se
    /// comprueba que el archivo existe y se da un objeto vacío con el nombre pedido.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle { name = path } : null;
        public T LoadAsset<T>(string name) where T : Object => new GameObject(name) as T;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        public int fontSize = 12;
        public bool richText;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; richText = other.richText; }

        /// Tamaño a partir de las líneas del texto y del tamaño de letra.
        public Vector2 CalcSize(GUIContent content)
        {
            var lineas = content.text.Split('\n');
            int ancho = 0;
            foreach (var l in lineas) ancho = Math.Max(ancho, l.Length);
            return new Vector2(ancho * fontSize * 0.5f, lineas.Length * fontSize * 1.2f);
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    /// "Pantalla" del sustituto: la consola.
    public static class GUI
    {
        private static string ultimo;
        public static GUISkin skin { get; } = new GUISkin();
        public static Color color = Color.white;

        public static void DrawTexture(Rect position, Texture image) { }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            // Unity draws a label on every call; this stub prints only when the text differs from
            // the previous one.
            if (text == ultimo) return;
            ultimo = text;
            Console.WriteLine(text);
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// Todo el mundo es transitable: el punto más cercano es el propio punto.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, radius = 0.5f, height = 2f, stoppingDistance;
        public bool isStopped;
        public Vector3 velocity { get; private set; }
        private Vector3? destino;

        public bool SetDestination(Vector3 target)
        {
            destino = target;
            return true;
        }

        /// Lo llama el bucle del motor: anda hacia el destino, mirando hacia donde va.
        internal void Mover(float paso)
        {
            Vector3 falta = destino.HasValue ? destino.Value - transform.position : Vector3.zero;
            if (isStopped || falta.magnitude <= stoppingDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            // Unlike Unity's agent, which follows a navmesh path using acceleration and
            // angularSpeed, this moves straight at full speed.
            velocity = falta.normalized * speed;
            transform.position += falta.magnitude > speed * paso ? velocity * paso : falta;
            var plano = new Vector3(falta.x, 0f, falta.z);
            if (plano.sqrMagnitude > 0.0001f) transform.rotation = Quaternion.LookRotation(plano);
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class KeyControl
    {
        public bool wasPressedThisFrame { get; internal set; }
    }

    /// Teclado con las teclas F5 a F10. El anfitrión pulsa una para el siguiente fotograma.
    public class Keyboard
    {
        private readonly Dictionary<string, KeyControl> teclas = new Dictionary<string, KeyControl>();
        public static Keyboard current { get; } = new Keyboard();

        private KeyControl Tecla(string nombre) =>
            teclas.TryGetValue(nombre, out var t) ? t : teclas[nombre] = new KeyControl();

        public KeyControl f5Key => Tecla("F5");
        public KeyControl f6Key => Tecla("F6");
        public KeyControl f7Key => Tecla("F7");
        public KeyControl f8Key => Tecla("F8");
        public KeyControl f9Key => Tecla("F9");
        public KeyControl f10Key => Tecla("F10");

        public void Pulsar(string nombre) => Tecla(nombre).wasPressedThisFrame = true;

        internal void FinDeFotograma()
        {
            foreach (var t in teclas.Values) t.wasPressedThisFrame = false;
        }
    }
}
