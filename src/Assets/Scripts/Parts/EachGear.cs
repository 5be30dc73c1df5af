/*
 * Lets each of two child models, gear0 and gear1, turn on its own. GearRotation finds the given
 * gear part by reference in _gearParts, uses that index for the stored angle and the child object,
 * wraps the angle within 360, converts it to teeth on the part and sets the child's local Y
 * rotation.
 */
using System;
using UnityEngine;

/// <summary>
/// 기어 각각 제어가 가능한 기어
/// </summary>
public class EachGear : Gear
{
    private GameObject[] _childrenGameObjects;
    private float[] _gearRotation;

    /// <summary>
    /// 회전 프로퍼티
    /// </summary>
    public override float Rotation
    {
        set
        {
            // Only the wrapped value is stored and the base setter is not called.
            _rotation = value;
            _rotation %= 360;
        }
        get
        {
            return base.Rotation;
        }
    }
    
    public void GearRotation(GearPart gp, float deltaDegreeAngle) {
    	
		int index = -1;
		
		for (int i = 0; i < _gearParts.Length; i++) {
			
			if (object.ReferenceEquals(_gearParts[i], gp)) {
				index = i;
				break;
			}
		}
		_gearRotation[index] += deltaDegreeAngle;
		// The C# remainder keeps the sign, so -370 becomes -10, not 350.
		_gearRotation[index] %= 360;
		gp.AccumulatedTeeth = gp.DegreeToTeeth(_gearRotation[index]);
		
		GameObject childObject = _childrenGameObjects[index];
		
		Vector3 euler = childObject.transform.localRotation.eulerAngles;
		euler.y = _gearRotation[index];
		
		childObject.transform.localEulerAngles = euler;
	}
	
	public override void RandomRotate()
	{
		// Only this child gets a random turn; both gear children and their stored angles stay at
		// zero.
		Transform nochangeMaterial = transform.Find("nochangematerial");
		
		if (nochangeMaterial)
		{
			Vector3 euler = nochangeMaterial.localRotation.eulerAngles;
			euler.y = UnityEngine.Random.Range(0f, 360f);
			nochangeMaterial.localRotation = Quaternion.Euler(euler);
		}
	}
	
	public override void Initialize () {
    	
		_childrenGameObjects = new GameObject[2];
		_childrenGameObjects[0] = base.transform.Find("gear0").gameObject;
		_childrenGameObjects[1] = base.transform.Find("gear1").gameObject;
		_gearRotation = new float[2];
		
        base.Initialize();
		
		RandomRotate();
	}
}
