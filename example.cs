#:project src/ThiccMulT/ThiccMulT.csproj
#:property PublishAot=false
using RoR2;
using ThiccMulT;
using UnityEngine;

// The game's part: BepInEx adds the plugin to a GameObject, then the body catalog and a language load.
new GameObject("BepInEx_Manager").AddComponent<ThiccMulTPlugin>();
BodyCatalog.Init();
var language = new Language();
language.LoadStrings();

foreach (var skin in BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(BodyCatalog.FindBodyPrefab("ToolbotBody"))])
{
    Console.WriteLine($"{skin.name}: \"{language.GetLocalizedStringByToken(skin.nameToken)}\", icon {skin.icon?.name ?? "none"}");
    foreach (var info in skin.rendererInfos)
        Console.WriteLine($"  {info.renderer.name}: material {info.defaultMaterial.name}, shader \"{info.defaultMaterial.shader.name}\"");
    foreach (var replacement in skin.meshReplacements ?? [])
        Console.WriteLine($"  {replacement.renderer.name}: mesh {replacement.mesh.name}");
}
