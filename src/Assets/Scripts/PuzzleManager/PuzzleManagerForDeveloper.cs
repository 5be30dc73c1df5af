/*
 * Developer camera controls run from Update. The component's parent acts as a camera box. A
 * middle-mouse drag pans it over the XZ plane, and a Left Ctrl plus middle-mouse drag tilts it,
 * easing back to no rotation once released. The scroll wheel raises or lowers Camera.main, and
 * Awake places Camera.main at height 25, pitched 80 degrees.
 */
using System.Linq;
using UnityEngine;

public sealed class PuzzleManagerForDeveloper : MonoBehaviour
{
	private Vector3 _mousePositionAtLeftControl				= Vector3.zero;
	private bool _isCameraBoxMove;
	private Vector3 _mouseMovePosition;
	private Vector3 _cameraBoxMovePosition;

	private GameObject _cameraBox {
		get {
			return transform.parent.gameObject;
		}
	}


	private void Awake() {
		InitializeCamera();
	}


	private void Update() {
	// ============================
	if (  (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetMouseButton(2)) ||
	      (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButtonDown(2)) ||
	      (Input.GetKeyDown(KeyCode.LeftControl) && Input.GetMouseButtonDown(2))) {
		// Ctrl with the middle button anchors a tilt here and cancels any pan, so panning stays
		// off until the middle button is pressed again without Ctrl.
		_mousePositionAtLeftControl			= Input.mousePosition;
		_isCameraBoxMove					= false;
	} else if (Input.GetMouseButtonDown(2)) {
		_mouseMovePosition					= Input.mousePosition;
		_cameraBoxMovePosition				= _cameraBox.transform.position;
		_isCameraBoxMove					= true;
	}


	// Eases toward no rotation every frame; during a tilt the rotation is overwritten below, so
	// the easing shows only after release.
	_cameraBox.transform.rotation = Quaternion.Slerp(_cameraBox.transform.rotation,Quaternion.identity,Time.deltaTime * 8f);
	// ============================
	if (Input.GetKey(KeyCode.LeftControl) && Input.GetMouseButton(2)) {
		float	min					= Mathf.Min(Screen.width,Screen.height);
		// Offset from the anchor over the smaller screen side, clamped to -1..1 and scaled to at
		// most 85 degrees: on 1920x1080, a 540-pixel move right gives 0.5, a 42.5 degree roll
		// about Z.
		float	rotX				= Mathf.Max(-1f,Mathf.Min(1f,(Input.mousePosition.x - _mousePositionAtLeftControl.x) / min));
		float	rotY				= Mathf.Max(-1f,Mathf.Min(1f,(_mousePositionAtLeftControl.y - Input.mousePosition.y) / min));

		_cameraBox.transform.rotation = Quaternion.identity;
		_cameraBox.transform.Rotate(rotY * 85f,0f,rotX * 85f);
	// ============================
	} else if (Input.GetMouseButton(2) && _isCameraBoxMove) {
		Vector3		pos					= _cameraBoxMovePosition;
			// Moves 1 world unit per 35 pixels, opposite to the drag: moving the mouse 70 pixels
			// right shifts the box 2 units toward -x.
			pos.x	+= (_mouseMovePosition.x - Input.mousePosition.x) / 35f;
			pos.z	+= (_mouseMovePosition.y - Input.mousePosition.y) / 35f;

		_cameraBox.transform.position	= pos;
	}
	// ============================
	if (	Input.GetAxis("Mouse ScrollWheel") > 0f	) {
		Zoom(-2f);
	} else if (	Input.GetAxis("Mouse ScrollWheel") < 0f ) {
		Zoom( 2f);
	}
}


	private void Zoom(float deltaZ) {
	Vector3		pos						= Camera.main.transform.position;

	pos.y		= Camera.main.transform.position.y + deltaZ;
	// Scroll up lowers the camera by 2 and scroll down raises it, within heights 10 to 40.
	pos.y		= Mathf.Max(10f, Mathf.Min(40f, pos.y));
	Camera.main.transform.position = pos;

	}


	public void InitializeCamera() {
	Camera.main.transform.position			= new Vector3(0,25,0);
	Camera.main.transform.rotation			= Quaternion.identity;
	Camera.main.transform.Rotate(80f,0,0);
	}
}
