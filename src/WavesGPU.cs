/*
 * Fills a 2048-square render texture with a compute shader and puts it on this object's material.
 * Start writes a pass buffer holding the time and wave count, and a wave buffer of random waves in
 * texture space. It binds both buffers and the texture to the CSMain kernel and dispatches it.
 * OnDestroy releases the buffers and the texture.
 */
using System;
using UnityEngine;


public class WavesGPU : MonoBehaviour
{
	private static readonly int MaxWaves = 64;

	struct PassBuffer
	{
		public float Time;
		public float Waves;

		/// <summary>
		/// Used as the buffer stride: two 4-byte floats.
		/// </summary>
		public static int SizeInBytes = 8;
	}

	struct WaveBuffer
	{
		public Vector2 Position;
		public float BirthLifetime;
		public float Speed;
		public float Type;

		/// <summary>
		/// Used as the buffer stride: a Vector2 plus three floats, which makes five 4-byte floats.
		/// </summary>
		public static int SizeInBytes = 20;
	}

	public ComputeShader shader;
	public RenderTexture texture;

	private MeshRenderer meshRenderer;
	private ComputeBuffer PassCB;
	private ComputeBuffer WaveCB;

	private int KernelHandle;

	PassBuffer PassData;
	WaveBuffer[] WaveData = new WaveBuffer[MaxWaves];

	void Start()
	{
		texture = new RenderTexture(2048, 2048, 24);
		texture.enableRandomWrite = true;
		texture.Create();

		PassCB = new ComputeBuffer(1, PassBuffer.SizeInBytes);
		WaveCB = new ComputeBuffer(MaxWaves, WaveBuffer.SizeInBytes);

		// Only the first 16 of the 64 slots get random waves. The rest stay zero, and the pass
		// wave count of 16 matches that.
		for (int i = 0; i < 16; ++i)
		{
			WaveData[i] = new WaveBuffer();
			WaveData[i].Position = new Vector2(UnityEngine.Random.Range(0, texture.width), UnityEngine.Random.Range(0, texture.height));
			WaveData[i].Speed = UnityEngine.Random.Range(5.0f, 40.0f);
			WaveData[i].Type = 0.0f;
		}

		WaveCB.SetData(WaveData);

		PassData.Time = Time.time;
		PassData.Waves = 16;
		PassCB.SetData(new PassBuffer[] { PassData });

		meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.material.mainTexture = texture;

		KernelHandle = shader.FindKernel("CSMain");
		shader.SetBuffer(KernelHandle, "PassBuffer", PassCB);
		shader.SetBuffer(KernelHandle, "WaveBuffer", WaveCB);
		shader.SetTexture(KernelHandle, "Result", texture);
		shader.Dispatch(KernelHandle, 1, 1, 1);
		shader.Dispatch(KernelHandle, WaveData.Length, 1, 1);
		shader.Dispatch(KernelHandle, 256, 256, 1);
	}

	void OnDestroy()
	{
		PassCB.Release();
		WaveCB.Release();
		texture.Release();
	}

	void Update()
	{

	}
}
