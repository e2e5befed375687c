/*
 * Adds a custom skin to the ToolbotBody character. Start loads an asset bundle embedded in this
 * assembly, hooks Language.LoadStrings so the skin's name token gets text, and gives one bundle
 * material a game shader looked up by name. Once the body catalog is available, a SkinDef is built
 * from bundle assets and appended to both the model's ModelSkinController and the catalog's skin
 * array for that body. Every bundle lookup reads the static assetBundle, so all of it depends on
 * Start having run first.
 */
using BepInEx;
using R2API.Utils;
using UnityEngine;
using System.Reflection;
using System.Collections.Generic;
using System;
using RoR2;
using BepInEx.Logging;
using MonoMod.RuntimeDetour;

namespace ThiccMulT
{
    [BepInPlugin("com.KJ.ThiccMulT", "Thicc Mul-T", "1.0.0")]

    public class ThiccMulTPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set at the start of Start; InstanceLogger yields null until then.
        /// </summary>
        internal static ThiccMulTPlugin                   Instance { get; private set; }
        internal static ManualLogSource          InstanceLogger => Instance?.Logger;
        private static readonly List<Material> materialsWithRoRShader = new List<Material> { };

        #region AssetBundle
        /// <summary>
        /// Assigned once in Start and read by every LoadAsset call below.
        /// </summary>
        private static AssetBundle assetBundle;
        #endregion

        private void Start()
        {
            Instance = this;

            // The bundle is stored in this assembly as a manifest resource, and the stream is
            // disposed as soon as the bundle has been loaded from it.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ThiccMulT.kjthiccmult"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Skin creation needs the body prefab and BodyCatalog.skins, so it waits until the
            // catalog reports that it is available.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);

            ReplaceShaders();
        }
        private static void ReplaceShaders()
        {
            materialsWithRoRShader.Add(LoadMaterialWithReplacedShader("Assets/MUL T/Textuers/mm.mat", "Hopoo Games/Deferred/Standard"));
        }
        private static Material LoadMaterialWithReplacedShader(string materialPath, string shaderName)
        {
            var replacementMaterial = assetBundle.LoadAsset<Material>(materialPath);
            // Gives the bundle material a shader from the game, looked up by name among the loaded
            // shaders.
            replacementMaterial.shader = Shader.Find(shaderName);
            return replacementMaterial;
        }
        /// <summary>
        /// The original loader runs first, so the custom string is set after the language's own
        /// strings have been loaded.
        /// </summary>
        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            orig.Invoke(self);

            self.SetStringByToken("KJ_SKIN_MUL-T_SKIN_NAME", "Thicc-T");
        }
        /// <summary>
        /// Stands in for SkinDef.Awake and never calls the original.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self) {}
        /// <summary>
        /// CreateInstance runs SkinDef.Awake before any field is filled, so the no-op hook covers
        /// only the creation. It is removed afterwards, which leaves later SkinDefs unaffected.
        /// </summary>
        private static void BodyCatalogInit()
        {
            MethodInfo method = typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance);

            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(method, (Action<Action<SkinDef>, SkinDef>)Nothing);

            AddToolbotBodyMULTSkinSkin();

            MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Remove(method, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }
        private static void AddToolbotBodyMULTSkinSkin()
        {
            string bodyName = "ToolbotBody";
            string newSkinName = "MUL-T Skin";

            // Any exception is logged and not rethrown, for example a missing component or fewer
            // than six renderers, and the skin is then not added.
            try
            {
                var bodyPrefab    = BodyCatalog.FindBodyPrefab   (bodyName           );
                var modelLocator  = bodyPrefab   .GetComponent   <ModelLocator     >();
                var modelObject   = modelLocator .modelTransform.gameObject          ;
                var modelSkinController = modelObject.GetComponent   <ModelSkinController >();
                // Inactive children are included, and index 5 below depends on this order.
                var renderers     = modelObject  .GetComponentsInChildren<Renderer >(true);

                var newSkin = ScriptableObject.CreateInstance<SkinDef>();

                //Add icon if icons are a thing.
                newSkin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\ThiccMulT\\Icons\\MUL-T SkinIcon.png");
                newSkin.name = newSkinName;
                newSkin.nameToken = "KJ_SKIN_MUL-T_SKIN_NAME";
                newSkin.rootObject = modelObject;
                newSkin.baseSkins = new SkinDef[]
                {
                    modelSkinController.skins[0],

                };
                newSkin.unlockableDef = null;
                newSkin.gameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                    //empty
                };
                newSkin.rendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo()
                    {
                        // This path is the same one whose shader was replaced in Start.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/MUL T/Textuers/mm.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays  = false,
                        renderer = renderers[5],
                    },

                };
                newSkin.meshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement()
                    {
                        mesh     = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\ThiccMulT\\Meshes\\Cube.000.mesh"),
                        renderer = renderers[5],
                    },

                };
                newSkin.minionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                {
                    //empty
                };
                newSkin.projectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                {
                    //empty
                };

                //Adding the skin to the array
                Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
                // Array.Resize puts a longer copy into the field. With two skins, the array grows
                // to three and the new skin goes into index 2.
                modelSkinController.skins[modelSkinController.skins.Length - 1] = newSkin;

                //Update the skincontroller with the new skin.
                int bodyIndex = (int)BodyCatalog.FindBodyIndex(bodyPrefab);
                // The catalog keeps its own per-body skin array, so it is replaced with the
                // enlarged one to keep both in step.
                BodyCatalog.skins[bodyIndex] = modelSkinController.skins;
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + newSkinName + "\" skin to \"" + bodyName + "\"");
                InstanceLogger.LogError  (e);
            }
        }
    }
}
