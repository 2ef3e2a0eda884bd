/*
 * Plays a flipbook of blend shapes on a skinned mesh: shape 0 stays at full weight while shapes 1
 * to count-1 take turns at 100, one per frame, each dropped back to 0 on the next.
 */
using UnityEngine;

public class FlagAnimation : MonoBehaviour
{

	SkinnedMeshRenderer meshRenderer;
	Mesh mesh;
	int blendShapeCount;

	int currentIndex = 1;

	void Awake()
	{
		meshRenderer = GetComponent<SkinnedMeshRenderer>();
		mesh = meshRenderer.sharedMesh;
	}

	void Start()
	{
		blendShapeCount = mesh.blendShapeCount;	
	}

	public void StartAnimation()
	{
		currentIndex = 1;
		ClearAnimations();
	}

	public void StopAnimation()
	{
		currentIndex = 1;
		ClearAnimations();
	}

	void Update()
	{
		meshRenderer.SetBlendShapeWeight(0, 100);
		// With 4 shapes, frames show 1, 2, 3, then everything clears and 1 shows again.
		if (currentIndex >= blendShapeCount)
		{
			ClearAnimations();
			currentIndex = 1;
		}
		if (currentIndex > 1)
		{
			meshRenderer.SetBlendShapeWeight(currentIndex - 1, 0);
		}
		meshRenderer.SetBlendShapeWeight(currentIndex, 100);
		currentIndex++;
	}

	void ClearAnimations()
	{
		for (int i = 1; i < blendShapeCount; i++)
		{
			meshRenderer.SetBlendShapeWeight(i, 0);
		}
	}
}
