// Sustituto de BepInEx: el plugin base con su registro y su archivo de configuración
// (BepInEx/config/<GUID>.cfg bajo la carpeta actual), y los atributos con los que se declara.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// The version string is dropped here, whereas in BepInEx the attribute parses it and keeps
        /// it in a Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        /// <summary>
        /// The GUID is ignored here, so no dependency is checked, whereas BepInEx keeps it in
        /// DependencyGUID and loads a plugin only when its required dependencies are present.
        /// </summary>
        public BepInDependency(string DependencyGUID) { }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var datos = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(datos.Name);
            // The path here is relative to the current directory, whereas BepInEx puts the file in
            // the config folder under the game's own BepInEx directory.
            Config = new ConfigFile(Path.Combine("BepInEx", "config", datos.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string fuente;
        public ManualLogSource(string sourceName) { fuente = sourceName; }

        /// <summary>
        /// This prints straight to the console, whereas BepInEx hands each entry to its registered
        /// log listeners, such as the console and the log file.
        /// </summary>
        private void Log(string nivel, object data) => Console.WriteLine($"[{nivel,-7}:{fuente,10}] {data}");
        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogDebug(object data) => Log("Debug", data);
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        /// Lo que queda de 'valor' al aplicar la regla; 'porDefecto' para lo que no la cumple.
        public abstract object Clamp(object valor, object porDefecto);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T min, max;
        public AcceptableValueRange(T minValue, T maxValue) { min = minValue; max = maxValue; }

        public override object Clamp(object valor, object porDefecto) =>
            min.CompareTo(valor) > 0 ? min : max.CompareTo(valor) < 0 ? max : valor;
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        private readonly T[] valores;
        public AcceptableValueList(params T[] acceptableValues) { valores = acceptableValues; }

        /// <summary>
        /// Here a value outside the list falls back to the bound default, whereas in BepInEx it
        /// falls back to the first value of the list.
        /// </summary>
        public override object Clamp(object valor, object porDefecto) => valores.Contains((T)valor) ? valor : porDefecto;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile archivo;
        private readonly string seccion, clave;
        private readonly ConfigDescription descripcion;
        private readonly T porDefecto;
        private T valor;

        internal ConfigEntry(ConfigFile archivo, string seccion, string clave, T defaultValue, ConfigDescription descripcion)
        {
            this.archivo = archivo;
            this.seccion = seccion;
            this.clave = clave;
            this.descripcion = descripcion;
            porDefecto = defaultValue;
        }

        /// Al cambiarlo se ajusta a sus valores aceptables y se guarda en el archivo.
        public T Value
        {
            get => valor;
            set
            {
                valor = descripcion.AcceptableValues == null ? value : (T)descripcion.AcceptableValues.Clamp(value, porDefecto);
                archivo.Guardar(seccion, clave, Convert.ToString(valor, CultureInfo.InvariantCulture), descripcion.Description);
            }
        }
    }

    /// Archivo .cfg con secciones [Seccion] y líneas "Clave = valor".
    public class ConfigFile
    {
        private readonly string ruta;
        private readonly List<(string seccion, string clave)> orden = new List<(string, string)>();
        private readonly Dictionary<(string, string), string> valores = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string, string), string> descripciones = new Dictionary<(string, string), string>();

        public ConfigFile(string configPath)
        {
            ruta = configPath;
            if (!File.Exists(ruta)) return;
            string seccion = "";
            foreach (var linea in File.ReadAllLines(ruta).Select(l => l.Trim()))
            {
                if (linea.StartsWith("[") && linea.EndsWith("]")) seccion = linea.Substring(1, linea.Length - 2);
                else if (linea.Length > 0 && !linea.StartsWith("#") && linea.Contains("="))
                {
                    int i = linea.IndexOf('=');
                    Apuntar((seccion, linea.Substring(0, i).Trim()), linea.Substring(i + 1).Trim());
                }
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// Da el valor guardado en el archivo, o el de por defecto, que se escribe si faltaba.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Each call here makes a fresh entry, whereas BepInEx returns the entry already bound
            // under the same section and key.
            var entrada = new ConfigEntry<T>(this, section, key, defaultValue, configDescription);
            entrada.Value = valores.TryGetValue((section, key), out var texto)
                ? (T)Convert.ChangeType(texto, typeof(T), CultureInfo.InvariantCulture)
                : defaultValue;
            return entrada;
        }

        private void Apuntar((string, string) id, string texto)
        {
            if (!valores.ContainsKey(id)) orden.Add(id);
            valores[id] = texto;
        }

        internal void Guardar(string seccion, string clave, string texto, string descripcion)
        {
            Apuntar((seccion, clave), texto);
            descripciones[(seccion, clave)] = descripcion;
            var sb = new StringBuilder();
            foreach (var grupo in orden.GroupBy(id => id.seccion))
            {
                sb.Append('[').Append(grupo.Key).Append("]\n\n");
                foreach (var id in grupo)
                {
                    if (descripciones.TryGetValue(id, out var d)) sb.Append("## ").Append(d).Append('\n');
                    sb.Append(id.clave).Append(" = ").Append(valores[id]).Append("\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ruta)));
            File.WriteAllText(ruta, sb.ToString());
        }
    }
}
