/*
 * Builds one copy of the project's Resources folder for each listed screen resolution, each in a
 * sibling folder of Assets named Resources_<resolution>. DrawL0 shows OK and Cancel buttons while
 * IsShowL0 is set, and both buttons clear that flag through Inactivate. On OK, each copy first
 * mirrors the whole Resources folder tree. It then copies a fixed set of subfolders into it,
 * choosing the fonts and GUI files for that resolution, and deletes the mirrored folders that must
 * stay out of that copy.
 */
using System.IO;
using UnityEngine;

public class _GenerateResources
{
	public bool IsShowL0 = false;

	GUIStyle _style = new GUIStyle();

	public float Top = 67f;

	/// <summary>
	/// The two arrays are matched by index, so they must stay the same length and order. For
	/// example, "540x960" sits at index 3, which pairs it with font height "34".
	/// </summary>
	string[] _resolutions = new string[] { "320x480", "480x800", "480x854", "540x960", "600x1024", "640x960", "720x1280", "768x1024", "768x1280", "800x1280" };
	string[] _fontHeight = new string[] { "20", "30", "30", "34", "38", "40", "45", "49", "49", "51" };

	/// <summary>
	/// Fills a 2x2 texture with one mid-grey colour and uses it as the background for the hover and
	/// on states. All four paddings are set to 4 pixels.
	/// </summary>
	public _GenerateResources()
	{
		_style.normal.textColor = Color.white;

		Texture2D txtHover = new Texture2D(2, 2);
		Color[] pixsHover = new Color[4];
		for (int i = 0; i < pixsHover.Length; i++)
			pixsHover[i] = new Color(78f / 255f, 78f / 255f, 78f / 255f);
		txtHover.SetPixels(pixsHover);
		txtHover.Apply();

		_style.onNormal.background = _style.onHover.background = _style.hover.background = txtHover;
		_style.padding.bottom = _style.padding.top = _style.padding.right = _style.padding.left = 4;
	}

	public bool IsActivated()
	{
		return IsShowL0;
	}

	public void Inactivate()
	{
		IsShowL0 = false;
	}

	/// <summary>
	/// Does nothing until IsShowL0 is set. The work runs inside the OK button's click frame, so the
	/// GUI blocks until every copy is written.
	/// </summary>
	public void DrawL0()
	{
		if (!IsShowL0)
			return;

		// The buttons sit 112 pixels in from the right edge, with OK 2 pixels left of Cancel. With
		// a screen 1024 wide, Cancel starts at x=862 and OK at x=810.
		Rect rectCancel = new Rect(Screen.width - 112 - 50, Top, 50, 25);
		Rect rectOK = new Rect(Screen.width - 112 - 50 - rectCancel.width - 2, Top, 50, 25);
		if (GUI.Button(rectOK, "OK"))
		{
			string dataPath = Application.dataPath;
			string resourcesPath = Path.Combine(dataPath, "Resources");
			DirectoryInfo resourcesDI = new DirectoryInfo(resourcesPath);

			int resolutionIndex = 0;
			foreach (string res in _resolutions)
			{
				// The copy goes beside Assets. For "480x800" the target is
				// <Assets>/../Resources_480x800.
				string resourcesCopyPath = Path.Combine(dataPath, ".." + Path.DirectorySeparatorChar + "Resources_" + res);
				Directory.CreateDirectory(resourcesCopyPath);

				// Recreates every subfolder first, so that each later File.Copy has an existing
				// target directory. Folders that are never filled stay in the copy empty.
				foreach (DirectoryInfo subDI in resourcesDI.GetDirectories("*", SearchOption.AllDirectories))
				{
					string newSubDirectory = Path.Combine(resourcesCopyPath, subDI.FullName.Replace(resourcesDI.FullName + Path.DirectorySeparatorChar, string.Empty));
					if (!Directory.Exists(newSubDirectory))
						Directory.CreateDirectory(newSubDirectory);
				}

				Directory.CreateDirectory(Path.Combine(resourcesCopyPath, "_" + res));

				string[] files;

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Background"));
				foreach (string from in files)
				{
					// The filter drops any path that contains ".meta" anywhere, not only at the
					// end. The overwrite flag lets a second run replace files from an earlier one.
					if (!from.Contains(".meta"))
					{
						// Swaps the source root for the copy root inside the full path. For
						// example, .../Assets/Resources/Background/x.png becomes
						// .../Resources_480x800/Background/x.png.
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				// The mirroring step created Captions, so it is deleted again here to leave it out
				// of the copy.
				string checkCaptionDirectory = Path.Combine(resourcesCopyPath, "Captions");
				if (Directory.Exists(checkCaptionDirectory))
					Directory.Delete(checkCaptionDirectory, true);

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Dialogs"), "*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}
				
				// Copies only the font files whose names start with the paired height. For
				// "480x800" (index 1) that is "30*.*".
				files = Directory.GetFiles(Path.Combine(resourcesPath, "Fonts"), _fontHeight[resolutionIndex] + "*.*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Gradations"));
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				// Copies only the top-level files of GUI/<res>, with no recursion.
				files = Directory.GetFiles(Path.Combine(Path.Combine(resourcesPath, "GUI"), res));
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}
				// The mirroring step made a GUI subfolder for every resolution, so all of them
				// except the current one are deleted here.
				foreach (string otherres in _resolutions)
					if (!otherres.Equals(res))
					{
						string guiOtherResPath = Path.Combine(Path.Combine(resourcesCopyPath, "GUI"), otherres);
						if (Directory.Exists(guiOtherResPath))
							Directory.Delete(guiOtherResPath, true);
					}
				File.Copy(Path.Combine(Path.Combine(resourcesPath, "GUI"), "black.psd"), Path.Combine(Path.Combine(resourcesCopyPath, "GUI"), "black.psd"), true);
			
				files = Directory.GetFiles(Path.Combine(resourcesPath, "Materials"), "*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					// Copies only material paths that contain "Mobile". The mirrored Materials/PC
					// folder is removed just below.
					if (!from.Contains(".meta") && from.Contains("Mobile"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				string checkPCDirectory = Path.Combine(Path.Combine(resourcesCopyPath, "Materials"), "PC");
				if (Directory.Exists(checkPCDirectory))
					Directory.Delete(checkPCDirectory, true);

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Prefabs"), "*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Sounds"), "*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				files = Directory.GetFiles(Path.Combine(resourcesPath, "Stages"), "*", SearchOption.AllDirectories);
				foreach (string from in files)
				{
					if (!from.Contains(".meta"))
					{
						string to = from.Replace(resourcesPath, resourcesCopyPath);
						File.Copy(from, to, true);
					}
				}

				// Moves to the next font height, keeping it in step with the foreach over
				// _resolutions.
				resolutionIndex++;
			}

			Inactivate();
		}

		if (GUI.Button(rectCancel, "Cancel"))
		{
			Inactivate();
		}
	}
}
