// The start: does the engine's part. Builds the viewer's scene, plays typed input through the
// stand-in's player loop and prints the view.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public class Example
{
	/// <summary>
	/// Type names of the camera's effect components, in the order Show prints them; Show finds each
	/// with GetComponent(string), which compares the type's short name.
	/// </summary>
	static readonly string[] effects = { "AntialiasingAsPostEffect", "ContrastEnhance", "DepthOfFieldScatter", "Bloom", "Vignetting", "NoiseEffect" };
	/// <summary>
	/// Texture properties that Show reports for each mesh. Mesh stores null in the first six so
	/// that the material has them, and leaves _Color unset, so it prints as none until something
	/// sets it.
	/// </summary>
	static readonly string[] slots = { "_MainTex", "_SpecTex", "_GlossTex", "_BumpMap", "_Illum", "_Alpha", "_Color" };

	public GameObject mainCamera, cube, sphere, skyMenu;
	public FreeCamera freeCamera;
	public FullDemo fullDemo;
	public TextureLoader textureLoader;

	public static void Main(string[] args)
	{
		// With the invariant culture, string.Format in Show always prints a decimal point, as 2.25
		// and never 2,25, whatever the machine's settings.
		Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		// args[0] is the data folder. Commands come from standard input until it ends, and the
		// view goes to standard output.
		Build(args[0]).Play(Console.In, Console.Out);
	}

	// Builds the scene that the Unity scene holds, from an empty one.
	public static Example Build(string dataFolder)
	{
		// Clearing first destroys the objects of any earlier scene, so Build can run again in the
		// same process.
		PlayerLoop.Clear();
		// Set before any component exists, because AddComponent runs Awake at once.
		Application.dataPath = dataFolder;
		// A Windows desktop always exists; screenshots are saved there.
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
		Example scene = new Example();

		scene.mainCamera = new GameObject("Main Camera");
		scene.mainCamera.transform.position = new Vector3(0f, 2f, -10f);
		scene.mainCamera.AddComponent<Camera>();
		scene.mainCamera.AddComponent<AntialiasingAsPostEffect>();
		scene.mainCamera.AddComponent<ContrastEnhance>();
		scene.mainCamera.AddComponent<DepthOfFieldScatter>();
		scene.mainCamera.AddComponent<Bloom>();
		scene.mainCamera.AddComponent<Vignetting>();
		scene.mainCamera.AddComponent<NoiseEffect>();
		// The loop runs objects in the order they were made and components in the order they were
		// added, so within a frame FreeCamera's messages come before FullDemo's.
		scene.freeCamera = scene.mainCamera.AddComponent<FreeCamera>();
		scene.fullDemo = scene.mainCamera.AddComponent<FullDemo>();

		// The cube gets the Spec Glow shader with _SpecInt, and carries the TextureLoader. The
		// sphere gets Glow with _EmissionLM.
		scene.cube = Mesh("Cube", "Spec Glow", "_SpecInt");
		scene.textureLoader = scene.cube.AddComponent<TextureLoader>();
		scene.sphere = Mesh("Sphere", "Glow", "_EmissionLM");

		// Each sky sits on its own object, named Sky 1 to Sky 3. The old active sky was destroyed
		// by Clear and so tests false, which lets the first new sky's Awake make itself the active
		// one.
		Sky[] skies = new Sky[3];
		for (int i = 0; i < skies.Length; i++)
			skies[i] = new GameObject("Sky " + (i + 1)).AddComponent<Sky>();
		scene.skyMenu = new GameObject("Sky Menu");
		// Show prints this value to five decimals, as 0.01678.
		scene.skyMenu.transform.localScale = new Vector3(0.01678001f, 0.01678001f, 0.01678001f);

		// These fields are filled after FullDemo's Awake has already run inside AddComponent, so
		// the script can rely on them only from Start on, which the first frame calls.
		FullDemo demo = scene.fullDemo;
		demo.skies = skies;
		demo.objects = new[] { scene.cube, scene.sphere };
		demo.meshes = new[] { scene.cube.renderer, scene.sphere.renderer };
		demo.glowMeshes = new[] { scene.sphere.renderer };
		demo.specGlowMeshes = new[] { scene.cube.renderer };
		// Images for GUI drawing. Their size doesn't matter, since GUI.DrawTexture draws nothing
		// here.
		demo.helpTex = new Texture2D(1, 1);
		demo.guiBackground = new Texture2D(1, 1);
		demo.advancedGuiBackground = new Texture2D(1, 1);
		demo.advancedGuiTab = new Texture2D(1, 1);
		return scene;
	}

	/// <summary>
	/// Makes a named object with a Renderer and a new material using the named shader, which
	/// Shader.Find creates on first use, and sets the given glow property to 1.
	/// </summary>
	static GameObject Mesh(string name, string shader, string glowProperty)
	{
		GameObject mesh = new GameObject(name);
		Material material = mesh.AddComponent<Renderer>().material = new Material(Shader.Find(shader));
		// The material counts a texture set to null as a property, so these six slots exist from
		// the start.
		foreach (string slot in slots.Take(6))
			material.SetTexture(slot, null);
		material.SetFloat(glowProperty, 1f);
		return mesh;
	}

	// One command a line; anything "for the next frame" applies to that frame only.
	public void Play(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			// Runs of spaces count as one separator, and a blank line does nothing.
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			// Each word after the command is parsed as a float, and a word that doesn't parse
			// becomes 0. For example, "type 120 390 abc" gives 120, 390 and 0, while the text
			// itself is still taken from the words.
			float[] numbers = words.Skip(1).Select(w => { float f; float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out f); return f; }).ToArray();
			// A command given fewer arguments than it reads throws IndexOutOfRangeException, and
			// Play doesn't catch it.
			switch (words[0])
			{
				// A key that is already held is not pressed again, so a second down gives no new
				// GetKeyDown.
				case "down": Input.Press(Key(words[1])); break;
				case "up": Input.Release(Key(words[1])); break;
				case "move": Input.SetAxis("Mouse X", numbers[0]); Input.SetAxis("Mouse Y", numbers[1]); break;
				case "scroll": Input.SetAxis("Mouse ScrollWheel", numbers[0]); break;
				case "touch":
					// Numbers come in groups of four per finger: x, y, dx, dy. A trailing partial
					// group is dropped, so 8 numbers make 2 touches and 6 make 1.
					Input.touches = Enumerable.Range(0, numbers.Length / 4).Select(i => new Touch {
						position = new Vector2(numbers[i * 4], numbers[i * 4 + 1]),
						deltaPosition = new Vector2(numbers[i * 4 + 2], numbers[i * 4 + 3]) }).ToArray();
					break;
				// Also moves the mouse there, turned into screen pixels counted from the bottom,
				// so y 720 becomes 48. The mouse stays there after the frame.
				case "click": Input.Click(numbers[0], numbers[1]); break;
				// The text is the words after x and y joined by single spaces, so repeated spaces
				// are lost.
				case "type": Input.Type(numbers[0], numbers[1], string.Join(" ", words.Skip(3))); break;
				case "frame":
					// A bare frame runs one frame and a count runs that many. A count of 0, or a
					// word that doesn't parse, runs none.
					for (int i = words.Length > 1 ? (int)numbers[0] : 1; i > 0; i--)
						PlayerLoop.Frame();
					break;
				// Sleeps in real time without running any frame, which gives work on other threads
				// time to finish.
				case "wait": Thread.Sleep((int)numbers[0]); break;
				case "show": Show(output); break;
				// Nothing in the scene calls Alert; the texture tool's side reads alert.dat.
				case "alert": textureLoader.Alert(words[1], string.Join(" ", words.Skip(2))); break;
				// An unknown command is reported, and the rest of the input still plays.
				default: output.WriteLine("unknown command: " + line); break;
			}
		}
	}

	/// <summary>
	/// Matches KeyCode names whatever their case, so mouse0 works. An unknown name throws
	/// ArgumentException.
	/// </summary>
	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// Prints the view as lines of "name: values".
	public void Show(TextWriter output)
	{
		Transform view = mainCamera.transform;
		Camera camera = mainCamera.camera;
		output.WriteLine("camera: position {0} euler {1} fov {2:0.##} background {3} free {4}", V(view.position), V(view.eulerAngles),
			camera.fieldOfView, C(camera.backgroundColor), OnOff(freeCamera.enabled));
		Sky sky = Sky.activeSky;
		// The yaw is the sky's Euler y, which the rotation maths always gives within 0 to 360.
		output.WriteLine("sky: {0} yaw {1:0.##} exposure {2:0.###} diffuse {3} specular {4} backdrop {5}", sky.name, sky.transform.eulerAngles.y,
			sky.camExposure, sky.diffIntensity, sky.specIntensity, OnOff(sky.showSkybox));
		output.WriteLine("objects: " + string.Join(", ", fullDemo.objects.Select(o => o.name + " " + OnOff(o.activeSelf))));
		foreach (Renderer mesh in fullDemo.meshes)
		{
			Material material = mesh.material;
			// One line per mesh: its shader, all seven slots, and whichever of the two glow floats
			// the material has. Build sets only one on each mesh, so the cube shows _SpecInt and
			// the sphere _EmissionLM unless a script sets the other.
			output.WriteLine("{0}: shader {1}, {2}, {3}", mesh.name, material.shader.name,
				string.Join(", ", slots.Select(s => s + " " + Describe(material.GetTexture(s)))),
				string.Join(", ", new[] { "_SpecInt", "_EmissionLM" }.Where(material.HasProperty).Select(f => f + " " + material.GetFloat(f).ToString("0.##"))));
		}
		// The cast to Behaviour gives Effect the component's enabled flag.
		output.WriteLine("effects: " + string.Join(", ", effects.Select(name => Effect((Behaviour)mainCamera.GetComponent(name)))));
		output.WriteLine("wireframe: " + OnOff(Wireframe.showWireframes));
		output.WriteLine("gui: {0}, sky menu scale {1:0.#####}", OnOff(fullDemo.showGUI), skyMenu.transform.localScale.x);
	}

	// An effect's name, on or off, and its settings.
	static string Effect(Behaviour effect)
	{
		// DeclaredOnly keeps just the effect class's own public settings and leaves out inherited
		// fields such as enabled, name and gameObject.
		FieldInfo[] fields = effect.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		// Floats print with up to three decimals. A bool is not formattable, so the format is
		// ignored and it prints True or False. A Bloom with both fields still 0 prints "Bloom on
		// bloomIntensity 0 bloomThreshhold 0", and AntialiasingAsPostEffect, which has no fields,
		// prints only its name and state.
		return effect.GetType().Name + " " + OnOff(effect.enabled) + string.Concat(fields.Select(f => string.Format(" {0} {1:0.###}", f.Name, f.GetValue(effect))));
	}

	static string Describe(Texture texture)
	{
		Texture2D pixels = texture as Texture2D;
		// Null prints none. Otherwise it prints the size, then the colour of pixel 0,0 (the bottom
		// left) for a Texture2D, then point if the filter is point. A new 1x1 Texture2D prints 1x1
		// (0, 0, 0, 0).
		return texture == null ? "none" : texture.width + "x" + texture.height + (pixels != null ? " " + C(pixels.GetPixel(0, 0)) : "") + (texture.filterMode == FilterMode.Point ? " point" : "");
	}

	static string OnOff(bool on)
	{
		return on ? "on" : "off";
	}

	static string V(Vector3 v)
	{
		// Up to two decimals with trailing zeros dropped, so the starting camera prints (0, 2,
		// -10).
		return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
	}

	static string C(Color c)
	{
		return string.Format("({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", c.r, c.g, c.b, c.a);
	}
}
