/*
 * Turns the object about its forward axis by -RotationAngleSpeed degrees per second, scaled by
 * Time.deltaTime. currentAngle holds only the latest frame's step.
 */
using UnityEngine;

public class UISpriteRotation : MonoBehaviour
{
    public float RotationAngleSpeed;
    private Transform _cachedTransform;
    
    [SerializeField]
    private float currentAngle;
    
    private void Start()
    {
        _cachedTransform = transform;
    }
    
    private void Update()
    {
        currentAngle = Time.deltaTime*RotationAngleSpeed;
                
        _cachedTransform.Rotate(Vector3.forward,-currentAngle);
    }
}
