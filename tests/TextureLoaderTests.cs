/*
 * Checks that the scene fills the cube material's six map slots from the export folder by file
 * suffix, swaps or empties them when the listener file names another or a missing folder, reloads
 * a map copied over in place, and writes alert text for the UI.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TextureLoaderTests : SceneTest
{
	/// <summary>
	/// A missing export folder must leave each of these null.
	/// </summary>
	static readonly string[] slots = { "_MainTex", "_SpecTex", "_GlossTex", "_BumpMap", "_Illum", "_Alpha" };

	[Fact]
	public void StartLoadsEachMapBySuffix_AndConvertsTheNormalMap()
	{
		Play("frame");
		Color diffuse = Pixel(cube, "_MainTex");
		Near(1f, diffuse.r);
		Near(0f, diffuse.g);
		Near(1f, Pixel(cube, "_SpecTex").g);
		Near(1f, Pixel(cube, "_GlossTex").b);
		// Yellow has no blue, so this shows ROCK_E.jpg was matched despite its capitals.
		Near(0f, Pixel(cube, "_Illum").b);
		Near(1f, Pixel(cube, "_Alpha").b);
		// r 0.5 and g 0.2 become RGB 0.8 and alpha 0.5.
		Color normal = Pixel(cube, "_BumpMap");
		Near(0.8f, normal.r);
		Near(0.8f, normal.b);
		Near(0.5f, normal.a);
		Assert.Equal("100\nDone!", File.ReadAllText(Path.Combine(root, "script/uiruntime/progress.dat")));
	}

	[Fact]
	public void ANewExportReplacesTheMaps_AndAMissingFolderEmptiesThem()
	{
		Play("frame");
		string other = Path.Combine(root, "other"), project = Path.Combine(root, "project.dat");
		Image(other, "new_d.jpg", 0, 0, 255, 2);
		File.WriteAllText(project, other + "\n");
		Copy(project, listener);
		// The watcher's thread leaves the material to the next frame.
		Play("wait 500");
		// Still the old 4-pixel map until Until runs a frame.
		Assert.Equal(4, cube.GetTexture("_MainTex").width);
		Until(() => cube.GetTexture("_MainTex") != null && cube.GetTexture("_MainTex").width == 2);
		// The new folder holds only a diffuse map, so the specular slot is cleared.
		Assert.Null(cube.GetTexture("_SpecTex"));
		File.WriteAllText(project, Path.Combine(root, "missing") + "\n");
		Copy(project, listener);
		Until(() => cube.GetTexture("_MainTex") == null);
		Assert.All(slots, slot => Assert.Null(cube.GetTexture(slot)));
	}

	[Fact]
	public void AnEditedMapReloads()
	{
		Play("frame");
		Image(root, "new_s.jpg", 255, 255, 0, 8);
		Copy(Path.Combine(root, "new_s.jpg"), Path.Combine(export, "rock_s.jpg"));
		Until(() => cube.GetTexture("_SpecTex").width == 8);
		Near(1f, Pixel(cube, "_SpecTex").r);
	}

	[Fact]
	public void AlertWritesTheAlertFile()
	{
		Play("alert Export Maps are missing");
		Assert.Equal("Export\nMaps are missing", File.ReadAllText(Path.Combine(root, "script/uiruntime/alert.dat")));
	}
}
