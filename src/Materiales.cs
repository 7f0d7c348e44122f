/*
 * Rebuilds the bundled model's materials on the HDRP/Lit shader. A textured material keeps its
 * main texture and normal map, and an untextured one gets a flat colour, metalness and smoothness
 * looked up by its name in a table. Converted materials are cached by name in a static dictionary,
 * so every model passed to Convertir shares the same instances, and editing one in place changes
 * all of them. If the shader cannot be found, the original materials are left as they are and a
 * warning is logged once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BarbaroLC
{
    /// Cambia los materiales del modelo del bundle por materiales HDRP/Lit: los que tienen
    /// textura la conservan y el resto usa colores planos sacados de una tabla.
    public static class Materiales
    {
        /// <summary>
        /// The shader is looked up once and reused for every later conversion.
        /// </summary>
        private static Shader lit;
        private static bool avisado;

        public static void Convertir(GameObject raiz)
        {
            if (lit == null) lit = Shader.Find("HDRP/Lit");
            if (lit == null)
            {
                if (!avisado)
                    Plugin.Log.LogWarning("No encuentro el shader HDRP/Lit; el bárbaro usará los materiales del bundle.");
                avisado = true;
                return;
            }
            // The true argument includes renderers on inactive children, so hidden parts are
            // converted too.
            foreach (var rend in raiz.GetComponentsInChildren<Renderer>(true))
            {
                // Works on the array returned by the getter and then assigns it back. Unity
                // applies a change to sharedMaterials only through that assignment.
                var mats = rend.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                    // Los materiales con textura la conservan; el resto toma el color de la tabla.
                    mats[i] = mats[i] == null ? null :
                        (mats[i].mainTexture != null ? ObtenerConTextura(mats[i]) : Obtener(mats[i].name));
                rend.sharedMaterials = mats;
            }
        }

        private static Material ObtenerConTextura(Material original)
        {
            // The " (Instance)" suffix is dropped so that a runtime copy and its source share one
            // key. The "tex:" prefix keeps textured entries apart from colour entries with the
            // same name.
            string clave = original.name.Replace(" (Instance)", "").Trim();
            // The ya != null test also rejects a cached material that Unity has destroyed, and
            // that material is then rebuilt.
            if (cache.TryGetValue("tex:" + clave, out var ya) && ya != null) return ya;
            var m = new Material(lit) { name = "Barbaro_" + clave };
            m.SetTexture("_BaseColorMap", original.mainTexture);
            m.SetColor("_BaseColor", Color.white);
            m.SetFloat("_Metallic", 0f);
            m.SetFloat("_Smoothness", 0.3f);
            // The bundle's _BumpMap is moved to HDRP's _NormalMap, and the keyword has to be
            // enabled for the shader to use it.
            if (original.HasProperty("_BumpMap") && original.GetTexture("_BumpMap") != null)
            {
                m.SetTexture("_NormalMap", original.GetTexture("_BumpMap"));
                m.EnableKeyword("_NORMALMAP");
            }
            Validar(m);
            cache["tex:" + clave] = m;
            return m;
        }

        /// <summary>
        /// Returns true only for a renderer whose first material has a non-null _BaseColorMap,
        /// which materials from ObtenerConTextura do.
        /// </summary>
        public static bool TieneTextura(Renderer r) =>
            r != null && r.sharedMaterial != null &&
            r.sharedMaterial.HasProperty("_BaseColorMap") &&
            r.sharedMaterial.GetTexture("_BaseColorMap") != null;

        private static readonly Dictionary<string, Datos> TABLA = new Dictionary<string, Datos>
        {
            {"Cara", new Datos(0.56f, 0.47f, 0.40f, 0f, 0.15f)},
            {"Piel", new Datos(0.56f, 0.47f, 0.40f, 0f, 0.15f)},
            {"Pelo", new Datos(0.46f, 0.38f, 0.20f, 0f, 0.1f)},
            {"Cuero", new Datos(0.17f, 0.12f, 0.08f, 0f, 0.15f)},
            {"Botas", new Datos(0.10f, 0.075f, 0.055f, 0f, 0.15f)},
            {"Metal", new Datos(0.42f, 0.40f, 0.37f, 0.6f, 0.35f)},
            {"Oro", new Datos(0.38f, 0.29f, 0.13f, 0.6f, 0.3f)},
            {"OjoBlanco", new Datos(0.78f, 0.75f, 0.62f, 0f, 0.6f)},
            {"Iris", new Datos(0.52f, 0.56f, 0.53f, 0f, 0.6f)},
            {"Pupila", new Datos(0.01f, 0.01f, 0.01f, 0f, 0.7f)},
            {"Boca", new Datos(0.09f, 0.015f, 0.015f, 0f, 0.3f)},
            {"Dientes", new Datos(0.7f, 0.62f, 0.42f, 0f, 0.3f)},
        };
        private static readonly Dictionary<string, Material> cache = new Dictionary<string, Material>();

        private static Material Obtener(string nombreOriginal)
        {
            string clave = nombreOriginal.Replace(" (Instance)", "").Trim();
            if (cache.TryGetValue(clave, out var ya) && ya != null) return ya;
            // Unknown names fall back to a light grey of 0.8 with the struct defaults, metallic 0
            // and smoothness 0.4. For example, "Metal (Instance)" becomes the key Metal and gets
            // metallic 0.6 and smoothness 0.35.
            if (!TABLA.TryGetValue(clave, out var d)) d = new Datos(0.8f, 0.8f, 0.8f);
            var m = new Material(lit) { name = "Barbaro_" + clave };
            m.SetColor("_BaseColor", d.color);
            m.SetFloat("_Metallic", d.metal);
            m.SetFloat("_Smoothness", d.suavidad);
            Validar(m);
            cache[clave] = m;
            return m;
        }

        /// HDMaterial.ValidateMaterial asegura el estado correcto (palabras clave y
        /// el resto) sobre un shader HDRP y hace que el modelo se renderice bien.
        private static void Validar(Material m)
        {
            // Finds HDMaterial by reflection. If the type or the method is missing, nothing
            // happens, and any exception is only logged at debug level so the conversion carries
            // on.
            try
            {
                var tipo = System.Type.GetType("UnityEngine.Rendering.HighDefinition.HDMaterial, Unity.RenderPipelines.HighDefinition.Runtime");
                tipo?.GetMethod("ValidateMaterial", new[] { typeof(Material) })?.Invoke(null, new object[] { m });
            }
            catch (System.Exception e) { Plugin.Log.LogDebug($"ValidateMaterial: {e.Message}"); }
        }

        private struct Datos
        {
            public Color color;
            public float metal;
            public float suavidad;
            public Datos(float r, float g, float b, float m = 0f, float s = 0.4f)
            { color = new Color(r, g, b); metal = m; suavidad = s; }
        }
    }
}
