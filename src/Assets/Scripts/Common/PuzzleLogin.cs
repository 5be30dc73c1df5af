/*
 * Login screen: Awake loads saved data and marks the user as logged out. OnGUI draws ID and
 * password fields with a Login button, and each login request runs as a coroutine on a LoginUser
 * helper. Update polls the user's IsLogined flag each frame. Once it is true, Update saves the
 * data and loads the PuzzleManager scene when ManagerIndex is 0, after loading client data, or the
 * SceneManager scene otherwise.
 */
using System.Collections;
using UnityEngine;

public sealed class PuzzleLogin : MonoBehaviour
{
    public	GUISkin			SkinCustom;

    bool					_isFirstDraw = true;

    LoginUser				_login      = new LoginUser();

    string _passwordMask;

    bool _doLogin = false;

    void Awake()
    {
        PuzzleModel.Singleton.Message = string.Empty;

        PuzzleModel.Singleton.LoadFromFile();
        PuzzleModel.Singleton.User.IsLogined = false;

        Debug.Log(PuzzleModel.Singleton.StoredFileName);
    }

    void Update()
    {
        // Nothing in this class sets the flag; Update only reacts once it turns true.
        if (PuzzleModel.Singleton.User.IsLogined)
        {
            // save current login data
            PuzzleModel.Singleton.SaveToFile();

            if (PuzzleModel.Singleton.ManagerIndex == 0)
            {
                PuzzleModel.Singleton.LoadFromFileForClientData();
                Application.LoadLevel("PuzzleManager");
            }
            else
            {
                Application.LoadLevel("SceneManager");
            }
        }
    }

    void OnGUI ()
    {
        GUI.skin = SkinCustom;

        this.DrawLoginMenu();
    }

    void DrawLoginMenu()
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        GUILayout.Space(110);

        // draw ID field
        GUI.SetNextControlName("ID");
        GUILayout.Label("ID", GUILayout.Width(150));
        PuzzleModel.Singleton.User.ID = GUILayout.TextField(PuzzleModel.Singleton.User.ID, GUILayout.Width(150), GUILayout.Height(25));

        // draw password field
        GUI.SetNextControlName("Password");
        GUILayout.Label("Password", GUILayout.Width(150));
        PuzzleModel.Singleton.User.Password = this.PasswordField(PuzzleModel.Singleton.User.Password, "*", 150, 25);

        // Focus is set on the first draw only: to the ID field when no ID is stored, otherwise to
        // the password field.
        if (_isFirstDraw)
        {
            _isFirstDraw = false;
            if (PuzzleModel.Singleton.User.ID.Equals(string.Empty))
            {
                GUI.FocusControl("ID");
            }
            else
            {
                GUI.FocusControl("Password");
            }
        }

        GUILayout.Space(10);

        // check login command
        GUILayout.Space(30);
        GUILayout.BeginHorizontal();
        GUILayout.Space(4);
        if (GUILayout.Button("Login", GUILayout.Width(150), GUILayout.Height(25)))
        {
            StartCoroutine(_login.JsonLogin(PuzzleModel.Singleton.User.ID, PuzzleModel.Singleton.User.Password));
        }
        GUILayout.EndHorizontal();

        GUILayout.Label(_login.Message, GUILayout.Width(150));

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    /// <summary>
    /// Shows one maskChar per character during Layout and Repaint, so "abc" displays as "***". For
    /// other events the TextField holds the real text, so edits apply to the real string. The
    /// password is written back only when the field changed.
    /// </summary>
    string PasswordField(string password, string maskChar, float width, float height)
    {
        if (Event.current.type == EventType.Repaint || Event.current.type == EventType.Layout)
        {
            _passwordMask = string.Empty;
            for (int i = 0; i < password.Length; i++)
            {
                _passwordMask += maskChar;
            }
        }
        else if (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown && !_doLogin)
        {
            // Enter starts one login at a time; _doLogin blocks repeats until LoginByReturn
            // finishes.
            _doLogin = true;

            StartCoroutine(this.LoginByReturn());
        }
        else
        {
            _passwordMask = password;
        }

        // Reset so GUI.changed reflects only this TextField's edit.
        GUI.changed = false;
        _passwordMask = GUILayout.TextField(_passwordMask, GUILayout.Width(width), GUILayout.Height(height));
        if (GUI.changed)
        {
            password = _passwordMask;
        }

        return password;
    }

    IEnumerator LoginByReturn()
    {
        // Waits for the whole login coroutine before clearing the guard.
        yield return StartCoroutine(_login.JsonLogin(PuzzleModel.Singleton.User.ID, PuzzleModel.Singleton.User.Password));
        _doLogin = false;
    }
}
