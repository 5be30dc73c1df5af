// Stand-in for the Unity player loop (engine not shipped): the host builds scenes and drives frames through it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Host
	{
		public static float FrameTime = 1f / 30f;           // Time.deltaTime of every frame
		public static Action<string> SceneBuilder;           // builds the named scene's objects
		public static bool QuitRequested;                    // set by Application.Quit

		// destroys every live GameObject, then builds the named scene
		public static void LoadScene(string name)
		{
			DestroyAll();
			Application.pendingLevel = null;
			Application.loadedLevelName = name;
			if (SceneBuilder != null) SceneBuilder(name);
		}

		static void DestroyAll()
		{
			foreach (GameObject go in GameObject.scene.ToArray())
				if ((object)go.transform.parent == null) Object.Destroy(go);
			foreach (GameObject go in GameObject.scene.ToArray()) Object.Destroy(go);
			MonoBehaviour.coroutines.Clear();
		}

		public static void Frame()
		{
			WWW.Pace(FrameTime);
			Time.time += FrameTime;
			Time.frameCount++;
			Debug.Lines.Clear(); Debug.LineColors.Clear();
			Input.BeginFrame();
			foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray())
				if (mb.Runs && mb.awoken && !mb.started) { mb.started = true; mb.Callback("Start"); }
			foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray())
				if (mb.Runs && mb.started) mb.Callback("Update");
			MonoBehaviour.StepAll();
			foreach (GameObject go in GameObject.scene.ToArray())
				if (go.activeInHierarchy && go.GetComponent<Animation>() is Animation a && a.enabled) a.Tick(FrameTime);
			GUI.RunFrame(() =>
			{
				foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray())
					if (mb.Runs && mb.awoken) mb.Callback("OnGUI");
			});
			foreach (MonoBehaviour mb in MonoBehaviour.live.ToArray())   // scripts on a camera draw after it renders (the next one, after this OnGUI)
				if (mb.Runs && mb.started && mb.GetComponent<Camera>() != null) mb.Callback("OnPostRender");
			Input.EndFrame();
			if (Application.pendingLevel != null) LoadScene(Application.pendingLevel);
		}

		// frames until that much game time has passed
		public static void Run(float seconds)
		{
			float end = Time.time + seconds - FrameTime * 0.5f;
			while (Time.time < end) Frame();
		}

		public static void Reset()
		{
			DestroyAll();
			MonoBehaviour.live.Clear();
			Time.time = 0;
			Time.frameCount = 0;
			Application.pendingLevel = null;
			Application.loadedLevelName = "";
			Debug.Lines.Clear(); Debug.LineColors.Clear();
			Resources.Clear();
			QuitRequested = false;
			Input.ResetState();
			GUI.ResetState();
		}
	}
}
