// Stand-ins for the hosts that the plugin runs in (Unity, BepInEx, MonoMod and the game), with
// only what the plugin calls. They are not those programs; each does its part plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;

namespace UnityEngine
{
    public class Object { public string name; }
    public class Component : Object { public GameObject gameObject; }
    public class MonoBehaviour : Component { }
    public class Renderer : Component { }
    public class Transform : Component { }
    public class Material : Object { public Shader shader; }
    /// <summary>
    /// Any name gives a new shader of that name in this stub, whereas Unity's Shader.Find returns
    /// null for a shader it cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Sprite : Object { }
    public class Mesh : Object { }
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => RunMessage(new T(), "Awake");
        internal static T RunMessage<T>(T target, string message)
        {
            typeof(T).GetMethod(message, BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(target, null);
            return target;
        }
    }
    public class GameObject : Object
    {
        readonly List<Component> components = new();
        public Transform transform;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }
        // Unity runs Start before the next frame; here it runs at once.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return ScriptableObject.RunMessage(component, "Start");
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Only this object's own components are returned and includeInactive is ignored in this
        /// stub, whereas Unity also searches the children of the transform.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>().ToArray();
    }
    public class AssetBundle : Object
    {
        Dictionary<string, Object> assets;
        public static AssetBundle LoadFromStream(Stream stream) => new AssetBundle
        {
            assets = new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).ToDictionary(path => path, path => (Object)null)
        };
        /// <summary>
        /// Each asset named in the stream comes back as an empty object of the requested type,
        /// named after its file, made on first load and reused after that; a Unity bundle loads the
        /// asset data it stores.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            name = name.Replace('\\', '/');
            return assets.ContainsKey(name) ? (T)(assets[name] ??= new T { name = Path.GetFileNameWithoutExtension(name) }) : null;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// GUID and Version are dropped in this stub, whereas BepInEx keeps all three as
        /// properties.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => this.Name = Name;
        public string Name { get; }
    }
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }
        protected BaseUnityPlugin() => Logger = new(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{sourceName}] {data}");
        public void LogError(object data) => Console.WriteLine($"[Error  :{sourceName}] {data}");
    }
}

namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        static readonly Dictionary<MethodBase, List<Delegate>> hooks = new();
        static readonly Harmony harmony = new("MonoMod.RuntimeDetour.HookGen");
        [ThreadStatic] static bool runOriginal;
        public static void Add(MethodBase method, Delegate hook)
        {
            if (!hooks.ContainsKey(method))
            {
                hooks[method] = new();
                harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
            }
            hooks[method].Add(hook);
        }
        public static void Remove(MethodBase method, Delegate hook) => hooks[method].Remove(hook);
        static bool Prefix(MethodBase __originalMethod, object __instance)
        {
            var chain = hooks[__originalMethod].ToArray();
            if (runOriginal || chain.Length == 0)
            {
                runOriginal = false;
                return true;
            }
            typeof(HookEndpointManager).GetMethod(nameof(Call), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(__originalMethod.DeclaringType)
                .Invoke(null, [__originalMethod, chain, chain.Length, __instance]);
            return false;
        }
        // Hook n runs with an orig that runs hook n - 1, and the first hook's orig runs the method.
        static void Call<T>(MethodBase method, Delegate[] chain, int n, T self)
        {
            // Each hook is cast to Action<Action<T>, T>, so only void instance methods without
            // parameters can be hooked in this stub, whereas MonoMod takes hooks that match any
            // method signature.
            if (n > 0) ((Action<Action<T>, T>)chain[n - 1])(next => Call(method, chain, n - 1, next), self);
            else { runOriginal = true; method.Invoke(self, null); }
        }
    }
}

namespace RoR2
{
    using UnityEngine;
    public struct ResourceAvailability
    {
        bool available;
        Action waiting;
        public void CallWhenAvailable(Action callback) { if (available) callback(); else waiting += callback; }
        public void MakeAvailable()
        {
            available = true;
            var callbacks = waiting;
            waiting = null;
            callbacks?.Invoke();
        }
    }
    public enum BodyIndex { }
    public static class BodyCatalog
    {
        public static ResourceAvailability availability;
        public static SkinDef[][] skins;
        static GameObject[] bodyPrefabs;
        public static void SetBodyPrefabs(GameObject[] newBodyPrefabs)
        {
            bodyPrefabs = newBodyPrefabs;
            skins = bodyPrefabs.Select(body => body.GetComponent<ModelLocator>().modelTransform.gameObject.GetComponent<ModelSkinController>().skins).ToArray();
        }
        public static GameObject FindBodyPrefab(string bodyName) => bodyPrefabs.FirstOrDefault(body => body.name == bodyName);
        public static BodyIndex FindBodyIndex(GameObject bodyPrefab) => (BodyIndex)Array.IndexOf(bodyPrefabs, bodyPrefab);
        // The game's catalog as it loads: here its one body, ToolbotBody.
        public static void Init()
        {
            var model = new GameObject("mdlToolbot");
            model.AddComponent<ModelSkinController>().skins = [new SkinDef { name = "Default", nameToken = "TOOLBOT_DEFAULT_SKIN_NAME", baseSkins = [], rendererInfos = [] }];
            for (int i = 1; i <= 6; i++) model.AddComponent<Renderer>().name = "renderer " + i;
            var body = new GameObject("ToolbotBody");
            body.AddComponent<ModelLocator>().modelTransform = model.transform;
            SetBodyPrefabs([body]);
            availability.MakeAvailable();
        }
    }
    public class ModelLocator : MonoBehaviour { public Transform modelTransform; }
    public class ModelSkinController : MonoBehaviour { public SkinDef[] skins; }
    public class UnlockableDef : ScriptableObject { }
    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
            public Renderer renderer;
        }
    }
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        CharacterModel.RendererInfo[] bakedRendererInfos;
        void Awake() => bakedRendererInfos = baseSkins.SelectMany(baseSkin => baseSkin.rendererInfos).Concat(rendererInfos).ToArray();
        public struct GameObjectActivation { }
        public struct MeshReplacement { public Mesh mesh; public Renderer renderer; }
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }
    }
    public class Language
    {
        readonly Dictionary<string, string> stringsByToken = new();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() => stringsByToken.Clear();
        public void SetStringByToken(string token, string localizedString) => stringsByToken[token] = localizedString;
        public string GetLocalizedStringByToken(string token) => stringsByToken.GetValueOrDefault(token, token);
    }
}
