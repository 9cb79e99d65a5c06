using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// The scene, Sky.activeSky, Wireframe and the input are static, so xunit.runner.json runs the
// tests one at a time. Each builds the example's scene from an empty one, on a data folder of its
// own whose export holds small maps: red diffuse, green specular, blue gloss, a normal map with
// r 0.5 and g 0.2, yellow emission (named in capitals), white alpha and a blue colour map, beside
// a white "d_rock.jpg" that no suffix matches.
public abstract class SceneTest : IDisposable
{
	protected readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	protected readonly string export, listener;
	protected readonly Example scene;

	protected SceneTest()
	{
		export = Path.Combine(root, "export");
		listener = Path.Combine(root, "script/scriptruntime/currentProject.dat");
		Directory.CreateDirectory(Path.Combine(root, "script/uiruntime"));
		Directory.CreateDirectory(Path.GetDirectoryName(listener));
		Image(export, "rock_d.jpg", 255, 0, 0, 4);
		Image(export, "d_rock.jpg", 255, 255, 255, 4);
		Image(export, "rock_s.jpg", 0, 255, 0, 4);
		Image(export, "rock_g.jpg", 0, 0, 255, 4);
		Image(export, "rock_n.jpg", 128, 51, 0, 4);
		Image(export, "ROCK_E.jpg", 255, 255, 0, 4);
		Image(export, "rock_a.jpg", 255, 255, 255, 4);
		Image(export, "rock_color.png", 0, 0, 255, 4);
		File.WriteAllText(listener, export + "\n");
		Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(root, "Desktop"));
		scene = Example.Build(Path.Combine(root, "viewer/build/Data"));
	}

	public void Dispose()
	{
		PlayerLoop.Clear();
		Directory.Delete(root, true);
	}

	// Example commands, separated by semicolons.
	protected void Play(string commands)
	{
		scene.Play(new StringReader(commands.Replace(';', '\n')), TextWriter.Null);
	}

	// Runs frames until the file watchers' work shows.
	protected void Until(Func<bool> done)
	{
		for (int i = 0; i < 100 && !done(); i++)
		{
			Thread.Sleep(50);
			PlayerLoop.Frame();
		}
		Assert.True(done());
	}

	// Copies from another process, as the texture tool writes. Mono checks file sharing within a
	// process, so a write from this one could hold the file while a watcher reads it.
	protected static void Copy(string from, string to)
	{
		Process.Start("cp", "\"" + from + "\" \"" + to + "\"").WaitForExit();
	}

	protected static void Image(string folder, string name, byte r, byte g, byte b, int size)
	{
		Directory.CreateDirectory(folder);
		byte[] data = new byte[size * size * 3];
		for (int i = 0; i < data.Length; i += 3)
		{
			data[i] = r;
			data[i + 1] = g;
			data[i + 2] = b;
		}
		using (Stream file = File.Create(Path.Combine(folder, name)))
			if (name.EndsWith(".png"))
				new ImageWriter().WritePng(data, size, size, ColorComponents.RedGreenBlue, file);
			else
				new ImageWriter().WriteJpg(data, size, size, ColorComponents.RedGreenBlue, file, 100);
	}

	protected Material cube { get { return scene.cube.renderer.material; } }
	protected Vector3 euler { get { return scene.mainCamera.transform.eulerAngles; } }
	protected float skyYaw { get { return Sky.activeSky.transform.eulerAngles.y; } }

	protected static Color Pixel(Material material, string slot)
	{
		return ((Texture2D)material.GetTexture(slot)).GetPixel(0, 0);
	}

	protected static void Near(float expected, float actual, float tolerance = 0.02f)
	{
		Assert.InRange(actual, expected - tolerance, expected + tolerance);
	}
}
