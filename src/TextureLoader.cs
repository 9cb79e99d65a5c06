using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System;
using System.Collections.Concurrent;
using System.IO;

/**
 * Provides a way for marmoset toolbag to attach textures to the final unity material
 */
public class TextureLoader : MonoBehaviour {

	
	private const int SW_SHOW = 1;

	[DllImport("user32.dll")]
	private static extern IntPtr GetForegroundWindow();

	[DllImport("User32.dll")]
	private static extern int FindWindow(string ClassName, string WindowName);

    [DllImport("User32.dll")]
	private static extern IntPtr SetForegroundWindow(int hWnd);

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(int hWnd, int nCmdShow);
	
	private FileSystemWatcher diffuseWatcher;
	private FileSystemWatcher specularWatcher;
	private FileSystemWatcher glossWatcher;
	private FileSystemWatcher normalWatcher;
	private FileSystemWatcher emissionWatcher;
	private FileSystemWatcher transparencyWatcher;
	
	
	private string m_ProjectRoot;
	private string m_LastProjectPath;

	// Watcher events arrive on a pool thread, so their engine work waits here for Update
	private ConcurrentQueue<Action> m_MainThreadActions = new ConcurrentQueue<Action>();

	/**
	 * Initalizes the texture loader listening scripts and listens
	 * for when the exported project path has changed.
	 */
	public void Start(){
		
		//Gets the project running path
		m_ProjectRoot = System.IO.Path.GetFullPath(Application.dataPath + "/../../../");

		//Listens for changes to the text/file defined in getListenerPath
		ListenForProjectChange();
	}
	
	void Update(){
		Action action;
		while(m_MainThreadActions.TryDequeue(out action)){
			action();
		}
	}
	

	/**
	 * Defines the script that runs when the listened project path changes. This path will be defined
	 * in Unity/script/scriptruntime/currentProject.dat. It contains a string that locates the exported
	 * files from Marmoset Toolbag.
	 */
	public void ListenForProjectChange(){
		string listenFilePath = GetListenerPath();
        FindMapPaths(listenFilePath, true);
        ActivateWindow();
		var watcher = new FileSystemWatcher();
		try {
			watcher.EnableRaisingEvents = false;
			watcher.Path = System.IO.Path.GetDirectoryName(listenFilePath);
			watcher.Filter = System.IO.Path.GetFileName(listenFilePath);
			// This watcher reacts only to size changes. A rewrite with the same length as before
			// does not trigger a reload.
			watcher.NotifyFilter = NotifyFilters.Size;
			watcher.Changed += new FileSystemEventHandler( (sender,e)=>{
				m_MainThreadActions.Enqueue(() => FindMapPaths(listenFilePath, false));
                ActivateWindow();
			} );
		} finally {
			// Event raising is switched on only after Path, Filter and the handler are set. The
			// watcher is never stored or disposed, so it stays active for as long as it is
			// referenced by the runtime.
			watcher.EnableRaisingEvents = true;
		}
	}
	
	/**
	 * Reads the file located in apppPath + "/../../../script/scriptruntime/currentProject.dat". finds the
	 * files (in this case, JPGs) in the folder and sorts them into their corresponding maps.
	 */
	public void FindMapPaths(string listenFilePath, bool isFirstRun){
		string projectPath = GetProjectPath(listenFilePath);
		// Reloading happens only when the first line of the listener file names a different
		// folder. A size change that keeps the same folder leaves the loaded maps and their
		// watchers as they are.
		if(projectPath == m_LastProjectPath){
			//Ignore if we've already loaded this path
			return;
		}
		
		//Start over
		Purge();
		
		//Update path
		m_LastProjectPath = projectPath;
		
		if(!Directory.Exists(projectPath)){
			//Path does not exist
			return;
		}
		
		//Find all files
		string[] filePaths = Directory.GetFiles (projectPath, "*.jpg");
		
		//Load the maps
		FindAndSetTexture(filePaths, "_MainTex", "Diffuse", ref diffuseWatcher, false, isFirstRun);
		FindAndSetTexture(filePaths, "_SpecTex", "Specular", ref specularWatcher, false, isFirstRun);
		FindAndSetTexture(filePaths, "_GlossTex", "Gloss", ref glossWatcher, false, isFirstRun);
		FindAndSetTexture(filePaths, "_BumpMap", "Normal", ref normalWatcher, false, isFirstRun);
		FindAndSetTexture(filePaths, "_Illum", "Emission", ref emissionWatcher, false, isFirstRun);
		FindAndSetTexture(filePaths, "_Alpha", "Alpha", ref transparencyWatcher, false, isFirstRun);
		
		// The watchers are set up in a second pass, after every map has been loaded or queued by
		// the first pass. Each watcher replaces any earlier watcher held in the same field.
		FindAndSetTexture(filePaths, "_MainTex", "Diffuse", ref diffuseWatcher, true, isFirstRun);//Setup of watchers
		FindAndSetTexture(filePaths, "_SpecTex", "Specular", ref specularWatcher, true, isFirstRun);
		FindAndSetTexture(filePaths, "_GlossTex", "Gloss", ref glossWatcher, true, isFirstRun);
		FindAndSetTexture(filePaths, "_BumpMap", "Normal", ref normalWatcher, true, isFirstRun);
		FindAndSetTexture(filePaths, "_Illum", "Emission", ref emissionWatcher, true, isFirstRun);
		FindAndSetTexture(filePaths, "_Alpha", "Alpha", ref transparencyWatcher, true, isFirstRun);
	}
	
	private void FindAndSetTexture(string[] filePaths, string mapKey,
	                               string mapType, ref FileSystemWatcher mapWatcher, bool updateMapWatcher, 
	                               bool isFirstRun){
		//Find the map
		foreach(string filePath in filePaths){
			string fullFilePath = System.IO.Path.GetFullPath(filePath);
			string filename = System.IO.Path.GetFileNameWithoutExtension(fullFilePath).ToLower();
			// A file matches when its lower-cased name ends in an underscore plus the first letter
			// of the map type. So "rock_d.jpg" is Diffuse and "rock_n.jpg" is Normal. Only the
			// first match per map is used because of the break below.
			if(filename.EndsWith("_"+ mapType.ToLower()[0])){
                if(updateMapWatcher){
                    UpdateMapWatcher(fullFilePath, mapKey, mapType, ref mapWatcher);
                }else if(isFirstRun){
                    SetMapSimple(fullFilePath, mapKey, mapType);
                }else{
					StartCoroutine(SetMap(fullFilePath, mapKey, mapType));
				}
				break;
			}
		}
	}
	
	private void UpdateMapWatcher(string filePath, string mapKey, string mapName,
	                              ref FileSystemWatcher mapWatcher){
		if (mapWatcher != null){
			// Events are disabled before disposal so that the old watcher stops queuing reloads
			// for a file it no longer owns.
			mapWatcher.EnableRaisingEvents = false;
			mapWatcher.Dispose();
		}
		mapWatcher = new FileSystemWatcher();
		try {
			mapWatcher.EnableRaisingEvents = false;
			mapWatcher.Path = System.IO.Path.GetDirectoryName(filePath);
			mapWatcher.Filter = System.IO.Path.GetFileName(filePath);
			mapWatcher.NotifyFilter = NotifyFilters.Size;
			mapWatcher.Changed += new FileSystemEventHandler( (sender,e)=>{
				// The handler captures this file's path and map key. Each later size change of
				// that file reloads just that one map, on the main thread.
				m_MainThreadActions.Enqueue(() => StartCoroutine(SetMap(filePath, mapKey, mapName)));
                ActivateWindow();
			} );
		} finally {
			mapWatcher.EnableRaisingEvents = true;
		}
	}
	
	/**
	 * Attaches a loaded image to its corresponding material map
	 */
	public void SetMapSimple(string path, string mapKey, string mapName){
		WWW www = new WWW ("file:///"+path.Replace("\\","/"));
		// This loop busy-waits on the calling thread until the load finishes or reports an error.
		// It is used only on the first run, from Start.
		while(!www.isDone && www.error == null){

		}
		 SetTexture(mapKey, mapName, www);
	}

	public IEnumerator SetMap(string path, string mapKey, string mapName){
		
		//Load text
		WWW www = new WWW ("file:///"+path.Replace("\\","/"));
		
		//Wait for it to load
		yield return www;
		SetTexture(mapKey, mapName, www);
	}

    private void SetTexture(string mapKey, string mapName, WWW www){
        UpdateProgress(100, "Done!");
		// The 100/"Done!" write above and the writes below all go to the same progress file, and
		// each overwrites the previous one. On success the last value a reader sees is 100 and
		// "Done!". On failure only the first and last writes happen.
		if (www.error == null){
			UpdateProgress(25, "Loading "+mapName+"...");
			Texture2D myTexture = www.texture;
			
			//Transferring normals from Marmoset format to Unity format
			if(mapKey == "_BumpMap"){
				//Unity normally uses normals with DXT5, but marmoset exports a BGR map
				//So lets convert it
				Texture2D newTexture = new Texture2D(myTexture.width, myTexture.height, TextureFormat.ARGB32, false);
				for (int x=0; x<myTexture.width; x++){
					for (int y=0; y<myTexture.height; y++){
						//Let the swizzling commence!
                        Color pixel = myTexture.GetPixel(x,y);
                        Color swiz = new Color();
                        // Each output pixel gets one minus the source green in RGB and the source
                        // red in alpha. For example, a source pixel with r 0.5 and g 0.2 becomes
                        // RGB 0.8 and alpha 0.5.
                        swiz.r = swiz.g = swiz.b = 1.0f - pixel.g;
                        swiz.a = pixel.r;
                        newTexture.SetPixel(x, y, swiz);
					}
				}
				//Well that was too much work
				
				//Render!
				newTexture.Apply(false);
				
				myTexture = newTexture;
			}
			myTexture.filterMode = FilterMode.Trilinear;
			myTexture.anisoLevel = 9;
			
			//Update the material with the texture
			renderer.material.SetTexture(mapKey, myTexture);
            renderer.material.SetTexture("_Color", myTexture);
			
			
			// Texture2D objects replaced on the material are released here once nothing references
			// them.
			Resources.UnloadUnusedAssets();
			UpdateProgress(100, "Loading "+mapName+"...");
		}
		UpdateProgress(100, "Loading "+mapName+"...");
		UpdateProgress(100, "Done!");
    }
	
	private void SetFullbright(){
	}
	
	/**
	 * Deletes all currently loaded textures
	 */
	private void Purge(){
		renderer.material.SetTexture("_MainTex", null);
		renderer.material.SetTexture("_SpecTex", null);
		renderer.material.SetTexture("_GlossTex", null);
		renderer.material.SetTexture("_BumpMap", null);
		renderer.material.SetTexture("_Illum", null);
		renderer.material.SetTexture("_Alpha", null);
		
		if(diffuseWatcher != null){
			diffuseWatcher.EnableRaisingEvents = false;
			diffuseWatcher.Dispose();
			diffuseWatcher = null;
		}
		if(specularWatcher != null){
			specularWatcher.EnableRaisingEvents = false;
			specularWatcher.Dispose();
			specularWatcher = null;
		}
		if(glossWatcher != null){
			glossWatcher.EnableRaisingEvents = false;
			glossWatcher.Dispose();
			glossWatcher = null;
		}
		if(normalWatcher != null){
			normalWatcher.EnableRaisingEvents = false;
			normalWatcher.Dispose();
			normalWatcher = null;
		}
		if(emissionWatcher != null){
			emissionWatcher.EnableRaisingEvents = false;
			emissionWatcher.Dispose();
			emissionWatcher = null;
		}
		if(transparencyWatcher != null){
			transparencyWatcher.EnableRaisingEvents = false;
			transparencyWatcher.Dispose();
			transparencyWatcher = null;
		}
	}
	
	/**
	 * Shows the user a friendly alert
	 */
	public void Alert(string title, string alert){
		try{
			
			// IO failures are ignored, so a missing or locked UI folder never stops loading.
			TextWriter tw = new StreamWriter(Application.dataPath + "/../../../script\\uiruntime\\alert.dat");
			
			tw.Write(title+"\n"+alert);
			
			tw.Close();
		}catch(System.IO.IOException){}
	}
	
	/**
	 * Updates the progress bar, and the fun little injected message message...
	 */
	private void UpdateProgress(int progress, string message){
		try{
			
			TextWriter tw = new StreamWriter(Application.dataPath + "/../../../script\\uiruntime\\progress.dat");
			
			tw.Write(progress+"\n"+message);
			
			tw.Close();
		}catch(System.IO.IOException){}
	}
    
    private void ActivateWindow(){
        int hWnd = FindWindow(null, "dDo Marmoset");
        // FindWindow returns zero when no window has that exact title, and in that case the window
        // is left alone.
        if(hWnd > 0){
            SetForegroundWindow(hWnd);
        }
    }

	/**
	 * Provides the full file path of the file that stores the 
	 * marmoset output folder name
	 * @returns the full path
	 */
	private string GetListenerPath(){
		return System.IO.Path.GetFullPath(m_ProjectRoot + "/script/scriptruntime/currentProject.dat");
	}
	
	/**
	 * Gets the project path from the listener
	 * @param listenFilePath
	 */
	private string GetProjectPath(string listenFilePath){
		TextReader tr = new StreamReader(listenFilePath);
		// Only the first line of the file is read, and it is taken as the export folder path. An
		// empty file gives null.
		string path = tr.ReadLine ();
		tr.Close();
		return path;
	}
}
