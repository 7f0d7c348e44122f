// Sustituto mínimo del motor Unity (UnityEngine): objetos, jerarquía, componentes y un bucle de
// fotogramas propio (Motor) que el anfitrión llama. Sin ventana, render ni física.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { HideAndDontSave }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        /// Sin escenas que cargar, no hay nada que conservar.
        public static void DontDestroyOnLoad(Object objeto) { }

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            Motor.Despertar(Motor.Copiar(original, parent));

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copia = Motor.Copiar(original, null);
            copia.transform.localPosition = position;
            copia.transform.localRotation = rotation;
            return Motor.Despertar(copia);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// This only calls the constructor, whereas Unity also runs the new object's Awake and
        /// OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componentes = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Motor.objetos.Add(this);
        }

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// This only flips the flag, whereas Unity at once runs OnDisable or OnEnable, and Awake on
        /// a first activation. Here a component that wakes late gets its Awake at the next Motor
        /// frame.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Adjuntar(new T());

        internal Component Adjuntar(Component c)
        {
            c.gameObject = this;
            componentes.Add(c);
            // Como en Unity, Awake corre al añadir el componente si el objeto está activo.
            if (c is MonoBehaviour mb && activeInHierarchy) Motor.Despertar(mb);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in componentes) if (c is T t) return t;
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            var lista = GetComponentsInChildren<T>(false);
            return lista.Length > 0 ? lista[0] : null;
        }

        /// Busca en profundidad; sin includeInactive se salta los objetos desactivados.
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var lista = new List<T>();
            Recorrer(this, includeInactive, lista);
            return lista.ToArray();
        }

        private static void Recorrer<T>(GameObject go, bool inactivos, List<T> lista) where T : class
        {
            if (!inactivos && !go.activeSelf) return;
            foreach (var c in go.componentes) if (c is T t) lista.Add(t);
            foreach (var hijo in go.transform.hijos) Recorrer(hijo.gameObject, inactivos, lista);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() where T : class
        {
            // Here every ancestor is searched whether or not it is active, whereas Unity's
            // overload without includeInactive returns only components on active GameObjects.
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> hijos = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parent?.hijos.Remove(this);
            parent = p;
            p?.hijos.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        /// Hijo directo con ese nombre.
        public Transform Find(string n) => hijos.Find(h => h.gameObject.name == n);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool despierto, iniciado;

        public void StartCoroutine(IEnumerator routine) => Motor.Seguir(this, routine);
    }

    public class WaitForSeconds
    {
        internal readonly float segundos;
        public WaitForSeconds(float seconds) { segundos = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random azar = new System.Random();
        /// <summary>
        /// NextDouble never returns 1, whereas Unity's Random.value can return both 0 and 1.
        /// </summary>
        public static float value => (float)azar.NextDouble();
        public static int Range(int min, int max) => azar.Next(min, max);
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// El bucle de fotogramas del sustituto: lo llama el anfitrión (el ejemplo o las pruebas).
    public static class Motor
    {
        internal static readonly List<GameObject> objetos = new List<GameObject>();
        private static readonly List<(MonoBehaviour dueno, IEnumerator rutina, float hasta)> corrutinas =
            new List<(MonoBehaviour, IEnumerator, float)>();

        /// Avanza tantos segundos de juego como se pidan, en pasos fijos.
        public static void Ejecutar(float segundos, float paso = 0.02f)
        {
            for (float t = 0f; t < segundos - 0.0001f; t += paso) Fotograma(paso);
        }

        /// Deja el mundo vacío, como al abrir el juego de nuevo.
        public static void Reiniciar()
        {
            objetos.Clear();
            corrutinas.Clear();
            Time.time = 0f;
        }

        private static void Fotograma(float paso)
        {
            Time.deltaTime = paso;
            Time.time += paso;
            var activos = new List<MonoBehaviour>();
            foreach (var go in objetos.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.componentes)
                        if (c is MonoBehaviour mb && mb.enabled) activos.Add(mb);
            foreach (var mb in activos)
            {
                Despertar(mb);
                if (!mb.iniciado) { mb.iniciado = true; Llamar(mb, "Start"); }
                Llamar(mb, "Update");
            }
            foreach (var c in corrutinas.ToArray())
                if (Time.time >= c.hasta) { corrutinas.Remove(c); Seguir(c.dueno, c.rutina); }
            foreach (var go in objetos.ToArray())
                if (go.activeInHierarchy) go.GetComponent<AI.NavMeshAgent>()?.Mover(paso);
            foreach (var mb in activos) Llamar(mb, "OnGUI");
            InputSystem.Keyboard.current.FinDeFotograma();
        }

        internal static void Despertar(MonoBehaviour mb)
        {
            if (mb.despierto) return;
            mb.despierto = true;
            Llamar(mb, "Awake");
        }

        internal static GameObject Despertar(GameObject copia)
        {
            if (copia.activeInHierarchy)
                foreach (var mb in copia.GetComponentsInChildren<MonoBehaviour>(false)) Despertar(mb);
            return copia;
        }

        internal static void Seguir(MonoBehaviour dueno, IEnumerator rutina)
        {
            if (!rutina.MoveNext()) return;
            // Any yield other than WaitForSeconds, null included, means no wait here. The routine
            // then resumes at the next pass of Fotograma's coroutine loop, which can be in the
            // same frame, whereas Unity resumes a null yield in the next frame.
            float espera = rutina.Current is WaitForSeconds w ? w.segundos : 0f;
            corrutinas.Add((dueno, rutina, Time.time + espera));
        }

        /// Llama por nombre a Start, Update, OnGUI..., también privados, como hace Unity.
        private static void Llamar(MonoBehaviour mb, string nombre)
        {
            const BindingFlags banderas = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(nombre, banderas, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(mb, null); return; }
            }
        }

        /// Copia la jerarquía entera: cada hijo y cada componente, con sus campos públicos, y las
        /// referencias a objetos de la jerarquía copiada apuntan a su copia.
        internal static GameObject Copiar(GameObject original, Transform padre)
        {
            var mapa = new Dictionary<Object, Object>();
            var copia = CopiarObjeto(original, padre, mapa);
            copia.name = original.name + "(Clone)";
            foreach (var par in mapa)
            {
                if (!(par.Key is Component) || par.Key is Transform) continue;
                // Only public fields are copied, and a List is shared with the original rather
                // than remapped. Unity instead copies the serialized fields, which include private
                // fields marked SerializeField, and it gives the clone its own lists.
                for (var t = par.Key.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var campo in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                        campo.SetValue(par.Value, Remapear(campo.GetValue(par.Key), mapa));
            }
            return copia;
        }

        private static GameObject CopiarObjeto(GameObject original, Transform padre, Dictionary<Object, Object> mapa)
        {
            var go = new GameObject(original.name) { layer = original.layer, hideFlags = original.hideFlags };
            go.SetActive(original.activeSelf);
            go.transform.SetParent(padre, false);
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            mapa[original] = go;
            mapa[original.transform] = go.transform;
            foreach (var c in original.componentes)
                if (!(c is Transform)) mapa[c] = Activator.CreateInstance(c.GetType()) as Component;
            foreach (var c in original.componentes)
                if (!(c is Transform))
                {
                    var nuevo = (Component)mapa[c];
                    nuevo.gameObject = go;
                    go.componentes.Add(nuevo);
                }
            foreach (var hijo in original.transform.hijos.ToArray()) CopiarObjeto(hijo.gameObject, go.transform, mapa);
            return go;
        }

        private static object Remapear(object valor, Dictionary<Object, Object> mapa)
        {
            if (valor is Object o) return mapa.TryGetValue(o, out var copia) ? copia : o;
            if (!(valor is Array lista)) return valor;
            var nueva = (Array)lista.Clone();
            for (int i = 0; i < nueva.Length; i++) nueva.SetValue(Remapear(nueva.GetValue(i), mapa), i);
            return nueva;
        }
    }
}
