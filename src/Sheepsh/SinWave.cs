/*
 * A ring that expands at the wave's speed. Behind the front it carries a band of sine ripples
 * waveLength wide, and it is zero everywhere else. The decay factor fades it over its lifetime.
 */
using System;
using UnityEngine;

namespace Sheepsh
{
	public class SinWave : Wave
	{
		public float wavePeriod;
		public float waveLength;
		public SinWave(Type type, Vector2 position, float lifetime, float speed, float waveScale, float wavePeriod, float waveLength)
		: base (type, position, lifetime, speed, waveScale)
		{
			this.wavePeriod = wavePeriod;
			this.waveLength = waveLength;
		}

		protected override float CalculateInternal(float squaredMagnitude, float waveDistance, float decay)
		{
			// Truncate wave outside of the end
			float magnitude = Mathf.Sqrt(squaredMagnitude);
			// Only distances between waveDistance − waveLength and the front get a value. For
			// example, with the front at 20 and a length of 8, the band covers 12 to 20.
			if (magnitude > waveDistance || magnitude < waveDistance - waveLength)
			{
				return 0.0f;
			}

			return -(float)Math.Sin((magnitude - waveDistance) * (1.0f / wavePeriod)) * decay;
		}
	}
}
