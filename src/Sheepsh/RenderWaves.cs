/*
 * On start, gives this mesh's material the shared waves texture and height scale, and makes this
 * object's box collider the bounds of the wave world.
 */
using UnityEngine;

namespace Sheepsh
{
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(BoxCollider))]
	public class RenderWaves : MonoBehaviour {
	
		void Start ()
		{
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			renderer.material.SetTexture("_WavesTex", Waves.Instance.GetWavesTexture());
			renderer.material.SetFloat("_WavesStrength", Waves.Instance.MaxWaveMultiplier);

			Waves.Instance.SetWorldBoundingBox(GetComponent<BoxCollider>());
		}
	}

}
