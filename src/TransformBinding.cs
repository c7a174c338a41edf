/*
 * Every LateUpdate, copies the chosen axes of a target's position onto this object. The target is
 * the main camera when BindingTarget selects it and a main camera exists; otherwise it is
 * TargetTransform. With motion compensation on, the target's per-second velocity is estimated from
 * its previous-frame position. That velocity, multiplied by PreditionTime, is added before
 * copying, so the object leads the target. Nothing moves while there is no target.
 */
using UnityEngine;

/*Данный класс позволяет устанавливать координаты объекта равными
  координатам другого произвольного объекта (например, камеры) по
  выбранным осям. Реализована "инерция" (компенсация
  перемещения привязываемого объекта) */

public class TransformBinding : MonoBehaviour {

  private Transform _thisTransform;
  /// <summary>
  /// The transform is fetched once and cached in a field.
  /// </summary>
  private Transform thisTransform {
    get {
      if(!_thisTransform) {
        _thisTransform = transform;
      }
      return _thisTransform;
    }
  }
  
  [Header("Binding settings")]
  public BindingTarget BindingTarget;
  public Transform TargetTransform;
  public bool BindXCoord;
  public bool BindYCoord;
  public bool BindZCoord;

  [Header("Motion compensation")]
  public bool CompensateTargetMotion;
  [Range(0.0f, 5.0f)]
  public float PreditionTime;
  /// <summary>
  /// Stays null until the first update, so the first frame never applies compensation.
  /// </summary>
  private Vector3? _prevTargetPosition;

  private void UpdatePosition(Transform targetTransform) {

    var currentPosition = thisTransform.position;
    var targetPosition = targetTransform.position;
    if(CompensateTargetMotion 
      && _prevTargetPosition.HasValue 
      && Time.deltaTime > Mathf.Epsilon) {
      
      // Example: the target moved 0.1 units in a 0.02 s frame, so the velocity is 5 units/s. A
      // PreditionTime of 0.5 then adds 2.5 units ahead.
      var predictionOffset = (targetPosition - _prevTargetPosition.Value) / Time.deltaTime;
      targetPosition += predictionOffset * PreditionTime;

    }
    
    currentPosition.x = BindXCoord ? targetPosition.x : currentPosition.x;
    currentPosition.y = BindYCoord ? targetPosition.y : currentPosition.y;
    currentPosition.z = BindZCoord ? targetPosition.z : currentPosition.z;

    thisTransform.position = currentPosition;
    // Stores the raw, unpredicted position, so the next velocity estimate reflects only the
    // target's real motion.
    _prevTargetPosition = targetTransform.position;
  }

  /// <summary>
  /// Runs after all Update calls of the frame, so this frame's target movement from Update is
  /// already included.
  /// </summary>
  private void LateUpdate() {
    var bindingTransform = TargetTransform;
    if(BindingTarget == BindingTarget.MainCamera) {
      var camera = Camera.main;
      if(camera) {
        // If MainCamera is selected but no main camera exists, TargetTransform is used as the
        // fallback.
        bindingTransform = camera.transform;
      }
    }

    if(bindingTransform) {
      UpdatePosition(bindingTransform);
    }
  }
}
