// Stand-in for the Camera Path Animator editor asset (a camera that flies along an authored path):
// the project only keeps references to it on its camera switchers; nothing plays a path here.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
}
