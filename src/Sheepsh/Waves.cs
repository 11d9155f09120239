/*
 * Holds the live waves and turns their sum into a height field over the world's XZ bounds. World
 * positions map onto a 128-by-128 sample grid sized by SetWorldBoundingBox, which must run before
 * any lookup. Each frame, Update drops expired waves and then redraws the whole grid into a
 * grayscale texture that materials read. SpawnWaveFromType builds the preset wave for a type. The
 * other methods report the wave types that reach a point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Sheepsh
{
	public class Waves : MonoBehaviourSingleton<Waves>
	{
		private List<Wave> WavesList = new List<Wave>();
		private static int textureSize = 128;

		public BoxCollider WorldBoundingBox;
		public Vector2 WorldSize;
		public Vector2 SampleSize;


		public float MaxWaveMultiplier
		{
			get { return 6.0f; }
		}

		public void AddWave(Wave w)
		{
			WavesList.Add(w);
		}

		private Texture2D texture;
		public Texture2D GetWavesTexture()
		{
			return texture;
		}

		public void SetWorldBoundingBox(BoxCollider worldBoundingBox)
		{
			WorldBoundingBox = worldBoundingBox;

			Vector2 scale = new Vector2(WorldBoundingBox.transform.lossyScale.x, WorldBoundingBox.transform.lossyScale.z);
			WorldSize = new Vector2(WorldBoundingBox.size.x, WorldBoundingBox.size.z);
			WorldSize.Scale(scale);
			// Gives grid cells per world unit. For example, a box 64 units wide gives 2 cells per
			// unit.
			SampleSize = new Vector2(textureSize / WorldSize.x, textureSize / WorldSize.y);
		}

		public Vector2 GetWorldToLocalAt(Vector3 pos)
		{
			// Treats the world origin as the centre of the box: the shift makes the box span 0 to
			// WorldSize. The point is then scaled to grid units and clamped to the edge cells, so
			// points outside the box read the border.
			Vector2 point = new Vector2(pos.x, pos.z) + WorldSize * 0.5f;
			point.Scale(SampleSize);
			point = new Vector2(Mathf.Clamp(point.x, 0, textureSize - 1), Mathf.Clamp(point.y, 0, textureSize - 1));
			return point;
		}

		public Wave.Type GetAffectingWaveTypes(Vector3 worldPos)
		{
			Vector2 pos = GetWorldToLocalAt(worldPos);
			Wave.Type type = Wave.Type.None;
			foreach (var w in WavesList)
			{

				// Only a positive value counts, so a point sitting in a trough is not reported as
				// affected.
				if (w.Calculate(pos) > 0.000001f)
				{
					type |= w.WaveType;
				}
			}

			return type;
		}

		public bool IsAffectedByWaveType(Vector3 worldPos, Wave.Type type)
		{
			return ((GetAffectingWaveTypes(worldPos) & type) == type);
		}

		public IEnumerable<Wave> GetAffectingWaveOfType(Vector3 worldPos, Wave.Type type)
		{
			Vector2 localPos = GetWorldToLocalAt(worldPos);
			foreach (var w in WavesList)
			{
				if (w.IsOfType(type) && w.Calculate(localPos) > 0.000001f)
				{
					yield return w;
				}
			}
		}

		public Wave GetFirstAffectingWaveOfType(Vector3 worldPos, Wave.Type type)
		{
			Vector2 pos = GetWorldToLocalAt(worldPos);
			foreach (var w in WavesList)
			{
				if (w.IsOfType(type) && w.Calculate(pos) > 0.000001f)
				{
					return w;
				}
			}

			return null;
		}

		public float GetHeightNormalized(Vector2 pos)
		{
			// Calculate net value
			float sum = WavesList.Sum(e => e.Calculate(pos)) + 0.5f;

			sum = Mathf.Clamp(sum, 0.0f, 1.0f);
			return sum;
		}

		public float GetHeightForWorldPawn(Vector3 pos)
		{
			Vector2 point = GetWorldToLocalAt(pos);
			// Centred on zero: the resting level gives 0, and the range is −3 to 3.
			return (GetHeightNormalized(point) - 0.5f) * MaxWaveMultiplier;
		}

		public float GetHeightForWorld(Vector3 pos)
		{
			Vector2 point = GetWorldToLocalAt(pos);
			// Not re-centred: the resting level gives 3, and the range is 0 to 6.
			return (GetHeightNormalized(point) ) * MaxWaveMultiplier;
		}

		protected override void Awake()
		{
			base.Awake();

			texture = new Texture2D(textureSize, textureSize, TextureFormat.ARGB32, false);
		}
		private void OnDrawGizmos()
		{
			foreach (var w in WavesList)
			{
				Gizmos.DrawSphere(w.WorldPosition, 0.5f);
			}
		}
		private void Update()
		{
			{
				int i = 0;
				while (i < WavesList.Count)
				{
					// Removing at i without advancing means the element that shifts into slot i is
					// checked next.
					if (WavesList[i].IsDead())
					{
						WavesList.RemoveAt(i);
					}
					else
					{
						++i;
					}
				}
			}

			for (int j = 0; j < texture.width; j++)
			{
				for (int i = 0; i < texture.height; i++)
				{
					// Every frame this takes 128×128 samples, and each one sums every live wave.
					float height = GetHeightNormalized(new Vector2(j, i));
					texture.SetPixel(i, j, new Color(height, height, height));
				}
			}
			texture.Apply();
		}

		// NOTE: world position
		public void SpawnWaveFromType(Vector3 worldPosition, Wave.Type type, float lifetime)
		{
			// Flattened to ground level before the conversion, so WorldPosition, which the gizmos
			// draw, sits at y 0.
			worldPosition = new Vector3(worldPosition.x, 0, worldPosition.z);
			Wave wave = null;
			switch (type)
			{
				case Wave.Type.Jumping:
					wave = new StandingWave(Wave.Type.Jumping, GetWorldToLocalAt(worldPosition), lifetime, 0.75f, 10, 15f, 1.0f);
					wave.WorldPosition = worldPosition;
					AddWave(wave);
					break;
				case Wave.Type.Scary:
					wave = new SinWave(Wave.Type.Scary, GetWorldToLocalAt(worldPosition), lifetime, 30.0f, 1.0f, 2.0f, 8f);
					wave.WorldPosition = worldPosition;
					AddWave(wave);
					break;
				default:
					Debug.LogError("Enum value " + type + " is not handled in SpawnWaveFromType");
					break;
			}
		}
	}
}
