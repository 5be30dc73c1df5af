using UnityEngine;

/// <summary>
/// 설정된 FromtObject 와 ToObject 의 정보를 이용하여 Line Renderer의 선을 그-
/// 너준다.
/// </summary>
public class Line : MonoBehaviour
{
	// Private member
	private LineRenderer _renderer;
	private GameObject _fromObject;
	private GameObject _toObject;

	// Property
	public GameObject FromObject
	{
		get { return _fromObject; }
		set { _fromObject = value; }
	}

	public GameObject ToObject
	{
		get { return _toObject; }
		set { _toObject = value; }
	}

	// Callback by Engine
	protected void Awake()
	{
		// Without a LineRenderer this stays null, and Update draws nothing.
		_renderer = gameObject.GetComponent<LineRenderer>();
	}

	// Callback by Engine
	protected void Update()
	{
		// 정해진 두 개의 오브젝트 정보에 의해 LineRenderer가 그림 그리기
		if (_fromObject && _toObject && _renderer)
		{
			// Indices 0 and 1 follow both ends every frame. If either end is unset or destroyed,
			// the last positions stay.
			_renderer.SetPosition(0, _fromObject.transform.position);
			_renderer.SetPosition(1, _toObject.transform.position);
		}
	}
}
