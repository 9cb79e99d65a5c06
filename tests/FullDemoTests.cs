/*
 * Checks FullDemo's controls by playing command scripts: keys, clicks at the GUI positions listed
 * below, typed text and touches. It then reads the skies, materials, camera, effects and the
 * screenshot files written to disk. Most scripts begin with a frame so that Start has run before
 * any input, since a press or a click lasts only for the frame that follows it.
 */
using System.IO;
using StbImageSharp;
using UnityEngine;
using Xunit;

// Clicks in GUI coordinates. Bottom bar: "More..." 30 700, "Wire" 30 720, "Flat" 80 720, "Sky"
// 130 720, "Spin" 180 720, the exposure slider from x 76 to 206 at y 745. The "More..." panel:
// buttons "All" 20 15 and "N" 180 15, "Backdrop" 100 35, sliders from x 108 to 202.
public class FullDemoTests : SceneTest
{
	Sky[] skies { get { return scene.fullDemo.skies; } }

	[Fact]
	public void StartAppliesSkiesObjectsGlowAndExposure()
	{
		Play("frame");
		Assert.Same(skies[0], Sky.activeSky);
		Assert.All(skies, sky => Near(1.1f, sky.camExposure));
		Assert.True(scene.cube.activeSelf);
		Assert.False(scene.sphere.activeSelf);
		Near(6f, scene.sphere.renderer.material.GetFloat("_EmissionLM"));
		Near(0.5f, cube.GetFloat("_SpecInt"));
	}

	[Fact]
	public void ArrowsSwitchSkies_WrappingBothWays()
	{
		// The expected names show RightArrow stepping down the array and LeftArrow stepping up,
		// each wrapping round: Sky 1 to 3, back to 1, then to 2.
		Play("frame; down RightArrow; frame; up RightArrow");
		Assert.Equal("Sky 3", Sky.activeSky.name);
		Play("down LeftArrow; frame; up LeftArrow");
		Assert.Equal("Sky 1", Sky.activeSky.name);
		Play("down LeftArrow; frame; up LeftArrow");
		Assert.Equal("Sky 2", Sky.activeSky.name);
	}

	[Fact]
	public void TabSkyAndBackdropShowOrHideTheSky_AndBackdropStaysPut()
	{
		Play("frame; down Tab; frame; up Tab");
		Assert.False(Sky.activeSky.showSkybox);
		Play("click 130 720; frame");
		Assert.True(Sky.activeSky.showSkybox);
		// Opening the panel must not reset the backdrop. It stays shown for the next two frames,
		// until the Backdrop button hides it.
		Play("click 30 700; frame");
		for (int i = 0; i < 2; i++)
		{
			Play("frame");
			Assert.True(Sky.activeSky.showSkybox);
		}
		Play("click 100 35; frame");
		Assert.False(Sky.activeSky.showSkybox);
	}

	[Fact]
	public void RAndSpinStopAndStartTheSkysSpin()
	{
		Play("frame; down R; frame; up R; frame");
		float yaw = skyYaw;
		Play("frame 5");
		Near(yaw, skyYaw, 0.001f);
		Play("click 180 720; frame 6");
		Near(yaw + 0.6f, skyYaw, 0.001f);
	}

	[Fact]
	public void SpaceHidesTheGuiAndSkyMenu()
	{
		Play("frame; down Space; frame; up Space");
		Assert.False(scene.fullDemo.showGUI);
		// Hiding shrinks the sky menu to 0, and showing again restores Build's 0.01678001.
		Assert.Equal(0f, scene.skyMenu.transform.localScale.x);
		Play("down Space; frame; up Space");
		Assert.True(scene.fullDemo.showGUI);
		Near(0.01678f, scene.skyMenu.transform.localScale.x, 0.00001f);
	}

	[Fact]
	public void ExposureIsTheSliderSquared_AndASpreadAddsToIt()
	{
		// Three quarters along the slider's 0..2 is 1.5.
		Play("frame; click 173.5 745; frame");
		// The slider spans 130 pixels starting at 76, so 173.5 is 97.5 pixels in, which is 0.75 of
		// the way. That gives 2 × 0.75 = 1.5, and 1.5 squared is 2.25.
		Assert.All(skies, sky => Near(2.25f, sky.camExposure));
		// Fingers 20 pixels further apart add 0.05.
		Play("touch 100 100 -10 0 300 100 10 0; frame");
		Assert.All(skies, sky => Near(2.3f, sky.camExposure, 0.001f));
	}

	[Fact]
	public void WireTogglesWireframes()
	{
		Play("frame; click 30 720; frame");
		Assert.True(Wireframe.calculate && Wireframe.showWireframes);
		Play("click 30 720; frame");
		Assert.False(Wireframe.calculate || Wireframe.showWireframes);
	}

	[Fact]
	public void FlatGreysTheMaps_AndRestoresEachMeshsOwn()
	{
		Material sphere = scene.sphere.renderer.material;
		// The sphere gets its own map before Start, so restoring must hand each mesh back its own
		// map rather than one shared map.
		Texture sphereMap = new Texture2D(1, 1);
		sphere.SetTexture("_MainTex", sphereMap);
		Play("frame");
		Texture cubeMap = cube.GetTexture("_MainTex");
		Play("click 80 720; frame");
		Near(0.85f, Pixel(cube, "_MainTex").r);
		Near(0.85f, Pixel(sphere, "_MainTex").r);
		Play("click 80 720; frame");
		Assert.Same(cubeMap, cube.GetTexture("_MainTex"));
		Assert.Same(sphereMap, sphere.GetTexture("_MainTex"));
	}

	[Fact]
	public void KeysAndButtonsShowOneMapFullbright()
	{
		// Alpha3 switches the cube to the fullbright shader, and Alpha5 returns it to Spec Glow.
		Play("frame; down Alpha3; frame; up Alpha3");
		Assert.Equal("fullbrightcolor", cube.shader.name);
		Near(1f, Pixel(cube, "_Color").b);
		Play("down Alpha5; frame; up Alpha5");
		Assert.Equal("Spec Glow", cube.shader.name);
		// N in the opened panel changes the cube's _Color map, which is read two frames later. All
		// then puts back Spec Glow.
		Play("click 30 700; frame; click 180 15; frame 2");
		Near(0.5f, Pixel(cube, "_Color").r);
		Near(0.2f, Pixel(cube, "_Color").g);
		Play("click 20 15; frame");
		Assert.Equal("Spec Glow", cube.shader.name);
	}

	[Fact]
	public void HoldingQShowsTheColourMap_AndSuspendsThePostEffects()
	{
		// Q stays held across both frames because only up clears it, while a key counts as newly
		// pressed for one frame only.
		Play("frame; down Q; frame; frame");
		Assert.Equal("fullbrightcolor", cube.shader.name);
		Assert.Equal(FilterMode.Point, cube.GetTexture("_Color").filterMode);
		Assert.False(scene.mainCamera.GetComponent<Bloom>().enabled || scene.mainCamera.GetComponent<ContrastEnhance>().enabled);
		Play("up Q; frame; frame");
		Assert.Equal("Spec Glow", cube.shader.name);
		Assert.True(scene.mainCamera.GetComponent<Bloom>().enabled && scene.mainCamera.GetComponent<ContrastEnhance>().enabled);
	}

	[Fact]
	public void DslrPanelDrivesTheEffects_AndUncheckingTurnsThemOff()
	{
		// "Depth Of Field", half of the aperture's 25..50, "Canon CCD".
		Play("frame; click 30 700; frame; click 20 190; frame; click 155 208; frame; click 150 364; frame; frame");
		DepthOfFieldScatter depth = scene.mainCamera.GetComponent<DepthOfFieldScatter>();
		NoiseEffect noise = scene.mainCamera.GetComponent<NoiseEffect>();
		Assert.True(depth.enabled);
		Near(37.5f, depth.aperture);
		Assert.False(noise.monochrome);
		Assert.Equal(2f, noise.grainSize);
		// "Run DSLR Simulation".
		Play("click 40 118; frame; frame");
		Assert.False(depth.enabled || scene.mainCamera.GetComponent<Bloom>().enabled || scene.mainCamera.GetComponent<ContrastEnhance>().enabled);
	}

	[Fact]
	public void SlidersSetTheBackgroundAndFieldOfView()
	{
		// Half of R's 0..1 and of the field of view's 30..55.
		Play("frame; click 30 700; frame; click 112 55; frame; click 146 98; frame; frame");
		Near(0.5f, scene.mainCamera.camera.backgroundColor.r);
		Near(42.5f, scene.mainCamera.camera.fieldOfView);
	}

	[Fact]
	public void ScreenshotsCountUp_AndABadSizeWritesNothing()
	{
		string desktop = Path.Combine(root, "Desktop");
		// Width 64 and height 32 are typed into the two size fields, then Save is clicked twice,
		// writing screen01 and screen02. The second file is read back at the typed size.
		Play("frame; click 30 700; frame; type 20 390 64; frame; type 120 390 32; frame; click 100 410; frame; click 100 410; frame 2");
		ImageResult shot = ImageResult.FromMemory(File.ReadAllBytes(Path.Combine(desktop, "screen02.png")));
		Assert.Equal(64, shot.Width);
		Assert.Equal(32, shot.Height);
		// A height of 0, and then one that isn't a number, must each write no file, so the folder
		// keeps its two shots.
		Play("type 120 390 0; frame; click 100 410; frame; type 120 390 abc; frame; click 100 410; frame 2");
		Assert.True(File.Exists(Path.Combine(desktop, "screen01.png")));
		Assert.Equal(2, Directory.GetFiles(desktop).Length);
	}

	[Fact]
	public void TheCameraIgnoresTheMouseOverTheBarAndPanel()
	{
		// A blank spot of the bottom bar, then of the open panel.
		Play("frame 30; click 30 745; frame; down Mouse0; move 10 0; frame; up Mouse0; frame 30");
		Near(25f, euler.y);
		Play("click 30 700; frame; click 205 300; frame; down Mouse0; move 10 0; frame; up Mouse0; frame 30");
		Near(25f, euler.y);
		// A click away from the GUI moves the mouse off it, and the same drag now adds 50 to the
		// yaw.
		Play("click 500 400; frame; down Mouse0; move 10 0; frame; up Mouse0; frame 30");
		Near(75f, euler.y);
	}
}
