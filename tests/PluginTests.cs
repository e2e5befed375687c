/*
 * Tests that start the plugin on the stub hosts and check three things: the skin added to
 * ToolbotBody, the skin name set after each language load, and the warning logged when that body
 * is missing. The catalog, its availability and the hooks are static, so state from one test is
 * still there in the next.
 */
using System;
using System.IO;
using RoR2;
using ThiccMulT;
using UnityEngine;
using Xunit;

// One class: the catalog and the hooks are static and shared by every test.
public class PluginTests
{
    static void StartPlugin() => new GameObject("BepInEx_Manager").AddComponent<ThiccMulTPlugin>();

    [Fact]
    public void AddsTheSkinToToolbotBodyAndThenLetsAwakeRun()
    {
        BodyCatalog.Init();
        StartPlugin();
        var body = BodyCatalog.FindBodyPrefab("ToolbotBody");
        var model = body.GetComponent<ModelLocator>().modelTransform.gameObject;
        var skins = model.GetComponent<ModelSkinController>().skins;
        var skin = skins[^1];
        // Index 5 is the sixth renderer, "renderer 6", which Init adds to the model.
        var renderer = model.GetComponentsInChildren<Renderer>(true)[5];
        Assert.Equal("MUL-T Skin", skin.name);
        Assert.Same(skins[0], Assert.Single(skin.baseSkins));
        Assert.Same(renderer, Assert.Single(skin.rendererInfos).renderer);
        Assert.Equal("Hopoo Games/Deferred/Standard", skin.rendererInfos[0].defaultMaterial.shader.name);
        Assert.Same(renderer, Assert.Single(skin.meshReplacements).renderer);
        Assert.Equal("Cube.000", skin.meshReplacements[0].mesh.name);
        Assert.Same(skins, BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)]);
        // A new SkinDef has null baseSkins, so the stub Awake throws in SelectMany; the throw
        // shows that Awake still runs after the plugin has started.
        Assert.ThrowsAny<Exception>(() => ScriptableObject.CreateInstance<SkinDef>());
    }

    [Fact]
    public void NamesTheSkinAfterEachLoadOfTheGamesStrings()
    {
        StartPlugin();
        var language = new Language();
        language.LoadStrings();
        language.SetStringByToken("OLD_TOKEN", "old");
        // This second load clears OLD_TOKEN, so that lookup gives back the token itself, while the
        // skin name must be present again after the clear.
        language.LoadStrings();
        Assert.Equal("Thicc-T", language.GetLocalizedStringByToken("KJ_SKIN_MUL-T_SKIN_NAME"));
        Assert.Equal("OLD_TOKEN", language.GetLocalizedStringByToken("OLD_TOKEN"));
    }

    [Fact]
    public void LogsAWarningWithoutToolbotBody()
    {
        // With no prefabs FindBodyPrefab finds nothing, and MakeAvailable runs any callbacks
        // already queued.
        BodyCatalog.SetBodyPrefabs([]);
        BodyCatalog.availability.MakeAvailable();
        var console = new StringWriter();
        var stdout = Console.Out;
        // ManualLogSource writes to Console, so output is captured here and restored before the
        // assertion.
        Console.SetOut(console);
        StartPlugin();
        Console.SetOut(stdout);
        Assert.Contains("[Warning:Thicc Mul-T] Failed to add \"MUL-T Skin\" skin to \"ToolbotBody\"", console.ToString());
    }
}
