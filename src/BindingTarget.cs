/// <summary>
/// What a TransformBinding follows: the main camera, or the transform it is given.
/// </summary>
public enum BindingTarget
{
	Transform,
	MainCamera
}
